/*
 * Holds the app-wide state as one instance, created by the static constructor the first time any
 * member of the type is used. The private constructor first deletes leftover files, then installs
 * the Json.NET defaults and AOT registrations, and only then loads the saved hub setting, user
 * setting, registry and hub library. Other code pushes settings in through the Set methods, and
 * the derived flags read them back with fallbacks for when a model is still null. Selecting a hub
 * with SetHubEntry swaps the SceneDataManager and syncs the hub and API settings. Listeners hear
 * about loads, setting changes and queued user messages through the three events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GalvaRio;
using GalvaRio.IO;
using GalvaRio.Network;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Utilities;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.UserData;
using UnityEngine;
using RenviLia.Json;

namespace PanoramaVideoDemo
{
    public class DataContainer
    {
        /// <summary>
        /// Assigned once by the static constructor; the private setter and private constructor keep
        /// it the only instance.
        /// </summary>
        public static DataContainer instance { get; private set; }
        /// <summary>
        /// The runtime runs this once, before the first access to any member of DataContainer, so
        /// the whole load sequence in the constructor happens at that first access.
        /// </summary>
        static DataContainer()
        {
            instance = new DataContainer();
        }

        /// <summary>
        /// The order is required: cleanup and serializer setup (steps 31-32) come before any
        /// SavableData load below.
        /// </summary>
        private DataContainer()
        {
            Debug.Log("DataContainer static ctor called. DataContainer will be initialized");

            TransferDeprecatedData();
            DataIssueResolver();

            offlineMode = false;
            loaded = false;
            // -1 means no hub is selected yet; SetHubSetting only writes into the hub library when
            // this is 0 or more.
            selectedHubIndex = -1;

            appDeviceInfo = new AppDeviceInfoModel();
            loadingRollingText = new List<RollingTextGroupModel>();
            hubSetting = SavableData<HubSettingModel>.LoadData(false);
            LoadUserSetting();
            registryData = SavableData<RegistryData>.LoadData(true);
            hubLibraryData = SavableData<HubLibraryData>.LoadData(true);
            appToUserMessage = new Queue<string>();
        }

        public AppDeviceInfoModel appDeviceInfo { get; private set; }

        public AppSettingModel appSettingSelf { get; private set; }
        public AppSettingModel appSetting { get; private set; }
        public HubSettingModel hubSetting { get; private set; }
        /// <summary>
        /// Reads appSettingSelf, not appSetting, so it stays false until SetAppSettingSelf is
        /// called, whatever hub API settings are applied later.
        /// </summary>
        public bool enableMultiHub
        {
            get
            {
                if (appSettingSelf != null)
                    return appSettingSelf.enableMultiHub;
                else
                    return false;
            }
        }
        public bool isDebugMode
        {
            get
            {
                if (hubSetting != null)
                    return hubSetting.debugMode;
                else
                    return false;
            }
        }
        public bool enableStreaming
        {
            get
            {
                if (userSettingData != null)
                    return userSettingData.enableStreaming;
                else
                    return false;
            }
        }
        /// <summary>
        /// Until a hub setting exists, the app-wide default delay is used instead of 0.
        /// </summary>
        public int gazeClickDelayMS
        {
            get
            {
                if (hubSetting != null)
                    return hubSetting.gazeClickDelayMS;
                else
                    return AppFeatureOption.DefaultBehaviourOptions.DEFAULT_INPUT_GAZE_DELAYCLICK_MS;
            }
        }
        public bool showWatermark
        {
            get
            {
                if (hubSetting != null)
                    return hubSetting.showWatermark;
                else
                    return false;
            }
        }

        /// <summary>
        /// Backing field for sceneDataManager; it is null until the getter first runs or
        /// SetHubEntry assigns a hub-specific manager.
        /// </summary>
        private SceneDataManager _sceneDataManager;

        public bool startAsStreaming { get; private set; }
        public bool offlineMode { get; private set; }
        public List<RollingTextGroupModel> loadingRollingText { get; private set; }
        /// <summary>
        /// Created lazily with a null name on first read; SetHubEntry replaces it with a manager
        /// named after the selected hub.
        /// </summary>
        public SceneDataManager sceneDataManager
        {
            get
            {
                if (_sceneDataManager == null)
                {
                    _sceneDataManager = SceneDataManager.CreateInstance(null);
                }
                return _sceneDataManager;
            }
            private set
            {
                _sceneDataManager = value;
            }
        }
        public UserSettingData userSettingData { get; private set; }
        public RegistryData registryData { get; private set; }
        public HubLibraryData hubLibraryData { get; private set; }
        /// <summary>
        /// Index into hubLibraryData.hubList, or -1 while no hub is chosen.
        /// </summary>
        public int selectedHubIndex { get; private set; }
        public int selectedSceneId { get; private set; }
        public bool selectedSceneStreaming { get; private set; }
        public bool selectedSceneAutoPlay { get; private set; }
        public int selectedSceneStartPosition { get; private set; }
        public SceneCommandModel endSceneCommandOverride { get; private set; }

        public event Action appToUserMessageChangedEvent;
        public Queue<string> appToUserMessage { get; private set; }

        public event Action OnDataLoadedEvent;
        public event Action OnSettingChangedEvent;

        public bool loaded { get; private set; }

        #region Function
        /// <summary>
        /// for .ctor(), to start singleton instance
        /// </summary>
        public void CallForInstance() { }

        /// <summary>
        /// call this method when the content version needing to be renewed (contain NEW properties or data)
        /// </summary>
        private void TransferDeprecatedData()
        {
            // These files are deleted on every start, whether or not they exist.
            string[] szFilenameUseless = new string[]
                {
                    "Setting.json",
                    "CachedList.dat",
                    "root.json",
                    "SceneEntryStatus.json",
                    "MenuDownloadStatus.json",
                };

            // A CachedList.dat file marks data from the older layout. The directories are removed
            // only then, and because CachedList.dat is in the delete list below, this branch runs
            // at most once per leftover install.
            if (FileManager.ExistFile(GalvaRioUtility.PathCombiner(Application.persistentDataPath, "CachedList.dat"), false))
            {
                // delete unused Videos dir if newly created
                string szVideosDirPath = GalvaRioUtility.PathCombiner(Application.persistentDataPath, "Videos");
                if (Directory.Exists(szVideosDirPath))
                    Directory.Delete(szVideosDirPath, true);

                // delete deprecated cache dir in the newer version
                if (Directory.Exists(NetworkConstant.PATH_CACHE))
                    Directory.Delete(NetworkConstant.PATH_CACHE, true);
            }

            // Every listed file is passed to DeleteFile at each start.
            foreach (string szFilenameUseless_i in szFilenameUseless)
            {
                FileManager.DeleteFile(GalvaRioUtility.PathCombiner(Application.persistentDataPath, szFilenameUseless_i));
            }
        }

        private void DataIssueResolver()
        {
            // DefaultSettings is a process-wide factory used by JsonConvert calls that get no
            // explicit settings. It adds converters for the Unity vector, color and quaternion
            // types, and writes enums as strings.
            JsonConvert.DefaultSettings = () =>
            {
                var settings = new JsonSerializerSettings();
                settings.Converters = new List<JsonConverter>
                {
                    new Vector2Converter(),
                    new Vector3Converter(),
                    new ColorConverter(),
                    new QuaternionConverter(),
                    new StringEnumConverter(),
                };

                return settings;
            };

            // added for IL2CPP, may not be in-use in any real scenario
            new SceneDataModel();
            new HubLibraryData();
            new MediaSourceDataCollection();
            new RegistryData();
            new SceneListData();
            new UserSettingData();

            // AotHelper forces these generic List and Dictionary instantiations to exist in
            // ahead-of-time builds, so Json.NET can create them when it deserializes.
            AotHelper.EnsureList<int>();
            AotHelper.EnsureList<HubInfoModel>();
            AotHelper.EnsureList<SceneDataModel>();
            AotHelper.EnsureList<MediaSourceDataCollection>();
            AotHelper.EnsureList<RegistryData>();
            AotHelper.EnsureList<SceneListData>();
            AotHelper.EnsureList<UserSettingData>();

            AotHelper.EnsureDictionary<int, string>();
            AotHelper.EnsureDictionary<int, int>();
            AotHelper.EnsureDictionary<string, string>();
            AotHelper.EnsureDictionary<int, MediaSourceData>();
            AotHelper.EnsureDictionary<string, object>();
        }
        #endregion

        #region API event
        /// <summary>
        /// Idempotent: the localized message is queued only on the change from online to offline,
        /// not on repeated calls.
        /// </summary>
        public void SwitchToOfflineMode()
        {
            if (offlineMode)
                return;

            AddUserMessage(LocalizeReader.GetString("UserMessage_OfflineMode"));
            offlineMode = true;
        }

        /// <summary>
        /// Returns to online mode without queuing any user message.
        /// </summary>
        public void SwitchToOnlineMode()
        {
            offlineMode = false;
        }

        public void SetStartIsStream(bool result)
        {
            startAsStreaming = result;
        }

        public void SetAppSettingSelf(AppSettingModel model)
        {
            Debug.LogFormat("DataContainer.SetOriginalAppSetting() integrated AppSetting loaded. model=\r\n{0}", model);
            appSettingSelf = model;
        }

        /// <summary>
        /// appSetting is the active API setting, kept apart from appSettingSelf. SetHubEntry
        /// overwrites it with the selected hub's apiSetting.
        /// </summary>
        public void SetAppSetting(AppSettingModel model)
        {
            Debug.LogFormat("DataContainer.SetAppSetting() AppSetting loaded. model=\r\n{0}", model);
            appSetting = model;
        }

        /// <summary>
        /// With multi-hub on, the model is written into the selected hub's entry and the whole
        /// library is saved. With no hub selected (-1), nothing is saved. With multi-hub off, the
        /// model saves itself; a null model is still assigned but not saved.
        /// </summary>
        public void SetHubSetting(HubSettingModel model)
        {
            Debug.LogFormat("DataContainer.SetHubSetting() HubSetting loaded. model=\r\n{0}", model);
            hubSetting = model;
            if (enableMultiHub)
            {
                if (selectedHubIndex >= 0)
                {
                    hubLibraryData.hubList[selectedHubIndex].hubSetting = model;
                    hubLibraryData.SaveData();
                }
            }
            else
            {
                if (hubSetting != null)
                    hubSetting.SaveData();
            }
        }

        /// <summary>
        /// Subscribes ApplyUserSetting, so every internal change to the user settings is saved and
        /// forwarded through OnSettingChangedEvent.
        /// </summary>
        private void LoadUserSetting()
        {
            userSettingData = SavableData<UserSettingData>.LoadData(true);
            Debug.LogFormat("DataContainer.LoadUserSetting() UserSetting loaded. model=\r\n{0}", userSettingData);
            userSettingData.OnSettingChangedEventInternal += ApplyUserSetting;

            UpdateUserSetting();
        }

        private void ApplyUserSetting()
        {
            userSettingData.SaveData();

            if (OnSettingChangedEvent != null)
                OnSettingChangedEvent();
        }

        /// <summary>
        /// Resets settings saved by an older build. A main version of 16 resets to defaults and
        /// clears hubValueInited, while 17 keeps them. In both cases saveVersion is stamped with
        /// the running application version.
        /// </summary>
        private void UpdateUserSetting()
        {
            // avoid overriding when editing
            userSettingData.SetEditing(true);
            int iVersionMain = userSettingData.GetMainVersionNumber();
            if (iVersionMain < 17)
            {
                Debug.LogWarning("DataContainer.LoadUserSetting(): user setting version is old. Set userSettings to program default.");

                userSettingData.hubValueInited = false;
                userSettingData.SetToDefault();
            }
            userSettingData.saveVersion = Application.version;
            userSettingData.SetEditing(false);
        }

        #endregion

        #region SceneData maintenance
        /// <summary>
        /// Handlers run before loaded becomes true, so a handler that reads loaded still sees
        /// false.
        /// </summary>
        public void ConfirmDataLoaded()
        {
            if (OnDataLoadedEvent != null)
                OnDataLoadedEvent();

            loaded = true;
        }

        /// <summary>
        /// Replaces the list reference as given; null is accepted and stored.
        /// </summary>
        public void SetPrepareScreen(List<RollingTextGroupModel> newRollingText)
        {
            loadingRollingText = newRollingText;
        }

        // called by SceneSwitch commmand, indication for the scene to transition to
        public void SetSelectedScene(int newId, bool isStreaming = false, int startPosition = 0, bool autoPlay = true, SceneCommandModel _endSceneCommandOverride = null)
        {
            // An id the scene manager does not know is ignored silently, and all previous
            // selection values stay as they were.
            bool bSceneExist = sceneDataManager.SceneExist(newId, false);

            if (bSceneExist)
            {
                selectedSceneId = newId;
                selectedSceneStreaming = isStreaming;
                selectedSceneStartPosition = startPosition;
                selectedSceneAutoPlay = autoPlay;

                endSceneCommandOverride = _endSceneCommandOverride;
            }
        }

        #endregion

        /// <summary>
        /// The new code is saved at once.
        /// </summary>
        public void SetRegistryCode(string newCode)
        {
            registryData.registrationCode = newCode;
            registryData.SaveData();
        }

        /// <summary>
        /// Replaces the whole library without adjusting selectedHubIndex, so the index now points
        /// into the new hubList.
        /// </summary>
        public void SaveHubEntryInfo(HubLibraryData newEntryData)
        {
            hubLibraryData = newEntryData;
            hubLibraryData.SaveData();
        }

        /// <summary>
        /// index must be within hubList, since the list indexer is used with no check.
        /// selectedHubIndex is set first, so SetHubSetting below writes back into this same entry.
        /// </summary>
        public void SetHubEntry(int index)
        {
            selectedHubIndex = index;
            HubInfoModel hub = hubLibraryData.hubList[index];
            Debug.LogFormat("DataContainer.SetHubEntry() hub selected, info=\r\n{0}", hubLibraryData.hubList[index]);

            // Changes the hub's own API setting object before it becomes appSetting at the end of
            // this method.
            hub.apiSetting.enableMultiHub = true;

            // set sceneDataManager
            string szHubNamePure = "";
            string szHubNameRaw = hub.hubName;
            string szRegex = @"[^0-9a-zA-Z_]+";
            // Each run of characters outside letters, digits and underscore becomes a single
            // underscore. For example, "My Hub #1" becomes "My_Hub_1", which then names the hub's
            // SceneDataManager.
            szHubNamePure = Regex.Replace(szHubNameRaw, szRegex, "_");
            sceneDataManager = SceneDataManager.CreateInstance(szHubNamePure);

            // sync hub setting
            SetHubSetting(hub.hubSetting);
            SetAppSetting(hub.apiSetting);
        }

        #region UserMessage
        /// <summary>
        /// A message is skipped while an equal one is still queued. The changed event fires only
        /// when something was actually enqueued.
        /// </summary>
        public void AddUserMessage(string newMessage)
        {
            if (appToUserMessage.Contains(newMessage))
                return;

            appToUserMessage.Enqueue(newMessage);
            if (appToUserMessageChangedEvent != null)
                appToUserMessageChangedEvent();
        }

        /// <summary>
        /// Empties the queue without raising appToUserMessageChangedEvent.
        /// </summary>
        public void ClearUserMessage()
        {
            appToUserMessage.Clear();
        }
        #endregion
    }
}
