/*
 * Holds the JSON shapes of the version 5 API and converts them into the app's own models. After
 * Json.NET fills an ApiSceneModel, its deserialization hook collects every scene id that the
 * scene's hotspots, navigation controls and end action can lead to. APISettingModel and
 * RegistryHubModel each turn server data into a HubSettingModel by starting from
 * HubSettingModel.CreateDefault and overwriting selected fields. A registry entry is also split
 * into an AppSettingModel, and both results are bundled into a HubInfoModel. RegistryRequestModel
 * fills its device fields from the shared DataContainer instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PanoramaVideoDemo.Model.UserData;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace PanoramaVideoDemo.Model.ApiV5
{
    /// <summary>
    /// Scene as delivered by the server; contentMedia and spatialAudioMedia are media ids, and meta
    /// is a free string map read through the typed helpers below.
    /// </summary>
    public class ApiSceneModel
    {
        public const string META_KEY_ENDACTION = "endAction";

        public ApiSceneModel() { }

        #region Properties
        public int sceneId { get; set; }
        public string title { get; set; }
        public string lastUpdate { get; set; }
        public int contentMedia { get; set; }
        public int spatialAudioMedia { get; set; }
        public ApiSceneHotspotModel[] hotspots { get; set; }
        public ApiSceneControlElementModel[] controls { get; set; }
        public Dictionary<string, string> meta { get; set; }

        /// <summary>
        /// Derived after deserialization rather than read from JSON, so it is null on an instance
        /// that Json.NET did not create.
        /// </summary>
        [JsonIgnore]
        public HashSet<int> relatedSceneIds { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Json.NET calls this once the properties are set, so relatedSceneIds is built from the
        /// final hotspot, control and meta values.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            GatherRelatedSceneIds();
        }

        /// <summary>
        /// Rebuilds the set from scratch on each call; a HashSet keeps an id that several sources
        /// point to only once, and ids of 0 or below are never added.
        /// </summary>
        private void GatherRelatedSceneIds()
        {
            relatedSceneIds = new HashSet<int>();

            if (this.hotspots != null)
            {
                foreach (var _hotspot in this.hotspots)
                {
                    // Hotspot types arrive as strings, so they are compared with the enum names; a
                    // media link contributes its targetMediaId and a menu contributes its
                    // endActionOverride.
                    if (_hotspot.type.Equals(HotspotType.mediaLink.ToString()))
                    {
                        if (_hotspot.attributes.targetMediaId > 0)
                            this.relatedSceneIds.Add(_hotspot.attributes.targetMediaId);
                    }
                    else if (_hotspot.type.Equals(HotspotType.menu.ToString()))
                    {
                        if (_hotspot.attributes.endActionOverride > 0)
                            this.relatedSceneIds.Add(_hotspot.attributes.endActionOverride);
                    }
                }
            }

            if(this.controls != null)
            {
                foreach (var controlElement in this.controls)
                {
                    // Only back, forward, home and previous controls can jump to another scene;
                    // every other control type is skipped.
                    if (controlElement.type != CommandType.back.ToString()
                        && controlElement.type != CommandType.forward.ToString()
                        && controlElement.type != CommandType.home.ToString()
                        && controlElement.type != CommandType.previous.ToString()
                        )
                        continue;

                    if(controlElement.attr.targetMediaId > 0)
                        this.relatedSceneIds.Add(controlElement.attr.targetMediaId);
                }
            }

            // The endAction meta value is a scene id stored as text.
            if (this.meta != null && this.meta.ContainsKey(META_KEY_ENDACTION) && !string.IsNullOrEmpty(this.meta[META_KEY_ENDACTION]))
            {
                int endActionParam = -1;
                // A value that does not parse leaves endActionParam at 0, so text such as "abc"
                // adds nothing.
                Int32.TryParse(this.meta[META_KEY_ENDACTION], out endActionParam);
                if (endActionParam > 0)
                    this.relatedSceneIds.Add(endActionParam);
            }
        }

        /// <summary>
        /// Returns 0 when meta is null, the key is missing or the value is not an integer, so a
        /// stored "0" cannot be told apart from a missing key.
        /// </summary>
        public int GetMetaInt(string key)
        {
            if (this.meta == null || !this.meta.ContainsKey(key))
                return 0;

            var ret = 0;

            if (!Int32.TryParse(this.meta[key], out ret))
                return 0;

            return ret;
        }

        /// <summary>
        /// Only "1", "true" and "True" give true; "TRUE", "yes" or a missing key all give false.
        /// </summary>
        public bool GetMetaBool(string key)
        {
            if (this.meta == null || !this.meta.ContainsKey(key))
                return false;
            switch (this.meta[key])
            {
                default:
                    return false;
                case "1":
                case "true":
                case "True":
                    return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Public fields match the server's hub settings JSON; startScene and googleAnalyticsID are not
    /// used by CreateHubSettingModel.
    /// </summary>
    public class APISettingModel
    {
        public bool enableAnalytics;
        public int gazeTime;
        public bool enableWatermark;
        public string googleAnalyticsID;
        public bool optionAutoDownload;
        public bool optionShowDelete;
        public bool optionDefaultStereoView;
        public bool disableStartAnimation;
        public int startScene;
        public string dataPolicyString;
        public string cookieNoticeString;
        public string imprintString;

        #region Methods
        /// <summary>
        /// Starts from the defaults so fields the server does not send keep their default values,
        /// then copies the server's values over them.
        /// </summary>
        public HubSettingModel CreateHubSettingModel()
        {
            var hubSetting = HubSettingModel.CreateDefault();

            // Overriding what won't be sent from Server at the moment...
            hubSetting.debugMode = false;
            
            // Now overriding those data with the data from the hub setting
            hubSetting.disableStartAnimation = this.disableStartAnimation;
            hubSetting.showDelete = this.optionShowDelete;
            hubSetting.gazeClickDelayMS = this.gazeTime;
            hubSetting.showWatermark = this.enableWatermark;
            hubSetting.dataPolicy = this.dataPolicyString;
            hubSetting.cookieNotice = this.cookieNoticeString;
            hubSetting.imprint = this.imprintString;

            // Creating default user setting override
            hubSetting.defaultUserSettingData.enableController = true; // For now, setting pano control to default true as there are no such data
            hubSetting.defaultUserSettingData.enableGoogleAnalytic = this.enableAnalytics;
            hubSetting.defaultUserSettingData.enableStreaming = true;// Setting targetStreaming to True as there are no such data from server
            hubSetting.defaultUserSettingData.enableDownloadAllMediaAtStart = this.optionAutoDownload;
            hubSetting.defaultUserSettingData.vrModeEnableAtStart = this.optionDefaultStereoView;
            hubSetting.defaultUserSettingData.streamingQuality = MediaQualityType.resFullHD;// Setting targetQuality to FullHD as there are no such data from server

            return hubSetting;
        }
        #endregion
    }

    /// <summary>
    /// Body of the device registration request sent to the registry.
    /// </summary>
    public class RegistryRequestModel
    {
        #region Properties
        public string deviceCode { get; set; }
        public string platform { get; set; }
        public string hardware { get; set; }
        public string appVersion { get; set; }
        #endregion

        #region Constructors
        public RegistryRequestModel(){}
        #endregion

        #region Methods
        /// <summary>
        /// A null code becomes an empty string so the request always has a string value; the other
        /// fields are read from DataContainer.instance.appDeviceInfo, which must exist before this
        /// is called.
        /// </summary>
        public static RegistryRequestModel CreateRequestModel(string _deviceCode = "") 
        {
            if (_deviceCode == null)
                _deviceCode = string.Empty;

            var deviceInfo = DataContainer.instance.appDeviceInfo;

            return new RegistryRequestModel
            {
                deviceCode = _deviceCode,
                platform = deviceInfo.GetUserReadablePlatform(),
                hardware = deviceInfo.GetFullString(),
                appVersion = deviceInfo.appVersion,
            };
        }
        #endregion
    }

    public class RegistryResponseModel
    {
        #region Properties
        public string deviceCode { get; set; }
        public string multiHubText1 { get; set; }
        public string multiHubText2 { get; set; }
        public RegistryHubModel[] hubs { get; set; }
        #endregion

        #region Constructors
        public RegistryResponseModel() { }
        #endregion
    }

    public class RegistryHubModel
    {
        #region Properties
        public string hubName { get; set; }
        public string iconUrl { get; set; }
        public RegistryHubSetting apiSetting { get; set; }
        #endregion

        #region Constructors
        public RegistryHubModel() { }
        #endregion

        #region Methods
        /// <summary>
        /// One RegistryHubSetting feeds two models: the API address and multi-hub flag go to
        /// AppSettingModel, and showDelete and debugMode go to a default-based HubSettingModel.
        /// </summary>
        public HubInfoModel CreateHubInfoModel()
        {
            return new HubInfoModel
            {
                hubName = this.hubName,
                iconUrl = this.iconUrl,
                apiSetting = this.apiSetting.CreateAppSetting(),
                hubSetting = this.apiSetting.CreateHubSetting(),
            };
        }
        #endregion
    }

    public class RegistryHubSetting
    {
        #region Properties
        public string apiUrl { get; set; }
        public bool enableMultiHub { get; set; }
        public bool showDelete { get; set; }
        public bool autoDownload { get; set; }
        public bool defaultEnableStereoView { get; set; }
        public bool debugMode { get; set; }
        #endregion

        #region Constructors
        public RegistryHubSetting() { }
        #endregion

        #region Methods
        public AppSettingModel CreateAppSetting()
        {
            return new AppSettingModel
            {
                apiUrl = this.apiUrl,
                enableMultiHub = this.enableMultiHub,
            };
        }

        /// <summary>
        /// Only showDelete and debugMode come from the registry; every other field keeps its
        /// CreateDefault value.
        /// </summary>
        public HubSettingModel CreateHubSetting()
        {
            var hubSetting = HubSettingModel.CreateDefault();
            hubSetting.showDelete = this.showDelete;
            hubSetting.debugMode = this.debugMode;

            return hubSetting;
        }
        #endregion
    }

    /// <summary>
    /// Common success, code and reason envelope used to check a server reply.
    /// </summary>
    public class StandardResponseCheckModel
    {
        #region Properties
        public bool success;
        public int code;
        public string reason;
        #endregion

        #region Constructors
        public StandardResponseCheckModel() { }
        #endregion
    }
}
