/*
 * Turns a scene's interaction data into in-world elements, then shows, opens and closes them.
 * SetMIData must come before CreateMIElements, which builds every element hidden.
 * StartShowMediaInteraction then loads images once and turns on the per-frame visibility check in
 * Update, and ClearMIElements tears everything down. Update decides visibility from the processor
 * type and the TimeRef's time, and SetElementShown opens autoplay hotspots as they appear and
 * closes elements as they disappear. Opening one element closes all the others, and an element
 * that paused the video resumes it when it closes.
 */
using System;
using System.Collections.Generic;
using GalvaRio;
using GalvaRio.CustomInput;
using Newtonsoft.Json.Linq;
using PanoramaVideoDemo.MediaInteractive.BasicElement;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.MediaInteractive.SimpleMarker;
using PanoramaVideoDemo.Menu;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Playback;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UserSetting;
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive
{
    /// <summary>
    /// How the elements are shown: still = all from the start; simpleTimer = each inside its
    /// start/end time on the TimeRef (an end not after the start means no end).
    /// </summary>
    public enum MIProcessorType
    {
        still,
        simpleTimer
    }

    /// <summary>
    /// Media interaction elements of the current scene (AppFeatureAsset "SceneMediaInteractive").
    /// Each MediaInteractionDataModel becomes an element "MI_index_type": a MarkerImage (its ray target
    /// is named "Marker_index_type") placed around the user and facing them, and the content its
    /// hotspot type opens on confirm. Prefabs are AppFeatureAsset "MediaInteractive_" + markerImage,
    /// imageBox, textBox, videoBox, externalLink, quiz, settings, audioPoint, and "SceneMenuManager".
    /// </summary>
    public class MIManager : MonoBehaviour
    {
        /// <summary>
        /// The content child is moved 0.1 units along the root's local -z, which sets it apart from
        /// the marker at the root's origin.
        /// </summary>
        private const float CONTENT_OFFSET = 0.1f;
        /// <summary>
        /// The watermark is a 3 by 3 marker placed 5 units from the user's centre.
        /// </summary>
        private const float WATERMARK_SIZE = 3f;
        private const float WATERMARK_DISTANCE = 5f;

        public static MIManager instance { get; private set; }

        /// <summary>
        /// Runtime state of one element. content and audio stay null for a plain marker, and audio
        /// also stays null for a zero audio source id. isShown mirrors the root's active state as
        /// set by SetElementShown. isOpen is true only between OpenElement and CloseElement.
        /// </summary>
        private class MIElement
        {
            public MediaInteractionDataModel data;
            public HotspotData hotspot;
            public GameObject root;
            public GameObject content;
            public MarkerImage marker;
            public AudioPointController audio;
            public bool isShown;
            public bool isOpen;
        }

        private readonly List<MIElement> elements = new List<MIElement>();
        /// <summary>
        /// Starts empty, so CreateMIElements builds nothing until SetMIData has been called.
        /// </summary>
        private MediaInteractionDataModel[] miData = new MediaInteractionDataModel[0];
        private MIProcessorType processorType = MIProcessorType.still;
        private TimeRef timeRef;
        private bool isShowing;
        private bool loadStarted;
        /// <summary>
        /// Counts images still streaming; StreamImage raises it for each started request and lowers
        /// it on success or failure.
        /// </summary>
        private int loadingCount;
        /// <summary>
        /// Set only when an opening element paused a playing player, so CloseElement resumes
        /// playback only in that case.
        /// </summary>
        private bool videoPausedByElement;

        /// <summary>
        /// False before loading starts even with nothing pending, for example right after
        /// ClearMIElements. True once loading has started and nothing is pending, which includes
        /// the case where no image URL was valid.
        /// </summary>
        public bool isAllMILoaded { get { return loadStarted && loadingCount <= 0; } }

        /// <summary>
        /// Point at the given longitude (horizontal) and latitude (vertical) degrees and distance
        /// around the user's centre.
        /// </summary>
        public static Vector3 CalculatePosition(float horizontalDegree, float verticalDegree, float distance)
        {
            // Worked values: h 0 and v 0 give (0, 0, 1) times distance, straight along +z. h 90
            // gives +x. v -90 gives (0, -1, 0), directly below the user, which is where the
            // watermark goes.
            float h = horizontalDegree * Mathf.Deg2Rad;
            float v = verticalDegree * Mathf.Deg2Rad;
            return UserRigManager.GetUserCenterPosition() + new Vector3(Mathf.Sin(h) * Mathf.Cos(v), Mathf.Sin(v), Mathf.Cos(h) * Mathf.Cos(v)) * distance;
        }

        /// <summary>
        /// A plain marker below the user, showing the marker prefab's default image.
        /// </summary>
        public static List<MediaInteractionDataModel> GetWatermarkerModelList()
        {
            MediaInteractionDataModel watermark = new MediaInteractionDataModel(SimpleMarkerType.markerImage.ToString());
            watermark.SetPhysicData(new Vector2(0, -90), new Vector3(WATERMARK_SIZE, WATERMARK_SIZE, 0), WATERMARK_DISTANCE);
            // Start and end are both 0. The end is not after the start, so under simpleTimer the
            // watermark has no end and shows from time 0 on.
            watermark.CreateTimeData(0, 0);
            // These keys are read back through GetData by CreateElement and LoadMIElements, the
            // same way as for scene data.
            watermark.miAdditionalData.Add("showImage", 0);
            watermark.miAdditionalData.Add("showText", string.Empty);
            watermark.miAdditionalData.Add("showText_Condition", MarkerImage.LabelShowType.notShow);
            return new List<MediaInteractionDataModel>() { watermark };
        }

        private void Awake()
        {
            // The last instance to wake wins; OnDestroy clears the field only if it still points
            // here, so a newer instance is not unset.
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        private void Update()
        {
            if (!isShowing)
                return;

            // Without a TimeRef the time is 0, so under simpleTimer only elements starting at 0 or
            // earlier appear.
            int currentTime = timeRef != null ? timeRef.currentTime : 0;
            for (int i = 0; i < elements.Count; i++)
            {
                MediaInteractionDataModel.TimeData time = elements[i].data.miTimeData;
                // Examples: start 2000 and end 5000 show for 2000 <= t < 5000. Start 2000 and end
                // 0 show from 2000 on. Missing time data always counts as in time.
                bool inTime = time == null || (currentTime >= time.startTimeMS && (time.endTimeMS <= time.startTimeMS || currentTime < time.endTimeMS));
                // still ignores timing. SetElementShown does nothing when the state is unchanged,
                // so calling it every frame only acts on changes.
                SetElementShown(elements[i], processorType == MIProcessorType.still || inTime);
            }
        }

        /// <summary>
        /// OpenElement pauses this TimeRef only when it is a PlaybackControllerBase, so the object
        /// passed here also decides which player can be paused.
        /// </summary>
        public void CreateProcessor(MIProcessorType newProcessorType, TimeRef newTimeRef)
        {
            processorType = newProcessorType;
            timeRef = newTimeRef;
        }

        public void SetMIData(MediaInteractionDataModel[] newData)
        {
            miData = newData;
        }

        public void CreateMIElements()
        {
            // Element i gets index i in its names, so MI_ and Marker_ names follow miData order.
            for (int i = 0; i < miData.Length; i++)
            {
                elements.Add(CreateElement(i, miData[i]));
            }
        }

        /// <summary>
        /// Marker icons and box images through the cache (isAllMILoaded once all answered), audio.
        /// </summary>
        public void LoadMIElements()
        {
            // Set first so that StartShowMediaInteraction does not start a second load.
            loadStarted = true;
            foreach (MIElement e in elements)
            {
                // Plain markers take their icon id from showImage and hotspots from
                // markerIconSourceId; both load at thumb quality.
                StreamImage(e.marker.StreamImageFromUrl, e.hotspot != null ? e.hotspot.markerIconSourceId : GetData<int>(e.data, "showImage"), MediaQualityType.thumb);
                if (e.hotspot == null)
                    continue;

                // Content without an ImageBoxUIView skips the box image; audio is loaded whatever
                // the content type.
                ImageBoxUIView imageBox = e.content.GetComponentInChildren<ImageBoxUIView>(true);
                if (imageBox != null)
                    StreamImage(imageBox.StreamImageFromUrl, e.hotspot.imgSourceId, GetQuality(e, HotspotType.imageBox));
                if (e.audio != null)
                    e.audio.LoadAudio(e.hotspot.audioContent);
            }
        }

        public void StartShowMediaInteraction()
        {
            if (!loadStarted)
                LoadMIElements();
            isShowing = true;
            // Calling Update directly applies visibility in this frame instead of waiting for the
            // next one.
            Update();
        }

        public void ClearMIElements()
        {
            // Resetting loadStarted makes isAllMILoaded false and lets the next
            // StartShowMediaInteraction load again.
            isShowing = loadStarted = false;
            loadingCount = 0;
            foreach (MIElement e in elements)
            {
                // Closing first stops video and audio, returns menu cards and resumes a paused
                // player before the root is destroyed.
                CloseElement(e);
                Destroy(e.root);
            }
            elements.Clear();
        }

        private MIElement CreateElement(int index, MediaInteractionDataModel data)
        {
            MIElement e = new MIElement();
            e.data = data;
            // Null when the data has no HotspotModel, as with the watermark; such an element is a
            // plain marker with no content.
            e.hotspot = GetData<HotspotData>(data, "HotspotModel");
            e.root = new GameObject(string.Format("MI_{0}_{1}", index, data.miType));
            e.root.transform.SetParent(transform, false);
            // Position x is the horizontal degree and y the vertical degree given to
            // CalculatePosition.
            e.root.transform.position = CalculatePosition(data.miPhysicData.position.x, data.miPhysicData.position.y, data.miPhysicData.distance);

            e.marker = CreateView<MarkerImage>(e, e.root.transform, SimpleMarkerType.markerImage.ToString());
            e.marker.ResetValue();
            // Renames the first RayInputReaction under the marker, for example to Marker_3_quiz
            // for index 3.
            e.marker.GetComponentInChildren<RayInputReaction>(true).gameObject.name = string.Format("Marker_{0}_{1}", index, data.miType);
            e.marker.SetSize(new Vector2(data.miPhysicData.size.x, data.miPhysicData.size.y) * AppConstant.UI_SIZE_MULTIPLY);
            // Confirming toggles the element: an open element closes, otherwise it opens, which
            // does nothing for plain markers.
            e.marker.interactiveConfirmedEvent += () => { if (e.isOpen) CloseElement(e); else OpenElement(e); };

            if (e.hotspot == null)
            {
                e.marker.SetLabelText(GetData<string>(data, "showText"));
                e.marker.SetLabelShow(GetData<MarkerImage.LabelShowType>(data, "showText_Condition"));
                e.marker.SetFeatureTrigger(InteractiveTriggerUIView.InteractiveTriggerType.gazeDelay);
            }
            else
            {
                e.marker.SetLabelText(e.hotspot.label);
                // Converted by enum name, so each HotspotLabelShowType name must exist in
                // MarkerImage.LabelShowType, or Enum.Parse throws.
                e.marker.SetLabelShow((MarkerImage.LabelShowType)Enum.Parse(typeof(MarkerImage.LabelShowType), e.hotspot.labelShow.ToString()));
                // Only instant maps to instant; gazeDelay and gazeTime both become gazeDelay.
                e.marker.SetFeatureTrigger(e.hotspot.markerTrigger == HotspotTriggerType.instant ? InteractiveTriggerUIView.InteractiveTriggerType.instant : InteractiveTriggerUIView.InteractiveTriggerType.gazeDelay);
                e.content = new GameObject("Content");
                e.content.transform.SetParent(e.root.transform, false);
                e.content.transform.localPosition = new Vector3(0, 0, -CONTENT_OFFSET);
                CreateContent(e);
                // Content starts hidden; only OpenElement shows it.
                e.content.SetActive(false);
                // An audio point is created only for a non-zero audio source id.
                if (e.hotspot.audioContent.audioSourceId != 0)
                    e.audio = CreateView<AudioPointController>(e, e.root.transform, "audioPoint");
            }

            e.root.AddComponent<SimpleLookAtUser>();
            // Roots start inactive and isShown starts false, so the first shown state from Update
            // turns them on.
            e.root.SetActive(false);
            return e;
        }

        private void CreateContent(MIElement e)
        {
            Transform parent = e.content.transform;
            // Types without a case, media and mediaLink, get an empty content object; mediaLink
            // loads a scene on open instead.
            switch (e.hotspot.type)
            {
                case HotspotType.imageBox:
                    CreateView<ImageBoxUIView>(e, parent, "imageBox");
                    // A text box is added only when the title or the content is non-empty, and its
                    // title is enabled only when the title is non-empty.
                    if (!string.IsNullOrEmpty(e.hotspot.textTitle) || !string.IsNullOrEmpty(e.hotspot.textContent))
                    {
                        TextBoxUIView textBox = CreateView<TextBoxUIView>(e, parent, "textBox");
                        textBox.SetText(e.hotspot.textTitle, e.hotspot.textContent);
                        textBox.SetEnableTitle(!string.IsNullOrEmpty(e.hotspot.textTitle));
                    }
                    break;
                case HotspotType.videoBox:
                    VideoBoxUIView videoBox = CreateView<VideoBoxUIView>(e, parent, "videoBox");
                    // Only the URL is set here, at the quality chosen for the hotspot's size and
                    // distance; the video is loaded in OpenElement.
                    videoBox.SetVideoUrl(DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(e.hotspot.videoContent.videoSourceId, GetQuality(e, HotspotType.videoBox)).url);
                    videoBox.SetSpatialize(e.hotspot.videoContent.audioSpatialize);
                    break;
                case HotspotType.externalLink:
                    CreateView<WeblinkBoxUIView>(e, parent, "externalLink").SetUrl(e.hotspot.webUrl);
                    break;
                case HotspotType.quiz:
                    // The quiz reads its own HotspotQuizModel entry, not HotspotModel.
                    CreateView<QuizBoxUIView>(e, parent, "quiz").SetQuiz(GetData<HotspotData_Quiz>(e.data, "HotspotQuizModel"));
                    break;
                case HotspotType.menu:
                    // A null type name selects the menu feature key instead of a MediaInteractive_
                    // prefab.
                    CreateView<SceneMenuManager>(e, parent, null);
                    break;
                case HotspotType.settings:
                    UserSettingPanel settingPanel = CreateView<UserSettingPanel>(e, parent, "settings");
                    settingPanel.SetSettingPanelData(GetData<SettingPanelDataModel>(e.data, "SettingModel"));
                    // The settings panel's own close button also closes the element.
                    settingPanel.closeButton.onClick.AddListener(() => CloseElement(e));
                    break;
            }
        }

        /// <summary>
        /// Instance of the prefab "MediaInteractive_" + typeName (null: the menu) under the parent;
        /// a content box closes the element on its close request.
        /// </summary>
        private T CreateView<T>(MIElement e, Transform parent, string typeName) where T : Component
        {
            string key = typeName == null ? AppConstant.FEATURE_KEY_MENU : AppConstant.OBJECT_KEY_MEDIAINTERACTIVE_PREFIX + typeName;
            T view = AppFeatureAsset.CreateObjectInstance<T>(key, parent, parent.position);
            if (view == null)
                Debug.LogErrorFormat("MIManager.CreateView(): no {0} prefab for key {1}", typeof(T).Name, key);

            // A zeroed local pose keeps the view at its parent's origin, whatever position the
            // instance was created at.
            view.transform.localPosition = Vector3.zero;
            view.transform.localRotation = Quaternion.identity;
            ContentBoxBase box = view as ContentBoxBase;
            if (box != null)
            {
                box.CloseRequestEvent += () => CloseElement(e);
                // A content box shows its close button unless the hotspot hides it.
                box.SetShowCloseButton(!e.hotspot.hideCloseButton);
            }
            return view;
        }

        private void SetElementShown(MIElement e, bool shouldShow)
        {
            if (e.isShown == shouldShow)
                return;

            e.isShown = shouldShow;
            // Hiding closes the element first, so content, audio and any paused video are handled
            // before the root goes inactive.
            if (!shouldShow)
                CloseElement(e);
            e.root.SetActive(shouldShow);
            // Autoplay opens the element each time it becomes shown, which closes any other open
            // element.
            if (shouldShow && e.hotspot != null && e.hotspot.autoplay)
                OpenElement(e);
        }

        private void OpenElement(MIElement e)
        {
            if (e.hotspot == null)
                return;

            Debug.LogFormat("MIManager.OpenElement(): {0} type={1}", e.root.name, e.hotspot.type);
            // mediaLink loads its target scene at once and never sets isOpen, so other elements
            // are left as they are.
            if (e.hotspot.type == HotspotType.mediaLink)
            {
                NavigationManager.StartLoadScene(e.hotspot.sceneEntry.targetSceneId, DataContainer.instance.selectedSceneStreaming, e.hotspot.sceneEntry.targetSceneStartTimeMs);
                return;
            }

            // Closing every element keeps at most one open. An element that had paused the video
            // resumes it here, before this one may pause it again.
            elements.ForEach(CloseElement);
            e.isOpen = true;
            e.content.SetActive(true);

            // Pausing is skipped when the player is not playing, so a video the user paused is not
            // resumed when the element closes.
            PlaybackControllerBase player = timeRef as PlaybackControllerBase;
            if (e.hotspot.pauseVideo && player != null && player.isPlaying)
            {
                player.Pause();
                videoPausedByElement = true;
            }
            if (e.audio != null)
                e.audio.SwitchPlayAudio(true);

            // A contentSize of 0 or less keeps the prefab's box sizes.
            if (e.hotspot.contentSize > 0)
            {
                foreach (BaseBoxUIView box in e.content.GetComponentsInChildren<BaseBoxUIView>(true))
                    box.SetBoxSize(e.hotspot.contentSize * AppConstant.UI_SIZE_MULTIPLY);
            }

            // Per-type start: the video loads and plays only now, the quiz resets to its question,
            // the menu builds cards from MenuModel, and settings reload.
            switch (e.hotspot.type)
            {
                case HotspotType.videoBox:
                    VideoBoxUIView videoBox = e.content.GetComponentInChildren<VideoBoxUIView>(true);
                    videoBox.LoadVideo();
                    videoBox.SetPlayVideo(true);
                    break;
                case HotspotType.quiz:
                    e.content.GetComponentInChildren<QuizBoxUIView>(true).ShowQuestion();
                    break;
                case HotspotType.menu:
                    e.content.GetComponentInChildren<SceneMenuManager>(true).ShowMenu(GetData<SceneMenuDataModel>(e.data, "MenuModel"));
                    break;
                case HotspotType.settings:
                    e.content.GetComponentInChildren<UserSettingPanel>(true).ReloadContent();
                    break;
            }
        }

        private void CloseElement(MIElement e)
        {
            // Only open elements are closed, so plain markers, which never open, and repeated
            // calls do nothing; this also keeps e.hotspot from being null below.
            if (!e.isOpen)
                return;

            e.isOpen = false;
            if (e.hotspot.type == HotspotType.videoBox)
                e.content.GetComponentInChildren<VideoBoxUIView>(true).SetPlayVideo(false);
            // Menu cards go back to the pool on each close and are built again on the next open.
            if (e.hotspot.type == HotspotType.menu)
                e.content.GetComponentInChildren<SceneMenuManager>(true).ReleaseCards();
            if (e.audio != null)
                e.audio.SwitchPlayAudio(false);
            e.content.SetActive(false);

            // Playback resumes through the TimeRef, the same object that OpenElement paused as a
            // player.
            if (videoPausedByElement && timeRef != null)
            {
                videoPausedByElement = false;
                timeRef.Play();
            }
        }

        private void StreamImage(Action<string, string, Action, Action<string>, MonoBehaviour> stream, int sourceId, MediaQualityType quality)
        {
            MediaSourceUrlStruct urlStruct = DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(sourceId, quality);
            // Invalid URLs are skipped without being counted, so they never hold up isAllMILoaded.
            if (!GalvaRioUtility.IsUrlValid(urlStruct.url))
                return;

            loadingCount++;
            // Each counted request is released by either outcome, the success callback or the
            // failure callback.
            stream(urlStruct.url, urlStruct.fileName, () => loadingCount--, (errorStr) =>
            {
                loadingCount--;
                Debug.LogWarningFormat("MIManager.StreamImage(): load failed. url={0} error={1}", urlStruct.url, errorStr);
            }, this);
        }

        private static MediaQualityType GetQuality(MIElement e, HotspotType contentType)
        {
            // Quality is derived from a square box of contentSize on each side and the element's
            // distance.
            return MediaQualityHelperService.GetQuality_Hotspot(contentType, new Vector2(e.hotspot.contentSize, e.hotspot.contentSize), e.data.miPhysicData.distance);
        }

        /// <summary>
        /// Additional data as T; scene data read back from JSON holds it as JSON tokens.
        /// </summary>
        private static T GetData<T>(MediaInteractionDataModel data, string key)
        {
            object value;
            // A missing dictionary, a missing key or a null value all give default(T): null for
            // classes and 0 for int.
            if (data.miAdditionalData == null || !data.miAdditionalData.TryGetValue(key, out value) || value == null)
                return default(T);
            // A value already of type T is used as it is. Otherwise Json.NET converts it; for
            // example, a JObject read back from saved JSON becomes HotspotData.
            return value is T ? (T)value : JToken.FromObject(value).ToObject<T>();
        }
    }
}
