/*
 * Gathers device, platform and app version text that is used to describe this install, along with
 * small settings models for the API, the build and the hub. AppDeviceInfoModel reads Unity's
 * SystemInfo and Application values once, in its constructor. It builds a readable platform name
 * on the first call to GetUserReadablePlatform and caches it. HubSettingModel is saved as JSON
 * under the persistent data path through SavableData, and CreateDefault supplies the baseline that
 * the API models overwrite.
 */
using GalvaRio;
using PanoramaVideoDemo.VRSystem;
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo.Model
{
    /// <summary>
    /// Fields are filled once in the constructor, so they describe the device and the VR system as
    /// they were when the object was created.
    /// </summary>
    public class AppDeviceInfoModel
    {
        #region Fields
        public string deviceName;
        public string devicePlatform;
        public string deviceOS;
        public string appVersion;

        /// <summary>
        /// Cache for GetUserReadablePlatform; while it is null or empty the name is rebuilt on the
        /// next call.
        /// </summary>
        public string userReadablePlatform;
        #endregion

        #region Constructors
        public AppDeviceInfoModel()
        {
            deviceName = SystemInfo.deviceModel;
            devicePlatform = Application.platform + " " + VRSystemManager.xrSystem.ToString();
            deviceOS = SystemInfo.operatingSystem;
            appVersion = Application.version;
        }
        #endregion

        /// <summary>
        /// The branches are checked in order: no VR, then any non-mobile VR device, then Google VR
        /// on mobile (Daydream or Cardboard), then Oculus on mobile. If none of them matches, the
        /// field stays null and null is returned.
        /// </summary>
        public string GetUserReadablePlatform()
        {
            if (!string.IsNullOrEmpty(userReadablePlatform))
                return userReadablePlatform;

            if (VRSystemManager.xrSystem == XRSystemType.NoneVR)
            {// For no VR device platform (such as iOS, Android, or PC)
                userReadablePlatform = GalvaRio.PlatformSpec.GetShortOSName() + " Desktop";
            }
            else if (!GalvaRio.PlatformSpec.IsMobilePlatform())
            {// PC or Stand Alone
                userReadablePlatform = XRDevice.model;
            }
            else if (VRSystemManager.xrSystem == XRSystemType.GoogleVR)
            {// Google VR mobile
                if (VRSystemManager.xrHeadDevice == XRHeadDeviceType.Daydream)
                {// Daydream
                    userReadablePlatform = "Daydream " + SystemInfo.deviceModel;
                }
                else// Cardboard
                {
                    userReadablePlatform = PlatformSpec.GetShortOSName() + " " + SystemInfo.deviceModel;
                }
            }
            else if (VRSystemManager.xrSystem == XRSystemType.Oculus)
            {// GearVR
                userReadablePlatform = XRDevice.model; // this is device code instead of SystemInfo.deviceModel
            }

            // In the editor the Unity platform name is appended directly, with no separator.
            // Because the result is cached, the suffix is added only on the call that builds the
            // name.
            if (GalvaRio.PlatformSpec.IsEditor())
                userReadablePlatform += Application.platform;
            
            return userReadablePlatform;
        }

        /// <summary>
        /// Unlike the constructor's fields, these values are read fresh on each call and joined
        /// with " _ " into one five-part string.
        /// </summary>
        public string GetFullString()
        {
            return string.Format("{0} _ {1} _ {2} _ {3} _ {4}",
                 Application.platform,          // Unity platform type : OSX, Android, etc
                 SystemInfo.deviceModel,              // if it's vr, then it will return as "device.model"
                 SystemInfo.operatingSystem,  // platform version or os version
                 VRSystemManager.xrSystem, // vr system name - "Oculus" or "GoogleVR" only
                 XRDevice.model               // device model - such as oculus, gearvr, etc
                );
        }
    }

    /// <summary>
    /// API endpoint and multi-hub switch for a hub; ToString splits the two values with a carriage
    /// return and line feed.
    /// </summary>
    public class AppSettingModel
    {
        #region Properties
        public string apiUrl { get; set; }
        public bool enableMultiHub { get; set; }
        #endregion

        #region Constructors
        public AppSettingModel() { }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return string.Format("apiUrl={0}\r\n enableMultiHub={1}", apiUrl, enableMultiHub);
        }
        #endregion
    }

    public class CompileSettingModel
    {
        #region Properties
        public string appName { get; set; }
        public string company { get; set; }
        public string packageIdentifier_GearVR { get; set; }
        public string packageIdentifier_Android { get; set; }
        public string packageIdentifier_IOS { get; set; }
        public string packageIdentifier_Daydream { get; set; }
        public string oculusRiftAppId { get; set; }
        public string gearVRAppId { get; set; }
        #endregion
    }

    /// <summary>
    /// Per-hub options persisted through SavableData; defaultUserSettingData is the user setting
    /// used as the starting point for this hub.
    /// </summary>
    public class HubSettingModel : SavableData<HubSettingModel>
    {
        public bool debugMode;
        public bool disableStartAnimation;
        public int gazeClickDelayMS;
        public bool showDelete;
        public bool showWatermark;
        public string dataPolicy;
        public string cookieNotice;
        public string imprint;
        public Model.UserData.UserSettingData defaultUserSettingData;

        /// <summary>
        /// Fixed single file, so saving the settings of another hub writes to the same file.
        /// </summary>
        public override string filePath { get { return System.IO.Path.Combine(Application.persistentDataPath, "HubSetting.json"); } }

        #region Methods
        /// <summary>
        /// Baseline for every conversion: delete is shown, the watermark is hidden, texts are
        /// empty, the gaze delay comes from the app defaults, and the user settings are reset
        /// through SetToDefault.
        /// </summary>
        public static HubSettingModel CreateDefault()
        {
            HubSettingModel newData = new HubSettingModel();
            newData.debugMode = false;
            newData.disableStartAnimation = false;
            newData.gazeClickDelayMS = AppFeatureOption.DefaultBehaviourOptions.DEFAULT_INPUT_GAZE_DELAYCLICK_MS;
            newData.showDelete = true;
            newData.showWatermark = false;
            newData.dataPolicy = string.Empty;
            newData.cookieNotice = string.Empty;
            newData.imprint = string.Empty;
            newData.defaultUserSettingData = new Model.UserData.UserSettingData();
            newData.defaultUserSettingData.SetToDefault();
            return newData;
        }

        /// <summary>
        /// Logs only three of the fields.
        /// </summary>
        public override string ToString()
        {
            return string.Format("disableStartAnimation={0}, showDelete={1}, gazeClickDelayMS={2}",
                disableStartAnimation,
                showDelete,
                gazeClickDelayMS);
        }
        #endregion
    }
}
