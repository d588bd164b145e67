/*
 * Base Unity component for a scene that shows one media item on a mesh, with its UI and
 * interactive elements. Awake registers the instance in currentScene, sets the stereo camera and
 * reads whether AppManager is missing, which selects test data. Start runs LoadNewScene, which
 * reads scene and media info, builds the mesh, runs the start command, lets the subclass load its
 * media, and builds UI and interactions. A coroutine then waits for loadingCount and
 * IsLoadFinished before opening everything. CloseCurrentScene hides UI at once and the mesh only
 * after the close animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;

using GalvaRio.Network;
using GalvaRio.ExComponent;

using PanoramaVideoDemo.MediaMesh;
using PanoramaVideoDemo.UI;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo 
{
	/// <summary>
	/// Subclasses must supply LoadSceneMedia and may override the virtual flags and the
	/// RefreshCurrentMedia, LoadMediaInteraction_InitManager, LoadSceneFinish_Extra and
	/// IsLoadFinished hooks.
	/// </summary>
	public abstract class MediaSceneScriptBase : MonoBehaviour 
    {
        #region Variables

        [Header("MediaSceneScriptBase")]

        [SerializeField]
		protected MediaMeshAsset mediaMeshAssetObject;
        [SerializeField]
        protected MediaSceneOnOffAnim sceneOpenCloseAnim;

        [Header("Test")]
        [SerializeField]
        protected TestSceneDataAsset sceneTestData;

        [Space(10)]
        [SerializeField]
        protected Text errorText;

        /// <summary>
        /// True when AppManager.instance is null at Awake; RefreshMediaInfo then takes data from
        /// sceneTestData instead of DataContainer.
        /// </summary>
        protected bool singleSceneDebug = false;

        // Current media info when play media
        protected SceneDataModel usedScene;
		/// <summary>
		/// LoadMediaMesh may change viewType and viewParameter on this object, so later readers see
		/// the adjusted view.
		/// </summary>
		protected MediaSourceData usedMediaSource;
        /// <summary>
        /// When not null, OnSceneEnd runs this instead of the scene's own end command.
        /// </summary>
        protected SceneCommandModel endCommandOverride;

        /// <summary>
        /// While streaming, this ends up holding the streaming-quality URL, whereas
        /// mediaFileLocalPath was built from the required-quality URL.
        /// </summary>
        protected MediaSourceUrlStruct mediaFileUrl;
        protected string mediaFileLocalPath;

		protected ObjectInfo objectInfo;
        protected MediaMeshController meshController;
        protected DynamicSceneUIManager dynamicUIManager;

        /// <summary>
        /// Points at the newest instance to run Awake; nothing in this class sets it back to null.
        /// </summary>
        public static MediaSceneScriptBase currentScene { get; private set; } = null;

        /// <summary>
        /// Used in Awake for the stereo camera and in LoadMediaMesh for the mesh material.
        /// </summary>
        protected virtual bool isStereo { get { return false; } }
        /// <summary>
        /// Passed to CacheManager.GetCachedFilePath when the local path is built.
        /// </summary>
        protected virtual bool shouldFilePathWithPrefix { get { return true; } }
		/// <summary>
		/// True from LoadSceneFinish until the close animation ends in WaitForSceneClose.
		/// </summary>
		public bool isOpen { get; private set; } = false;

        /// <summary>
        /// Read afresh from DataContainer on every access, so a change there alters later checks in
        /// the same load.
        /// </summary>
        protected bool isMediaStreaming 
        {
            get { return DataContainer.instance.selectedSceneStreaming; }
        }

        protected virtual TimeRef timeRef { get { return null; } }

        /// <summary>
        /// WaitForLoadFinish does not finish the load while this is above zero; this class never
        /// changes it, so subclasses raise and lower it around their own loading.
        /// </summary>
        protected int loadingCount = 0;
        protected MIManager mediaInteractiveManager;

        /// <summary>
        /// Points at SceneErrorReceived, which logs, reports and queues the user message.
        /// </summary>
        protected ErrorCallbackDel ErrorCallback;

		#endregion

		#region Logic methods

        /// <summary>
        /// Called by LoadNewScene after the mesh exists and the start command has run, and before
        /// the UI and interactions are built.
        /// </summary>
        protected abstract void LoadSceneMedia();

        protected virtual void Awake()
        {
            currentScene = this;

            // Must be set before Start, because RefreshMediaInfo branches on it.
            singleSceneDebug = AppManager.instance == null;
            if (errorText != null)
                errorText.enabled = false;

            UserRigManager.instance.SetEnableStereoCamera(isStereo);

            // set error callback if not set
            ErrorCallback = new ErrorCallbackDel(SceneErrorReceived);

            objectInfo = GetComponent<ObjectInfo>();
            if (objectInfo != null)
                objectInfo.SetInfo();
        }

		/// <summary>
		/// The load runs in full in this frame; opening happens later in the coroutine once loading
		/// is done.
		/// </summary>
		protected void Start()
        {
			LoadNewScene();
			StartCoroutine(WaitForLoadFinish());
        }

        /// <summary>
        /// Refresh current media info and clear previous scene.
        /// </summary>
		public void LoadNewScene()
        {
            Debug.Log("MediaSceneScriptBase.LoadNewScene() Start load new Scene.");

            // Must come first: every later step reads usedScene and usedMediaSource.
            RefreshMediaInfo();

            LoadMediaMesh();

            // The start command runs before the subclass loads its media.
            OnSceneStart();

            LoadSceneMedia();

            LoadDynamicUI();

            LoadMediaInteraction();
        }

        /// <summary>
        /// Using current media info and refresh scene media.
        /// </summary>
        public void RefreshCurrentScene()
        {
            Debug.Log("MediaSceneScriptBase.RefreshCurrentScene() Start refresh current Scene.");

            // Unlike LoadNewScene, this keeps the existing mesh, UI and interactions and only lets
            // the subclass reload media.
            RefreshMediaInfo();

            RefreshCurrentMedia();
        }

        /// <summary>
        /// Refresh the media info into the scene. like: media source, start media, end command.
        /// </summary>
		protected virtual void RefreshMediaInfo()
		{
            if (!singleSceneDebug)
            {
                // assign current media info
                if (isMediaStreaming && DataContainer.instance.sceneDataManager.SceneExist(DataContainer.instance.selectedSceneId, true))
                    usedScene = DataContainer.instance.sceneDataManager.GetSceneData(DataContainer.instance.selectedSceneId, true);
                else
                    usedScene = DataContainer.instance.sceneDataManager.GetSceneData(DataContainer.instance.selectedSceneId, false); // get a scene, don't care if it's from a hub

				usedMediaSource = DataContainer.instance.sceneDataManager.GetMediaSource(usedScene.mediaSourceId);
                endCommandOverride = DataContainer.instance.endSceneCommandOverride;

                // The required quality comes from the scene's resource entry for its main source;
                // indexing by mediaSourceId throws KeyNotFoundException if that entry is absent.
                MediaQualityType requiredQuality = MediaQualityHelperService.GetResQualityIntersect(usedScene.requiredResourcesDict[usedScene.mediaSourceId]);
                mediaFileUrl = DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(usedScene.mediaSourceId, requiredQuality);
                // The cache path comes from the required-quality URL before the streaming override
                // below, so it does not depend on the streaming quality setting.
                mediaFileLocalPath = CacheManager.GetCachedFilePath(mediaFileUrl.url, shouldFilePathWithPrefix);

                if (isMediaStreaming)
                    mediaFileUrl = DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(usedScene.mediaSourceId, DataContainer.instance.userSettingData.streamingQuality);
            }
            else
            { 
                // debug mode. set to default value
                CreateTestEnvironment();
            }

            if (objectInfo != null)
                objectInfo.SetInfo(false, "scene id= " + usedScene.id, "streaming= " + isMediaStreaming);
		}

        /// <summary>
        /// Check if the scene can be loaded directly from currentScene.
        /// </summary>
        public virtual bool CanDirectLoad(SceneDataModel newModel)
        {
            // Only the scene id is compared; same id means direct load, regardless of any other
            // field.
            if (usedScene.id == newModel.id) // check if it's same scene
                return true;

            return false;
        }

        /// <summary>
        /// Create test environment. Signle test mode only.
        /// </summary>
        protected virtual void CreateTestEnvironment()
        {
            // Without a test asset, usedScene and the media fields keep their previous values.
            if (sceneTestData == null) return;

            sceneTestData.InitTestProcess();
            usedScene = sceneTestData.GetSceneDataModel();
            usedMediaSource = sceneTestData.mainSourceData.CreateMediaSourceData();
            mediaFileUrl = sceneTestData.GetMediaSourceUrl();
            // In test mode the URL string itself stands in as the local path.
            mediaFileLocalPath = mediaFileUrl.url;
        }

        /// <summary>
        /// Load media mesh by MediaSource data.
        /// </summary>
		protected virtual void LoadMediaMesh()
        {
            // trigger experimental: cube map check. default Cube map is FB32
            if (usedScene.customData.ContainsKey("NewViewParam"))
            {
                string table_cubeMap = "CubemapFB32";
                string table_180Eqr = "EquiRect180";
                string table_180Eqr3dlr = "EquiRect180_3DLR";

                object value = usedScene.customData["NewViewParam"];
                
                // Cube map overwrite (To be Cube map), using viewType check
                if (value.Equals(table_cubeMap))
                {
                    Debug.Log("MediaSceneScriptBase.LoadMediaMesh() experimental data detected. Facebook32Cubemap.");
                    usedMediaSource.viewType = MediaViewType.cube;
                }
                // 180Degree media overwrite (To be sphere), using viewParameter check
                else if (value.Equals(table_180Eqr) || value.Equals(table_180Eqr3dlr))
                { 
                    Debug.Log("MediaSceneScriptBase.LoadMediaMesh() experimental data detected. 180DegreeMedia.");
                    // The 180-degree forms become a sphere with both angles set to "180". The
                    // parse below reads these back, and 180 < 360 turns on partialMode180.
                    usedMediaSource.viewType = MediaViewType.sphere;
                    if (usedMediaSource.viewParameter == null)
                        usedMediaSource.viewParameter = new Dictionary<string, string>();
                    usedMediaSource.viewParameter[MediaViewTypeParameter.xAngle.ToString()] = "180";
                    usedMediaSource.viewParameter[MediaViewTypeParameter.yAngle.ToString()] = "180";
                }
            }

            // A source with no view type falls back to a sphere.
            if (usedMediaSource.viewType == MediaViewType.unknown)
            {
                usedMediaSource.viewType = MediaViewType.sphere; // using default value
            }

            // On a reload the old mesh is destroyed before its replacement is created.
            if (meshController != null)
                Destroy(meshController.gameObject);

            // Load fitting mesh by view type
			meshController = Instantiate(mediaMeshAssetObject.GetPrefab(usedMediaSource.viewType), Vector3.zero, Quaternion.identity);
			// The mesh stays hidden until LoadSceneFinish opens it.
			meshController.SetMediaOpen(false);

            bool partialMode180 = false;
            if (usedMediaSource.viewType == MediaViewType.sphere && usedMediaSource.viewParameter != null)
            {
                // set view angle to media material
                int xAngle = int.Parse(usedMediaSource.viewParameter[MediaViewTypeParameter.xAngle.ToString()]);
                int yAngle = int.Parse(usedMediaSource.viewParameter[MediaViewTypeParameter.yAngle.ToString()]);
                
            	if (xAngle < 360 || yAngle < 180)
                    partialMode180 = true;
            }

            meshController.SetMediaMaterial(isStereo, partialMode180);

            // The close and open animation needs the new mesh's blocker renderer, so this must
            // follow the Instantiate above.
            sceneOpenCloseAnim.SetMediaBlocker(meshController.GetMediaBlockerRenderer());
        }

        /// <summary>
        /// Using current data to refresh current scene media.
        /// </summary>
        protected virtual void RefreshCurrentMedia()
        {
            // implement in derived class.
        }

        /// <summary>
        /// Load dynamic scene UI that depends on each SceneDataModel.
        /// </summary>
        protected void LoadDynamicUI()
        {
            // The UI manager is created once and reused on later loads; each load replaces its
            // elements.
            if (dynamicUIManager == null)
            {
                dynamicUIManager = AppFeatureAsset.CreateObjectInstance<DynamicSceneUIManager>("DynamicUIManager");
            }

            dynamicUIManager.SetUIElements(GetSceneUIElementCollection());
            dynamicUIManager.InitializeElements();
        }

       
        /// <summary>
        /// Keys are command type names. Dictionary.Add throws on a duplicate key, so two UI
        /// commands of one type, or one that clashes with a special button key, make this throw.
        /// </summary>
        protected Dictionary<string, object> GetSceneUIElementCollection()
        {
            Dictionary<string, object> tempCollection = new Dictionary<string, object>();
            foreach (SceneCommandModel sceneUICommand in usedScene.commandWithUI) 
                tempCollection.Add(sceneUICommand.type.ToString(), sceneUICommand);


            // ex 1: collect UI that only available for special case
            if (DataContainer.instance.isDebugMode)
            {
                KeyValuePair<string, object> debugButton = DynamicSceneUIManager.GetDebugButtonModel();
                tempCollection.Add(debugButton.Key, debugButton.Value);
            }

            if (DataContainer.instance.enableMultiHub)
            {
                KeyValuePair<string, object> backtoLibraryButton = DynamicSceneUIManager.GetReturnToLibraryButtonModel();
                tempCollection.Add(backtoLibraryButton.Key, backtoLibraryButton.Value);
            }

            // ex 2: collect UI that need create 
            if (isMediaStreaming && usedMediaSource.sourceType == MediaSourceType.video)
            {
                // A null value marks an element with no command model; it is added only for
                // streaming video.
                tempCollection.Add("LoadingCircle", null);
            } 
                

            return tempCollection;
        }

        /// <summary>
        /// Load media interactive depends on each SceneDataModel.
        /// </summary>
		protected void LoadMediaInteraction()
        {
            MediaInteractionDataModel[] mediaInteractions = GetMediaInteractionModels();

            // With no interactions, an existing manager is destroyed and no new one is made.
            if (mediaInteractions == null || mediaInteractions.Length <= 0)
            {
                if (mediaInteractiveManager != null)
                    Destroy(mediaInteractiveManager.gameObject);
                return;
            }

            if (mediaInteractiveManager == null)
            {
                mediaInteractiveManager = AppFeatureAsset.CreateObjectInstance<MIManager>("SceneMediaInteractive");
            }
            else
            {
                // A reused manager drops the old scene's elements before new data is set.
                mediaInteractiveManager.ClearMIElements();
            }

            // The subclass hook runs after the manager exists and before it receives data.
            LoadMediaInteraction_InitManager();

            mediaInteractiveManager.SetMIData(mediaInteractions);
            mediaInteractiveManager.CreateMIElements();

            // Load raw sprite if media is not streaming.
            if (!isMediaStreaming)
                mediaInteractiveManager.LoadMIElements();
		}

        protected virtual void LoadMediaInteraction_InitManager()
        {
            // implement in derived class.
        }

        protected MediaInteractionDataModel[] GetMediaInteractionModels()
        {
            if (usedScene == null)
                return null;

            // Watermark models are appended when showWatermark is set or FORCE_WATERMARK is on;
            // otherwise the scene's own array is returned as is.
            if (!DataContainer.instance.showWatermark && !AppFeatureOption.DefaultBehaviourOptions.FORCE_WATERMARK)
                return usedScene.mediaInteractions;

            // A copy is made so that appending does not alter usedScene.mediaInteractions.
            List<MediaInteractionDataModel> tempModels = new List<MediaInteractionDataModel>(usedScene.mediaInteractions);
            tempModels.AddRange(MIManager.GetWatermarkerModelList());

            return tempModels.ToArray();
        }


        /// <summary>
        /// Polled once per frame by WaitForLoadFinish; overrides can add conditions to the result.
        /// </summary>
        protected virtual bool IsLoadFinished()
        { 
            bool isFinished = true;
            
            // wait media interactive finish if not media streaming.
            if (!isMediaStreaming && mediaInteractiveManager != null)
                isFinished = isFinished && mediaInteractiveManager.isAllMILoaded;

            return isFinished;
        }

        /// <summary>
        /// The first two frames give loading started in this frame time to raise loadingCount
        /// before it is tested; otherwise a count still at zero would pass at once.
        /// </summary>
        private IEnumerator WaitForLoadFinish()
        {
            // 1<. Wait loading count reset.
            yield return null; yield return null;

            yield return new WaitUntil(() => loadingCount <= 0);

            // 2<. Wait until loading is done.
            yield return new WaitUntil(() => IsLoadFinished());

            // 3<. Wait for loading done.
            yield return null; yield return null; yield return null;

            // Three idle frames pass after loading ends before the scene opens.
            LoadSceneFinish();
        }

        /// <summary>
        /// Opening order: mesh renderer, open animation, UI, controllers, subclass hook, then the
        /// interactions start showing.
        /// </summary>
        private void LoadSceneFinish()
        {
			isOpen = true;

            // Check to turn on renderer
            if (meshController != null)
                meshController.SetMediaOpen(true);

            // Open UI and media effect.
            if (sceneOpenCloseAnim != null)
    			sceneOpenCloseAnim.Switch(true, false);

			if (dynamicUIManager != null)
				dynamicUIManager.SwitchUIOpen(true);

            // Show Controller
            UserRigManager.instance.ShowVisualObjects(true);

            LoadSceneFinish_Extra();

            if (mediaInteractiveManager != null)
                mediaInteractiveManager.StartShowMediaInteraction();

            Debug.LogFormat("MediaSceneScriptBase.LoadSceneFinish() Load Scene finished. scene id={0}", usedScene.id);
        }

        protected virtual void LoadSceneFinish_Extra()
        { 
            // implement in derived class.
        }

        protected void OnSceneStart()
        {
            // A missing start command or one of type UNKNOWN is skipped without logging.
            if (usedScene.startSceneCommand != null && usedScene.startSceneCommand.type != CommandType.UNKNOWN)
            {
                Debug.LogFormat("MediaSceneScriptBase.OnSceneStart() triggered. current scene id={0}, cmd type={1}",
                                 usedScene.id, usedScene.startSceneCommand.type);
                
                CommandExecuter.ExecuteCommand(usedScene.startSceneCommand.type, usedScene.startSceneCommand.parameters);
            }
        }

        protected void OnSceneEnd()
        {
            // Not called within this class; the override wins even when the scene defines its own
            // end command.
            bool useEndCommandOverride = endCommandOverride != null;
            SceneCommandModel endCommand = useEndCommandOverride ? endCommandOverride : usedScene.endSceneCommand;

            if (endCommand != null && endCommand.type != CommandType.UNKNOWN)
            {
                Debug.LogFormat("MediaSceneScriptBase.OnSceneEnd() triggered. current scene id={0}, cmd type={1} is override={2}",
                                 usedScene.id, endCommand.type, useEndCommandOverride);

                CommandExecuter.ExecuteCommand(endCommand.type, endCommand.parameters);
            }
        }

        /// <summary>
        /// The technical message goes to the log and the report; only userMsg is queued for the
        /// user.
        /// </summary>
        protected void SceneErrorReceived(int errorId, string userMsg, string techMsg, string stackTrace = null)
        {
            Debug.LogErrorFormat("MediaSceneScriptBase.SceneErrorReceived(): {0}", techMsg);

            APICommunicationService.ReportError(errorId, userMsg, techMsg, stackTrace);

            DataContainer.instance.AddUserMessage(userMsg);
        }


        /// <summary>
        /// Does nothing if no errorText is assigned; otherwise it shows the text that Awake hid.
        /// </summary>
        protected void DisplayIssueMessage(string msg)
        {
            if (errorText == null)
                return;

            errorText.enabled = true;
            errorText.text = msg;
        }
        #endregion

        #region Close Call

        /// <summary>
        /// UI, the close animation, interactions and controllers are shut at once, while the mesh
        /// and isOpen wait for the coroutine.
        /// </summary>
        public virtual void CloseCurrentScene()
        {
			if (dynamicUIManager != null)
				dynamicUIManager.SwitchUIOpen(false);

			// Close special media effect.
			if (sceneOpenCloseAnim != null)
			{
				sceneOpenCloseAnim.Switch(false, false);
			}

            if (mediaInteractiveManager != null)
                mediaInteractiveManager.ClearMIElements();

            UserRigManager.instance.ShowVisualObjects(false);

            StartCoroutine(WaitForSceneClose());
        }

        private IEnumerator WaitForSceneClose()
        {
            // Polls once per frame while the animation runs; with no animation the scene closes in
            // the same frame.
            if (sceneOpenCloseAnim != null)
			{
                while (sceneOpenCloseAnim.isDoingAnim)
				    yield return null;
			}

            // Close, if media anim is done.
			if (meshController != null)
			{
				meshController.SetMediaOpen(false);
			}

			isOpen = false;
        }
        #endregion

    }
}
