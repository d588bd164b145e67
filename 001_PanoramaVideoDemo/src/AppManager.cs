/*
 * Boots the app as a persistent singleton MonoBehaviour. In Awake it keeps the first instance
 * across scene loads and destroys later copies, then logs device info, hooks Unity's log stream
 * for exception reports, fills missing app and hub settings in DataContainer, picks a quality
 * level, loads feature assets and sets the object pool parent. Each frame it forwards Update to
 * VRSystemManager, and LateUpdate to the tick event and then back-click handling. Static events
 * pass focus, pause and sleep readiness to listeners, and SetPreventSleep tracks named keys that
 * hold the app awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleDiskUtils;

using UnityEngine;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.VRSystem;
using GalvaRio;
using GalvaRio.IO;
using PanoramaVideoDemo.Analytics;
using Newtonsoft.Json;


namespace PanoramaVideoDemo
{
    public class AppManager : MonoBehaviour
    {
        [SerializeField] TextAsset appSettingTextAsset;    //暂时先 directly reference API test setting, 确定之后再看要不要独立出来
        [SerializeField] TextAsset hubDefaultSettingTextAsset;
        [SerializeField, Space(10)] Transform objectPoolContainer;

        public static AppManager instance { get; private set; }
        /// <summary>
        /// A duplicate returns before any setup, so the log hook, settings load and feature init
        /// run only for the surviving instance.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            LogAppStartInfo();
            // Unity calls this handler for every log message; ReportAppException filters out
            // everything that isn't an exception.
            Application.logMessageReceived += ReportAppException;
            LogService.SetLogAvailability();

            // Must exist before anything calls SetPreventSleep on this instance.
            preventSleepKeys = new HashSet<string>();
            LoadInitialSetting();
            SetQuality();

            InitExtraFeature();
            ObjectPoolSystem.SetPoolingParent(objectPoolContainer);     //Init Object Pool Here
        }

        private string[] GetCmdArgs()
        {
            // The args stay null if the call throws, and the null check below turns that into an
            // empty array, so callers can always enumerate the result.
            string[] debugRuntimeArgs = null;
            try
            {
                debugRuntimeArgs = Environment.GetCommandLineArgs();
            }
            catch (System.Exception)
            {
                //mostly not allow on ios
            }
            if (debugRuntimeArgs == null)
                debugRuntimeArgs = new string[] { };

            return debugRuntimeArgs;
        }
        //App 开启一定需要透过Boostrap or AppManager, 所以在这里记录
        private void LogAppStartInfo()
        {
            Dictionary<string, string> loginfo = new Dictionary<string, string>();
            loginfo.Add("Application.version", Application.version);
            loginfo.Add("Application.internetReachability", Application.internetReachability.ToString());
            loginfo.Add("AppDeviceInfoModel", DataContainer.instance.appDeviceInfo.GetFullString());
            loginfo.Add("Application.installMode", Application.installMode.ToString());
            loginfo.Add("Application.installerName", Application.installerName);
            loginfo.Add("Application.persistentDataPath", Application.persistentDataPath);
            loginfo.Add("DiskUtils.CheckAvailableSpace", GetAvailableStorageSpaceMB().ToString());

            loginfo.Add("SystemInfo.maxTextureSize", SystemInfo.maxTextureSize.ToString());
            loginfo.Add("SystemInfo.systemMemorySize", SystemInfo.systemMemorySize.ToString());
            loginfo.Add("SystemInfo.graphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());
            loginfo.Add("SystemInfo.graphicsUVStartsAtTop", SystemInfo.graphicsUVStartsAtTop.ToString());
            loginfo.Add("Input.mousePresent", Input.mousePresent.ToString());
            loginfo.Add("ScreenSize", String.Format("{0}*{1}", Screen.width, Screen.height));
            // Command-line arguments are only added to the start log on Windows.
            if (PlatformSpec.IsWindows())
                loginfo.Add("Arguments", GetCmdArgs().EnumerableToString());

            LogService.PrintDictLog("App started. Here are the infos", loginfo);
        }

        //AppSetting直接汲取 TestConfig 配置用
        private void LoadInitialSetting()
        {
            // Only settings that DataContainer doesn't already hold are filled, so values set
            // earlier are kept. The app setting text is parsed twice, once for each setter.
            if (DataContainer.instance.appSetting == null)
            {
                DataContainer.instance.SetAppSettingSelf(APICommunicationService.GetAppSettingFromText(appSettingTextAsset.text));
                DataContainer.instance.SetAppSetting(APICommunicationService.GetAppSettingFromText(appSettingTextAsset.text));
            }

            if (DataContainer.instance.hubSetting == null)
            {
                // The dedicated hub default asset is used when assigned; otherwise the hub setting
                // is built from the app setting text.
                if (hubDefaultSettingTextAsset != null)
                {
                    // Trim strips whitespace around the JSON before it is deserialized.
                    DataContainer.instance.SetHubSetting(JsonConvert.DeserializeObject<HubSettingModel>(hubDefaultSettingTextAsset.text.Trim()));
                }
                else
                {
                    Debug.Log("AppManager.LoadInitialSetting(): hubDefaultSettingTextAsset not exist, create default one from RegistryHubSetting.");
                    DataContainer.instance.SetHubSetting(APICommunicationService.GetHubSettingFromText(appSettingTextAsset.text));
                }
            }
        }

        private void InitExtraFeature()
        {
            DefaultMediaAssetContainer.Load();
            AppFeatureAsset.Load();
            AppAnalytic.Initialize();
        }

        private void SetQuality()
        {
            // The editor always uses level 3. Outside the editor, non-VR uses level 0 on mobile
            // and 1 elsewhere, and VR uses the level VRSystemManager suggests.
            if (PlatformSpec.IsEditor())
            {
                QualitySettings.SetQualityLevel(AppConstant.QUALITY_LEVEL_VR_MOBILE_HIGH, true);
            }
            else
            {
                if (VRSystemManager.xrSystem == XRSystemType.NoneVR)
                {
                    if (PlatformSpec.IsMobilePlatform())
                        QualitySettings.SetQualityLevel(AppConstant.QUALITY_LEVEL_NOVR_LOW, true);
                    else
                        QualitySettings.SetQualityLevel(AppConstant.QUALITY_LEVEL_NOVR_HIGH, true);
                }
                else
                {
                    QualitySettings.SetQualityLevel(VRSystemManager.suggestQualityLevel, true);
                }
            }
            // Reading the level back logs the quality that was actually applied.
            Debug.LogFormat("AppManager.SetQuality(): quality set to {0}", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        }

        void Start()
        {
            VRSystemManager.RefreshVRView();
        }

        //测试用, true则SceneMenuManager可以直接运作, 虽说在build不会出现
        public static bool IsSceneTestMode()
        {
            // True only while no AppManager has run Awake, such as when a scene is started
            // directly without the boot scene.
            return instance == null;
        }

        public static int GetAvailableStorageSpaceMB()
        {
            // 4096 MB is kept when DiskUtils throws, so a failed query is logged and reads as
            // ample space, not as none.
            int availableSpaceMB = 4096;     //if API not work, return 4GB
            try
            {
                availableSpaceMB = DiskUtils.CheckAvailableSpace(true);
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("DiskUtils.CheckAvailableSpace() is not useable!!!!!!! error={0}", ex.Message);
            }

            return availableSpaceMB;
        }

        public static event Action<bool> onAppFocusEvent;
        public static event Action<bool> onAppReadyToPauseEvent;
        public static event Action<bool> onAppPauseEvent;
        /// <summary>
        /// Raised once per LateUpdate, before back-click handling.
        /// </summary>
        public static event Action onAppTickEvent;      //Alternative for Editor-Only UI on top of Scene menu: Input detecting and Runtime Debug Display

        private void OnApplicationQuit()
        {
            NavigationManager.AppExitCalled();
        }

        void Update()
        {
            VRSystemManager.Update();
        }

        void LateUpdate()
        {
            if (onAppTickEvent != null)
                onAppTickEvent();
            NavigationManager.Update_BackClick();
        }

        #region PreventSleep Methods rev 8.1.5
        private HashSet<string> preventSleepKeys;

        /// <summary>
        /// The keys form a set: adding the same key twice counts once, and removing an absent key
        /// changes nothing. Calls made before an instance exists do nothing.
        /// </summary>
        public static void SetPreventSleep(bool prevent, string preventKey)
        {
            if (instance == null)
                return;

            if (prevent)
                instance.preventSleepKeys.Add(preventKey);
            else
                instance.preventSleepKeys.Remove(preventKey);

            var preventSleepCount = instance.preventSleepKeys.Count;

            // With NOSLEEP on, the screen never sleeps whatever the count, but the count still
            // decides the readiness event below. Example: keys {"video"} gives count 1 and fires
            // false; removing "video" gives count 0 and fires true.
            if (AppFeatureOption.DefaultBehaviourOptions.NOSLEEP)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
            else
            {
                //pause background same as sleep
                if (preventSleepCount <= 0)
                {
                    //true: Screen need to sleep & background can't run 
                    Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
                }
                else
                {
                    //false: Screen must stay on & background free to run
                    Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
                }
            }

            if (preventSleepCount <= 0)
            {
                Debug.LogFormat("AppManager.SetPreventSleep() app is safe to sleep. preventSleepCount={0}", preventSleepCount);
                if (onAppReadyToPauseEvent != null)
                    onAppReadyToPauseEvent(true);
            }
            else
            {
                Debug.LogFormat("AppManager.SetPreventSleep() app can't sleep right now. preventSleepCount={0}", preventSleepCount);
                if (onAppReadyToPauseEvent != null)
                    onAppReadyToPauseEvent(false);
            }
        }
        #endregion

        #region App Focus and pause
        void OnApplicationFocus(bool focus)
        {
            Debug.LogFormat("OnApplicationFocus called focused={0}", focus);
        }

        /// <summary>
        /// Only pause is forwarded here. Focus changes are only logged, and onAppFocusEvent fires
        /// only through FireAppFocusChangeEvent.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            Debug.LogFormat("OnApplicationPause called, paused={0}", pause);
            if (onAppPauseEvent != null)
                onAppPauseEvent(pause);
        }

        public void FireAppFocusChangeEvent(bool isFocused)
        {
            Debug.LogFormat("AppManager.FireAppFocusChangeEvent() event triggered, isFocused={0}", isFocused);
            if (onAppFocusEvent != null)
            {
                onAppFocusEvent(isFocused);
            }
        }
        #endregion

        ///发生exception 中断运作
        void ReportAppException(string condition, string stackTrace, LogType type)
        {
            // Errors, warnings and plain logs are ignored; each exception is sent with code 0 and
            // an empty second argument.
            if (type != LogType.Exception)
                return;
            APICommunicationService.ReportError(0, string.Empty, "Unity Exception: \r\n" + condition, stackTrace);
        }

        /// <summary>
        /// Is a coroutine, so it only runs when started with StartCoroutine. WaitForSeconds waits
        /// in scaled time, and a null callback just ends after the wait.
        /// </summary>
        public IEnumerator DelayMethod(float second, Action callBack)
        {
            yield return new WaitForSeconds(second);
            if (callBack != null)
                callBack();
        }
    }
}// end namespace
