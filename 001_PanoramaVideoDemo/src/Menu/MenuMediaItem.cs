/*
 * A menu card for one scene: it shows the title, subtitle and cover thumbnail, and swaps its UI
 * groups as the scene moves between not prepared, not downloaded, downloading, downloaded and
 * needing an update. SetView fills the card, resets it to NotPrepared and starts StartLoadItem;
 * OnEnable also starts it. StartLoadItem waits until the ObjectInfo and scene are present, then
 * requests the thumbnail. InitializeStatus is called from outside and asks the scene data manager
 * for the full file size; its callbacks pick the next status or resume a download that is already
 * running. A download is followed by a polling coroutine that updates the progress bar and picks
 * the final status, and the play and streaming buttons pass the scene id to the play action given
 * to SetView.
 */
using GalvaRio;
using GalvaRio.CustomInput;
using GalvaRio.ExComponent;
using GalvaRio.Network;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.Menu
{

    public class MenuMediaItem : MonoBehaviour
    {
        /// <summary>
        /// Set only by SetView; StartLoadItem waits for it, and most other methods read its id, so
        /// SetView must run before InitializeStatus, downloads or button clicks.
        /// </summary>
        public SceneDataModel sceneObj { get; private set; }
        
        #region Serialized Field

        [SerializeField] Text titleText;
        [SerializeField] Text descriptionText;
        [SerializeField] RawImage backgroundImage;
        [SerializeField] StreamerUIRawImage backgroundImageStreamer;

        [SerializeField] GameObject deleteGroup;
        [SerializeField] Button deleteButton;

        [Header("Groups")]
        [SerializeField] GameObject fileSizeGroup;

        [SerializeField] GameObject playReadyGroup;

        [SerializeField] GameObject downloadReadyGroup;

        [SerializeField] GameObject downloadingGroup;

        [SerializeField] GameObject loadingGroup;

        [Header("DownloadReadyGroup")]
        [SerializeField] GameObject downloadButtonGO;
        [SerializeField] Button downloadButton;
        [SerializeField] RayInputReaction downloadButtonRayInputReaction;
        [SerializeField] Text downloadButtonText;
        [SerializeField] GameObject streamingButtonGO;
        [SerializeField] Button streamingButton;
        [SerializeField] Text totalDataSizeText;

        [Header("downloadingGroup")]
        [SerializeField] RectTransform progressBarPercent;
        [SerializeField] Text percentText;
        [SerializeField] Button cancalLoadButton;
        [SerializeField] Text downloadedDataSizeText;

        [Header("ReadyToPlay Group")]
        [SerializeField] Button playButton;
        [SerializeField] RayInputReaction playButtonRayInputReaction;

        #endregion

        /// <summary>
        /// Media id of the cover; StartLoadItem resolves it to a thumb-quality URL.
        /// </summary>
        int coverImgSourceId;
        ObjectInfo info;
        Action<int, bool> playAction;
        /// <summary>
        /// Size in MB from SetFullFileSize, or -1 after a failed size request; SetProgress
        /// multiplies it by the progress fraction to show the downloaded amount.
        /// </summary>
        float totalFileSize;

        /// <summary>
        /// True after Awake or SetView and cleared once the thumbnail request is made, so
        /// re-enabling an unchanged card does not load the image again.
        /// </summary>
        bool resetView;

        /// <summary>
        /// Kept so CancelDownloadMediaClicked can stop the polling; it runs on GetContext(), so it
        /// must be stopped there too.
        /// </summary>
        Coroutine downloadDetectCoroutine;

        ErrorCallbackDel ErrorCallback;

        /// <summary>
        /// Error ids in this set are also shown to the user through AddUserMessage; any other id is
        /// only logged and reported.
        /// </summary>
        private static readonly HashSet<int> showErrorCol = new HashSet<int>()
        {
            1, 
        };

        void Awake()
        {
            info = GetComponent<ObjectInfo>();

            playButton.onClick.AddListener(OnPlayButtonClicked);
            downloadButton.onClick.AddListener(OnDownloadButtonClicked);
            // Streaming passes true to the play action, while the play button passes false.
            streamingButton.onClick.AddListener(() => CallPlay(true));
            cancalLoadButton.onClick.AddListener(CancelDownloadMediaClicked);
            deleteButton.onClick.AddListener(DeleteMediaClicked);

            // Hides the delete controls from the start when the hub setting is off; SwitchStatus
            // reads the same setting again for Downloaded and NeedUpdate.
            if (!DataContainer.instance.hubSetting.showDelete)
            {
                deleteGroup.SetActive(false);
            }


            ErrorCallback = new ErrorCallbackDel(OutputError);

            resetView = true;
        }

        private void OnEnable()
        {
            StartCoroutine(StartLoadItem());
        }

        /// <summary>
        /// Coroutines and size requests run on MIManager when it exists, so they are not stopped
        /// when this card's GameObject is deactivated; without MIManager they run on the card
        /// itself.
        /// </summary>
        MonoBehaviour GetContext()
        {
            if (MIManager.instance != null) return MIManager.instance;
            else return this;
        }


        /// <summary>
        /// Can also be called again on a reused card, so it clears the ready flag, the file size,
        /// the thumbnail and the status before the new scene is loaded.
        /// </summary>
        public void SetView(MenuElementItemDataModel menuItemDataModel, SceneDataModel sceneDataModel, Action<int, bool> _playAction)
        {
            gameObject.name = menuItemDataModel.title;

            this.sceneObj = sceneDataModel;
            this.titleText.text = menuItemDataModel.title;
            this.descriptionText.text = menuItemDataModel.subtitle;
            this.coverImgSourceId = menuItemDataModel.coverImageMediaId;
            this.playAction = _playAction;

            isReadyToShow = false;
            totalFileSize = 0;

            playButton.enabled = true;
            resetView = true;

            backgroundImageStreamer.ClearContent();
            // The image streamer always gets MIManager.instance, even when it is null, rather than
            // the GetContext() fallback.
            backgroundImageStreamer.SetContext(MIManager.instance);

            SwitchStatus(MenuMediaItemStatus.NotPrepared);

            if (streamingButtonGO != null)
            {
                streamingButtonGO.SetActive(DataContainer.instance.enableStreaming);
            }

            if (downloadButtonGO != null)
            {
                downloadButtonGO.SetActive(true);
            }

            // Unity cannot start a coroutine on an inactive object; if the card is inactive,
            // OnEnable starts the load when it is shown.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(StartLoadItem());
            }
        }

        

        private IEnumerator StartLoadItem()
        {
            if (!resetView) yield break;
            // Waits one frame before the first check.
            yield return null;

            // Polls each frame until Awake has found ObjectInfo and SetView has supplied the
            // scene.
            while (info == null || sceneObj == null)
            {
                yield return null;
            }
            

            info.SetInfo(true, sceneObj.ToString());

            info.SetInfo(false, "linkedScenes= " + sceneObj.linkedScenes.EnumerableToString(false));
            info.SetInfo(false, "requiredResources = " + DataContainer.instance.sceneDataManager.GetMediaSourceUrlSet(sceneObj, false).EnumerableToString(false));
            
            MediaSourceUrlStruct urlStruct = DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(coverImgSourceId, MediaQualityType.thumb);
            // The failure callback also marks the card ready, so a missing thumbnail does not keep
            // the card hidden from code that reads isReadyToShow.
            backgroundImageStreamer.StartRetrieveImage(urlStruct.url, urlStruct.fileName, SetReadyToShow, (msg) => SetReadyToShow());
            
            resetView = false;
        }

        void SetReadyToShow()
        {
            isReadyToShow = true;
        }

        void SetProgress(int progress)
        {
            percentText.text = progress + "%";
            // Example: progress 45 gives a fraction of 0.45, a bar filled to 45% of its width,
            // and, with a 200 MB total, the text "90 / ".
            float percent = 1f * progress / 100;
            progressBarPercent.anchorMax = new Vector2(percent, 1);
            downloadedDataSizeText.text = ((int)(percent * totalFileSize)) + " / ";
        }

        public bool isReadyToShow { get; private set; }

        public MenuMediaItemStatus currentStatus { get; private set; }

        /// <summary>
        /// Each case sets every group explicitly, so the screen depends only on the new status.
        /// NotDownloaded and NeedUpdate share the download group but differ in the button label and
        /// delete visibility.
        /// </summary>
        void SwitchStatus(MenuMediaItemStatus status)
        {
            currentStatus = status;

            switch (status)
            {
                case MenuMediaItemStatus.NotPrepared:
                    fileSizeGroup.SetActive(false);
                    playReadyGroup.SetActive(false);
                    downloadReadyGroup.SetActive(false);
                    downloadingGroup.SetActive(false);
                    loadingGroup.SetActive(true);
                    downloadedDataSizeText.enabled = false;
                    if (deleteGroup != null) deleteGroup.SetActive(false);
                    break;
                case MenuMediaItemStatus.NotDownloaded:
                    fileSizeGroup.SetActive(true);
                    playReadyGroup.SetActive(false);
                    downloadReadyGroup.SetActive(true);
                    downloadingGroup.SetActive(false);
                    loadingGroup.SetActive(false);
                    downloadedDataSizeText.enabled = false;
                    if (deleteGroup != null) deleteGroup.SetActive(false);
                    downloadButtonText.text = LocalizeReader.GetString("Menu_Download");
                    break;
                case MenuMediaItemStatus.Downloading:
                    fileSizeGroup.SetActive(true);
                    playReadyGroup.SetActive(false);
                    downloadReadyGroup.SetActive(false);
                    downloadingGroup.SetActive(true);
                    loadingGroup.SetActive(true);
                    downloadedDataSizeText.enabled = true;
                    if (deleteGroup != null) deleteGroup.SetActive(false);
                    break;
                case MenuMediaItemStatus.Downloaded:
                    fileSizeGroup.SetActive(false);
                    playReadyGroup.SetActive(true);
                    downloadReadyGroup.SetActive(false);
                    downloadingGroup.SetActive(false);
                    loadingGroup.SetActive(false);
                    downloadedDataSizeText.enabled = false;
                    if (deleteGroup != null) deleteGroup.SetActive(DataContainer.instance.hubSetting.showDelete);
                    break;
                case MenuMediaItemStatus.NeedUpdate:
                    fileSizeGroup.SetActive(true);
                    playReadyGroup.SetActive(false);
                    downloadReadyGroup.SetActive(true);
                    downloadingGroup.SetActive(false);
                    loadingGroup.SetActive(false);
                    downloadedDataSizeText.enabled = false;
                    if (deleteGroup != null) deleteGroup.SetActive(DataContainer.instance.hubSetting.showDelete);
                    downloadButtonText.text = LocalizeReader.GetString("Menu_Update");
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Adds the scene id to the technical message for the log and the report, so it needs
        /// sceneObj to be set.
        /// </summary>
        private void OutputError(int errorId, string userMsg, string techMsg = null, string stackTrace = null)
        {
            string subTitle = string.Format("MenuMediaItem scene id={0}\r\nMsg={1}", sceneObj.id, techMsg);
            Debug.LogError(subTitle);
            APICommunicationService.ReportError(errorId, userMsg, subTitle, stackTrace);

            if (showErrorCol.Contains(errorId))
            {
                DataContainer.instance.AddUserMessage(userMsg);
            }
        }

        /// <summary>
        /// A downloaded, playable scene is marked Downloaded unless an update exists and the app is
        /// online; in that case the size is fetched first. A scene that is not ready is sized only
        /// when online; offline it keeps its current status, which is NotPrepared after SetView.
        /// </summary>
        public void InitializeStatus()
        {
            if (IsScenePlayable() && sceneObj.userDownloaded)
            {
                if (HasSceneUpdate() && !DataContainer.instance.offlineMode)
                {

                    DataContainer.instance.sceneDataManager.
                    RetrieveFullFileSize(GetContext(), sceneObj.id, RetrieveFullSize_Success, RetrieveFullSize_Failed);
                }
                else
                {
                    SwitchStatus(MenuMediaItemStatus.Downloaded);

                }
            }
            else
            {
                if (!DataContainer.instance.offlineMode)
                {
                    DataContainer.instance.sceneDataManager.
                    RetrieveFullFileSize(GetContext(), sceneObj.id, RetrieveFullSize_Success, RetrieveFullSize_Failed);
                }
            }
        }

        void RetrieveFullSize_Success()
        {
            SetFullFileSize(sceneObj.fullSize);
            RefreshDownloadStatus();
        }

        /// <summary>
        /// The size becomes -1, so the size text is left unchanged. The card falls back to
        /// Downloaded only if the content is already playable; otherwise its status is not changed.
        /// </summary>
        void RetrieveFullSize_Failed(int errorCode, string userStr, string techStr, string stackTrace = null)
        {
            SetFullFileSize(-1);
            ErrorCallback(errorCode, userStr, techStr, stackTrace);
            if (IsScenePlayable()) SwitchStatus(MenuMediaItemStatus.Downloaded);
        }

        /// <summary>
        /// Checks first whether the manager already marks this scene as downloading, so a card
        /// rebuilt during a download resumes polling instead of offering the download again.
        /// </summary>
        void RefreshDownloadStatus()
        {
            if (DataContainer.instance.sceneDataManager.IsSceneDownloading(sceneObj.id))
            {
                Debug.Log("MenuMediaItem.RefreshStatus() DownloadingMark detected, continue download id=" + sceneObj.id);
                DownloadScene_Start();
            }
            else if (HasSceneUpdate())
            {
                SwitchStatus(MenuMediaItemStatus.NeedUpdate);
            }
            else
            {
                SwitchStatus(MenuMediaItemStatus.NotDownloaded);
            }
        }

        /// <summary>
        /// Starts the download, then the polling coroutine, then resets the text and shows the
        /// Downloading group.
        /// </summary>
        public void DownloadScene_Start()
        {
            DataContainer.instance.sceneDataManager.DownloadScene(sceneObj.id, DownloadScene_Success, DownloadScene_Failed);
            downloadDetectCoroutine = GetContext().StartCoroutine(DownloadScene_Detection());
            downloadedDataSizeText.text = "0 / ";
            SwitchStatus(MenuMediaItemStatus.Downloading);

        }

        void DownloadScene_Success()
        {

        }

        void DownloadScene_Failed(int errorCode, string userMsg, string techMsg, string stackTrace)
        {
            ErrorCallback(errorCode, userMsg, techMsg, stackTrace);
        }

        /// <summary>
        /// The two frames before the loop give the manager time to register the download; after the
        /// loop, one more frame passes before playability decides between Downloaded and a new
        /// status check.
        /// </summary>
        IEnumerator DownloadScene_Detection()
        {            
            SetProgress(0);
            yield return null;
            yield return null;
            while (DataContainer.instance.sceneDataManager.IsSceneDownloading(sceneObj.id))
            {
                SetProgress(DataContainer.instance.sceneDataManager.DownloadScene_GetProgress(sceneObj.id));
                yield return null;
            }
            yield return null;
            if (IsScenePlayable())
            {
                SwitchStatus(MenuMediaItemStatus.Downloaded);
            }
            else
            {
                RefreshDownloadStatus();
            }
        }
        #region Button interaction

        void CancelDownloadMediaClicked()
        {
            // Stops polling before cancelling, so the coroutine does not pick a status after
            // RefreshDownloadStatus has already set one.
            if (downloadDetectCoroutine != null) GetContext().StopCoroutine(downloadDetectCoroutine);
            DataContainer.instance.sceneDataManager.CancelDownloadScene(sceneObj.id);
            RefreshDownloadStatus();
        }

        /// <summary>
        /// A size of zero or less is stored but leaves the earlier size text unchanged.
        /// </summary>
        void SetFullFileSize(float sizeMB)
        {
            totalFileSize = sizeMB;
            if (sizeMB > 0) totalDataSizeText.text = AppUtility.GetMBIntFromFloat(sizeMB) + " MB";
        }


        /// <summary>
        /// Offline, a scene that is not downloaded cannot be fetched again, so the card goes back
        /// to the "MenuCard" pool; online, it is reset and its status is found again.
        /// </summary>
        void DeleteMediaClicked()
        {
            Debug.Log("MenuMediaItem.DeleteMedia(): Delete media, id=" + sceneObj.id);
            DataContainer.instance.sceneDataManager.DeleteScene(sceneObj.id, false);

            if (DataContainer.instance.offlineMode)
            {
                ObjectPoolSystem.AddToPooling("MenuCard", gameObject);
            }
            else
            {
                SwitchStatus(MenuMediaItemStatus.NotPrepared);
                InitializeStatus();
            }
        }

        #endregion
        
        public bool IsScenePlayable()
        {
            return DataContainer.instance.sceneDataManager.IsScenePlayable(sceneObj);
        }

        bool HasSceneUpdate()
        {
            return DataContainer.instance.sceneDataManager.HasSceneUpdate(sceneObj.id);
        }

        void OnDownloadButtonClicked()
        {
            DownloadScene_Start();
        }

        void OnPlayButtonClicked()
        {
            StartCoroutine(DisableActionButtonForShortTime());
            CallPlay(false);
        }

        /// <summary>
        /// Disables the play button for 30 frames so a double click does not start playback twice.
        /// </summary>
        IEnumerator DisableActionButtonForShortTime()
        {
            playButton.enabled = false;
            for(int i = 0; i < 30; i++)
            {
                yield return null;
            }
            playButton.enabled = true;
        }

        void CallPlay(bool streaming)
        {
            // Does nothing if SetView has not supplied a play action.
            playAction?.Invoke(sceneObj.id, streaming);
        }

        /// <summary>
        /// The status of a card; SwitchStatus maps each value to a set of visible groups.
        /// </summary>
        public enum MenuMediaItemStatus
        {
            NotPrepared = 0,
            NotDownloaded = 1,
            Downloading = 2,
            Downloaded = 3,
            NeedUpdate = 4,
        }
    }

}
