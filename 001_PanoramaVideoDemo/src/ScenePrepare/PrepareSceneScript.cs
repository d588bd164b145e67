/*
 * Runs the startup screen until the start scene can load. ProcessSplash waits in turn for the
 * video compatibility test, the data-loaded flag, the end of first-screen caching, a start-scene
 * check and the clearing of any error, then fades out and loads the start scene.
 * OnDataLoaded_Success decides whether the start scene, or every scene, must be downloaded first.
 * When streaming is enabled or the device is on mobile data, it asks the user through a dialog.
 * CacheFirstScreen_Prepare fetches the file size and starts the download once the answer is known.
 * Every error passes through OnPrepareErrorAction, which either falls back to offline mode by
 * releasing the wait flags or leaves an error dialog up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using GalvaRio;
using GalvaRio.ExComponent;
using PanoramaVideoDemo;
using PanoramaVideoDemo.UI;
using PanoramaVideoDemo.Analytics;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.ScenePrepare
{
    public class PrepareSceneScript : MonoBehaviour
    {
        /// <summary>
        /// Assigned to OnPrepareErrorAction in Awake, which runs before Start, so it is set before
        /// any coroutine or data callback can invoke it.
        /// </summary>
        private ErrorCallbackDel ErrorCallback;

        /// <summary>
        /// Forced to false outside the editor in Awake, so builds always leave the splash screen.
        /// </summary>
        [SerializeField]
        private bool stayInSplashToTest = false;
        //debug bool
        /*----------------------Component----------------*/
        [Space(10)]
        [SerializeField]
        private APIUpdater apiUpdater;
        [SerializeField]
        private CheckVideoCompatScript videoTestScript;
        [Space(10)]
        [SerializeField]
        private PrepareStatusController prepareController;

        [SerializeField]
        private Button backToHubButton;
        [SerializeField]
        private Button reloadButton;
        /*-----------------------------------------------*/
        /*----------------------Setting UI and texture---*/
        [Space(10)]
        [SerializeField]
        private DefaultSphereTextureSetter textureSetter;

        [SerializeField]
        private Texture2D multiHubSphereTexture = null;
        [SerializeField]
        private Texture2D splashTexture = null;
        /*-----------------------------------------------*/
        /*-----------------Scene properties---------------*/
        [Space(10)]
        [SerializeField]
        // hot fix for animation play too late bug
        protected GalvaRio.ExComponent.SimpleSwitchAnimationBase sceneOpenCloseAnim;

        [SerializeField]
        protected DownloadDialogScript downloadDialogPrefab;

        [Space(10)]
        [SerializeField]
        protected PrepareSceneDialogProcessor dialogProcessor;
        /*-----------------------------------------------*/
        /*---------------Show dialog related---------------*/
        //debug options
        private ObjectInfo objectInfo;

        //detect cache
        private bool downloadAllMedia = false;
        /// <summary>
        /// Created by ShowOptionDialog. CacheFirstScreen_Prepare fills in its file size once the
        /// size is known.
        /// </summary>
        private DownloadDialogScript downloadDialog;
        /// <summary>
        /// CacheFirstScreen_Prepare waits on this flag before starting or skipping the download.
        /// </summary>
        private bool dialogAnswered = false;
        /// <summary>
        /// True means the start scene is streamed instead of cached. It is passed to
        /// GetStartSceneData, CanStartLoadScene, SetStartIsStream and StartLoadScene.
        /// </summary>
        private bool dialogAnswerStreaming = false;
        /// <summary>
        /// Set when ProcessSplash begins; CacheFirstScreen_Prepare waits for it.
        /// </summary>
        private bool processStarted = false;
        /// <summary>
        /// ProcessSplash waits until this is true. It is set by a successful data load with a start
        /// scene, or by the offline fallback.
        /// </summary>
        private bool dataLoaded = false;
        /// <summary>
        /// ProcessSplash waits while this is true. It is cleared by a finished download, a
        /// streaming answer, a playable start scene or the offline fallback.
        /// </summary>
        private bool cachingFirstScreen = false;
        /// <summary>
        /// ProcessSplash waits while this is true, and only the offline fallback clears it. Without
        /// a fallback the splash stays on the error dialog.
        /// </summary>
        private bool errorMark = false;
        /// <summary>
        /// Taken just before data loading starts, so DelaySwitchScene can keep the splash up for at
        /// least three seconds from this point.
        /// </summary>
        private float startTime = 0;

        /// <summary>
        /// Set when the start scene fails CanStartLoadScene. It stops OnPrepareErrorAction from
        /// falling back to offline mode for that error.
        /// </summary>
        private bool blockStart = false;
        /// <summary>
        /// Full size of the scene being cached, later handed to the status controller for the
        /// rolling-text macros.
        /// </summary>
        private float totalFileSize = 0;   
        /*-------------------------------------------------*/
        void Awake()
        {
            // reset
            prepareController.SetEnableProgressObject(false);
            // Null clears the error display.
            prepareController.SetShowError(null);
            prepareController.SetEnableLoadingAnim(false);

            dataLoaded = false;
            cachingFirstScreen = false;
            dialogAnswered = false;
            dialogAnswerStreaming = false;
            errorMark = false;
            blockStart = false;
            //debug
            processStarted = false;
            /*backToHubButton*/
            if (DataContainer.instance.enableMultiHub)
            {
                // Multi-hub mode passes the hub texture first; single-hub mode puts the splash
                // texture first.
                backToHubButton.onClick.AddListener(NavigationManager.ReturnToHubSelector);
        
                textureSetter.SetInitTexture(new Texture2D[] {multiHubSphereTexture, splashTexture});
            }
            else
            {
                backToHubButton.gameObject.SetActive(false);
                //initialize sphere texture
                textureSetter.SetInitTexture(new Texture2D[] { splashTexture, multiHubSphereTexture });
            }
            /*reloadButton*/

            if (DataContainer.instance.isDebugMode)
            {
                // OnDataLoaded_Success removes and re-adds this listener, so the listener is not
                // doubled.
                reloadButton.onClick.AddListener(NavigationManager.RestartHub);
            }
            else
            {
                reloadButton.gameObject.SetActive(false);
            }

            if (!Application.isEditor)
            {
                stayInSplashToTest = false;
            }

            // May be null; its only use is guarded in OnDataLoaded_Success.
            objectInfo = GetComponent<ObjectInfo>();
            ErrorCallback = OnPrepareErrorAction;
        }

        protected void Start()
        {
            // The data-loaded subscription is removed in OnDestroy.
            apiUpdater.onDataLoadErrorEvent += OnDataLoaded_Fail;
            DataContainer.instance.OnDataLoadedEvent += OnDataLoaded_Success;

            UserRigManager.instance.ShowVisualObjects(true);

            //this one has use for faster start of the device
            downloadAllMedia = DataContainer.instance.userSettingData.enableDownloadAllMediaAtStart;

            // Reads the user setting once. When it is true, OnDataLoaded_Success checks and
            // downloads all scenes instead of only the start scene.
            StartCoroutine(ProcessSplash());
        }

        IEnumerator ProcessSplash()
        {
            processStarted = true;

            if (DataContainer.instance.hubSetting != null)
            {
                prepareController.SetEnableLoadingAnim(!DataContainer.instance.hubSetting.disableStartAnimation);
            }

            yield return null;
            //move the camera always to the centre point.
            UserRigManager.GetActiveCameraBehaviour().LookAtCenterForward();

            // Waits for the video compatibility test to finish before anything else.
            while (!videoTestScript.videoTestFinished)
            {
                yield return null;
            }

            yield return null;

            // The yield break ends this coroutine for good, so LoadingFinish is never reached.
            // This holds even if the error handler switches to offline mode.
            if (CheckVideoCompatScript.errorCode > 0)
            {
                ErrorCallback(CheckVideoCompatScript.errorCode, LocalizeReader.GetString("Error_General"), "Test video compability failed.\r\n " + CheckVideoCompatScript.errorMsg, string.Empty);
                yield break;//not continue
            }
            yield return new WaitForSeconds(0.5f);

            //hub animation
            startTime = Time.unscaledTime;

            // data loading
            while (!dataLoaded)
            {
                yield return null;
            }   

            yield return null;

            // first screen caching
            while (cachingFirstScreen)
            {
                yield return null;
            }

            yield return null;

            // blockStart is set before the callback, so OnPrepareErrorAction shows an error dialog
            // instead of falling back. errorMark then stays set and the loop below never ends.
            if (!NavigationManager.CanStartLoadScene(DataContainer.instance.sceneDataManager.GetStartSceneData(dialogAnswerStreaming).id, dialogAnswerStreaming))
            {
                blockStart = true;
                ErrorCallback(411, LocalizeReader.GetString("Error_General"), "Start Scene can't be started. NavigationManager.CanStartLoadScene() returns false.", string.Empty);
            }

            yield return null;

            // Only the offline fallback clears errorMark and lets the flow continue.
            while (errorMark)
            {
                yield return null;
            }

            yield return null;

            //loading screen will fade out
            LoadingFinish();
        }

        void OnDestroy()
        {
            DataContainer.instance.OnDataLoadedEvent -= OnDataLoaded_Success;
        }

        private void ShowOptionDialog(float downloadFileSize, SceneDataModel startMedia)
        {
            // A true result means cache the scene: StartDownloadDetection begins and
            // cachingFirstScreen stays set until the download ends. False means stream: caching is
            // marked done, and CacheFirstScreen_Prepare skips the download.
            downloadDialog = downloadDialogPrefab.CreateDialog(DataContainer.instance.enableStreaming, downloadFileSize, result =>
            {
                dialogAnswered = true;
                if (result) // Play from cache
                {
                    Debug.Log("CacheFirstScreen_ShowDialog() OK clicked");
                    dialogAnswerStreaming = false;
                    StartDownloadDetection(startMedia.id);
                }
                else //cancel download
                {
                    Debug.Log("CacheFirstScreen_ShowDialog() Cancel clicked");
                    dialogAnswerStreaming = true;
                    cachingFirstScreen = false;
                }
            }, 
                PersistantCanvas.GetStaticParent()
            );
            PersistantCanvas.PushNewDialog(downloadDialog);
        }

        private void OnDataLoaded_Success()
        {
            // Repeats the animation toggle from ProcessSplash because hubSetting is filled in by
            // the data load.
            prepareController.SetEnableLoadingAnim(!DataContainer.instance.hubSetting.disableStartAnimation);
            /*reloadButton*/

            if (DataContainer.instance.isDebugMode)
            {
                reloadButton.onClick.RemoveListener(NavigationManager.RestartHub); // Awake may have added it already
                reloadButton.onClick.AddListener(NavigationManager.RestartHub);
            }
            else
            {
                reloadButton.gameObject.SetActive(false);
            }
            //enable first scene and some ui button
            var startMedia = DataContainer.instance.sceneDataManager.GetStartSceneData(!DataContainer.instance.offlineMode);//start not offline mode
            SendAnalyticPrepareScreen();
            if (startMedia != null)
            {
                // debug
                if (objectInfo != null)
                {
                    objectInfo.SetInfo(false, string.Format("startMedia= {0}", startMedia.ToString()));
                }
                // Stays false when the start scene is missing; ProcessSplash then waits until the
                // error path falls back.
                dataLoaded = true;

                // Caching is needed when the start scene is not playable.
                bool needCache = !DataContainer.instance.sceneDataManager.IsScenePlayable(startMedia, !DataContainer.instance.offlineMode);
                var needCacheScene = startMedia;
                // With download-all enabled, the check and the download target are replaced by
                // their all-scenes versions.
                if (downloadAllMedia)
                {
                    needCache = !DataContainer.instance.sceneDataManager.AreAllScenesPlayable(true);
                    needCacheScene = DataContainer.instance.sceneDataManager.GetSceneData(-1);
                }

                if (needCache)
                {
                    cachingFirstScreen = true;
                    //show dialog to ask if want to download or stream if network is mobile data.
                    if (DataContainer.instance.enableStreaming || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    {
                        ShowOptionDialog(-1, needCacheScene);
                    }
                    else
                    {
                        dialogAnswered = true;
                        dialogAnswerStreaming = false;
                        StartDownloadDetection(needCacheScene.id);
                    }
                    // Runs in both branches; it waits for the dialog answer before downloading.
                    StartCoroutine(CacheFirstScreen_Prepare(needCacheScene));
                }
                else
                {
                    //the startMedia was playable. we should still tell the system that the file has been downloaded.

                    if (!startMedia.userDownloaded)
                    {
                        startMedia.userDownloaded = true;
                        startMedia.SaveData();
                    }
                    cachingFirstScreen = false;
                }
            }
            else
            {
                string errorTechMessage = "SplashScript.OnDataLoaded_Success(): startMedia doesn't exist.";
                Debug.LogError(errorTechMessage);
                ErrorCallback(410, LocalizeReader.GetString("Error_General"), errorTechMessage, string.Empty);
            }
        }

        private void SendAnalyticPrepareScreen()
        {
            // Example: OpenVR becomes "Loading_OpenVR_" plus the head device name, GoogleVR uses
            // the head device name alone, and NoneVR appends the short OS name.
            string deviceType = VRSystem.VRSystemManager.xrSystem.ToString();
            if (VRSystem.VRSystemManager.xrSystem == VRSystem.XRSystemType.GoogleVR)
            {
                deviceType = VRSystem.VRSystemManager.xrHeadDevice.ToString();
            }
            else if (VRSystem.VRSystemManager.xrSystem == VRSystem.XRSystemType.OpenVR)
            {
                deviceType = deviceType + "_" + VRSystem.VRSystemManager.xrHeadDevice.ToString();
            }
            else if (VRSystem.VRSystemManager.xrSystem == VRSystem.XRSystemType.NoneVR)
            {
                deviceType = deviceType + "_" + GalvaRio.PlatformSpec.GetShortOSName();
            }
            AppAnalytic.LogScene("Loading_" + deviceType);
        }

        private void OnDataLoaded_Fail(int errorId, string errorUserMsg, string errorTechMsg, string stackTrace)
        {
            // The incoming user message is always replaced with the localized missing-content
            // text.
            errorUserMsg = LocalizeReader.GetString("Error_Internet_NotAvailable_MissingContent");
            ErrorCallback(errorId, errorUserMsg, errorTechMsg, stackTrace);
        }
        /// <summary>
        /// This method will be called by any extend component when error occured during preparing.
        /// </summary>
        /// <param name="errorId">Error identifier.</param>
        /// <param name="errorUserMsg">Error user message.</param>
        /// <param name="errorTechMsg">Error tech message.</param>
        private void OnPrepareErrorAction(int errorId, string errorUserMsg, string errorTechMsg, string stackTrace)
        {
            Debug.LogErrorFormat("PrepareSceneScript.OnPrepareErrorAction(): error occured. errorId={0}. errorTechMsg={1}", errorId, errorTechMsg);
            // Holds ProcessSplash at its final wait unless the fallback below clears it.
            errorMark = true;
            // stop prepare
            if (prepareController != null && prepareController.gameObject != null)
            {
                prepareController.SetEnableProgressObject(false);

                prepareController.SetRollingText(null);
            }
            // deceide do we fallback or not?
            var startMedia = DataContainer.instance.sceneDataManager.GetStartSceneData(false);//no internet connection. so we do not check connection here.
            // Falls back only if the start scene was downloaded before and the start was not
            // blocked by CanStartLoadScene.
            if (startMedia != null && startMedia.userDownloaded && !blockStart)
            {
                Debug.LogWarning("PrepareSceneScript.OnPrepareErrorAction() now switch to offline mode!");
                // we can fallback to offline mode.
                DataContainer.instance.SwitchToOfflineMode();
                // here flow should continue to normal status, then user can play offline content.
                // so we set these as complete.
                dataLoaded = true;
                // Releasing every wait flag lets ProcessSplash run on to LoadingFinish with the
                // cached start scene.
                cachingFirstScreen = false;
                dialogAnswerStreaming = false;
                errorMark = false;
            }
            else
            {
                // above condition doesn't meet, the app can't start any more
                Debug.LogWarning("PrepareSceneScript.OnPrepareErrorAction() first scene not prepared, app can't be started!");
                // Error ids from 100 up to but not including 300 pass true to SpawnErrorDialog;
                // all others pass false.
                if (errorId >= 100 && errorId < 300)
                {
                    dialogProcessor.SpawnErrorDialog(errorUserMsg, true);
                }
                else
                {
                    dialogProcessor.SpawnErrorDialog(errorUserMsg, false);
                }
            }

            // report error

            ReportError(errorId, errorUserMsg, errorTechMsg, stackTrace);
        }

        private void ReportError(int errorId, string errorUserMsg, string errorTechMsg, string stackTrace, int count=0)
        {
            // The last lambda passed to ReportError calls this again with count + 1 unless
            // offline. Counts 0 to 5 are sent and 6 returns here, so there are at most six
            // attempts.
            if (count > 5)
            {
                return;
            }
            APICommunicationService.ReportError(errorId, errorUserMsg, errorTechMsg, stackTrace, null, () =>
            {
                // wait for a while
                if (!DataContainer.instance.offlineMode)
                {
                    ReportError(errorId, errorUserMsg, errorTechMsg, stackTrace, count+1);
                }
            });
        }

        IEnumerator CacheFirstScreen_Prepare(SceneDataModel startMedia)
        {
            bool stepError = false;
            // Replaced only when the size request reports an error.
            int errorCode = 404;
            string errorTechMessage = string.Empty;
            string errorUserMessage = string.Empty;
            float downloadFileSize = 0;

            // Keeps this coroutine from running ahead of ProcessSplash.
            while (!processStarted)
            {
                yield return null;
            }

            //get FullFileSize
            bool isRetrievingFullSize = true;
            // The size request runs while the coroutine waits for the dialog answer. Its callbacks
            // only set locals and fields that are read after the wait below.
            DataContainer.instance.sceneDataManager.RetrieveFullFileSize(this, startMedia.id, () =>
            {
                isRetrievingFullSize = false;
                totalFileSize = startMedia.fullSize;
                downloadFileSize = startMedia.notDownloadedSize;
                // The dialog may already be open with the -1 placeholder size, so it is updated
                // here.
                if (downloadDialog != null)
                {
                    downloadDialog.SetFileSize(downloadFileSize);
                }
            }, (eCode, eUserMsg, eTechMsg, eStackTrace) =>
            {
                isRetrievingFullSize = false;
                stepError = true;
                errorCode = eCode;
                errorTechMessage = eTechMsg;
                errorUserMessage = eUserMsg;
            });

            // wait for dialog
            if (!dialogAnswered)
            {
                // On the non-dialog path dialogAnswered is already true, so no wait happens.
                yield return new WaitUntil(() => dialogAnswered);
            }
            if (dialogAnswerStreaming)
            {
                cachingFirstScreen = false;
            }
            else
            {
                Debug.Log("PrepareSceneScript.DownloadScene_Start() start cache startMedia");

                // Download progress is already tracked by StartDownloadDetection, which the dialog
                // or the direct path started. The success and failure callbacks end caching or
                // raise an error.
                DataContainer.instance.sceneDataManager.DownloadScene(startMedia.id, DownloadScene_Success, DownloadScene_Failed);
            }
            // wait for full file size retriving
            while (isRetrievingFullSize)
            {
                yield return null;
            }
            if (stepError)
            {
                // Error codes from 200 up to but not including 300 get a localized user message
                // instead of the one from the size request.
                if(errorCode >= 200 && errorCode < 300)
                {
                    if (!dialogAnswered)
                    {
                        errorUserMessage = LocalizeReader.GetString("Error_Internet_NotAvailable_MissingContent");
                    }
                    else
                    {
                        errorUserMessage = LocalizeReader.GetString("Error_Internet_FileDownload_Fail");
                    }
                }
                Debug.LogError("SplashScript.CacheFirstScreen_Prepare error=" + errorTechMessage);
                ErrorCallback(errorCode, errorUserMessage, errorTechMessage, string.Empty);
            }
            else
            {
                // Feeds the total size into the rolling-text macros.
                prepareController.SetTotalSize(totalFileSize);
                Debug.Log("SplashScript.CacheFirstScreen_Prepare successfully totalFileSize="+totalFileSize);
            }
        }

        private void StartDownloadDetection(int sceneId)
        {
            // Keyed by this type's name and released in DownloadScene_Success or
            // DownloadScene_Failed.
            AppManager.SetPreventSleep(true, typeof(PrepareSceneScript).Name);
            Debug.Log("PrepareSceneScript.DownloadScene_Start() start download detection, id="+ sceneId);
            prepareController.SetRollingText(DataContainer.instance.loadingRollingText.ToArray());
            StartCoroutine(DownloadScene_Detection(sceneId));
        }

        private void DownloadScene_Success()
        {
            cachingFirstScreen = false;
            AppManager.SetPreventSleep(false, typeof(PrepareSceneScript).Name);
        }

        private void DownloadScene_Failed(int errorCode, string userMsg, string techMsg, string stackTrace=null)
        {
            Debug.LogError("SplashScript.CacheFirstScreen_Download cache error=" + techMsg);
            // Unity's overloaded equality treats a destroyed component as null. The callback then
            // returns without touching UI or state.
            if (this == null)
            {
                return;
            }
            AppManager.SetPreventSleep(false, typeof(PrepareSceneScript).Name);
            ErrorCallback(errorCode, userMsg, techMsg, stackTrace);
        }

        private IEnumerator DownloadScene_Detection(int sceneId)
        {
            prepareController.SetEnableProgressObject(true);
            SetProgress(0);
            // wait for download start
            yield return new WaitUntil(() => DataContainer.instance.sceneDataManager.IsSceneDownloading(sceneId));
            while (DataContainer.instance.sceneDataManager.IsSceneDownloading(sceneId))
            {
                // Progress is an integer percent, passed on to the status controller.
                SetProgress(DataContainer.instance.sceneDataManager.DownloadScene_GetProgress(sceneId));
                yield return null;
            }
        }
        private void SetProgress(int progress)
        {
            prepareController.SetProgressPercent(progress);
        }

        protected void LoadingFinish()
        {
            // Only possible in the editor, since Awake clears the flag elsewhere.
            if (stayInSplashToTest)
            {
                Debug.LogWarning("SplashScript: Stay on loading screen to debug something.");
                return;
            }
            StartCoroutine(DelaySwitchScene());
        }

        private IEnumerator DelaySwitchScene()
        {
            // Stores the final stream choice before the scene switch.
            DataContainer.instance.SetStartIsStream(dialogAnswerStreaming);
            yield return null;

            float currentTime = Time.unscaledTime;
            // Example: if 1.2 s have passed since startTime, it waits 1.8 s more; after 3 s or
            // more there is no wait.
            float needWait = 3 - (currentTime - startTime);
            if (needWait > 0)
            {
                yield return new WaitForSeconds(needWait);
            }
            /*close animation*/
            sceneOpenCloseAnim.Switch(false, false);
            UserRigManager.instance.ShowVisualObjects(false);
            yield return null; // wait for 1 frame so segment is added and animation is initialized.

            // The start scene loads only after the closing animation has finished.
            yield return new WaitUntil(() => !sceneOpenCloseAnim.isDoingAnim);

            // Uses the same start scene and stream flag that CanStartLoadScene checked, with fixed
            // extra arguments 0 and false.
            NavigationManager.StartLoadScene(DataContainer.instance.sceneDataManager.GetStartSceneData(dialogAnswerStreaming).id, dialogAnswerStreaming, 0, false);
        }
    }
}
