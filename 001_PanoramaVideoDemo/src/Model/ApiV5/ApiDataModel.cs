/*
 * Holds the deserialized API root and turns API media records into the app's own source data. When
 * Json.NET finishes reading an ApiARootModel, OnDeserialized indexes the scenes by sceneId and
 * then widens every scene's relatedSceneIds to the full set of scenes reachable through related
 * links. Lookups through GetMedia therefore work only after that hook has run. ApiMediaFileModel
 * converts one media record into a MediaSourceData by reading its MIME type, VR layout,
 * per-quality URLs and file sizes. The remaining classes carry data for error reports and
 * loading-screen messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using GalvaRio;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.MediaInteractive.SimpleMarker;
using PanoramaVideoDemo.UI;
using PanoramaVideoDemo.Service;

namespace PanoramaVideoDemo.Model.ApiV5
{
    /// <summary>
    /// The root model of the API
    /// </summary>
    public class ApiARootModel
    {
        public long updated { get; set; }
        public ApiLoadingMsgModel[] loadingStory { get; set; }
        public APISettingModel settings { get; set; }
        public ApiSceneModel[] scenes { get; set; }
        public ApiMediaFileModel[] media { get; set; }

        /// <summary>
        /// Ids that failed a lookup in GetMedia; the set lets each missing id be logged once, and
        /// every warning prints the whole set.
        /// </summary>
        private HashSet<int> mediaIdNotFoundSet;
        /// <summary>
        /// Maps each scene's sceneId to its index in scenes. It is built in OnDeserialized and is
        /// null until then, so GetMedia cannot be used before deserialization completes.
        /// </summary>
        [JsonIgnore]
        private Dictionary<int, int> mediaDict;

        public ApiARootModel()
        {
        }

        /// <summary>
        /// Runs after Json.NET populates the properties and expects scenes to be present. The index
        /// must be built before ScanRelatedId because the recursive search resolves ids through
        /// GetMedia. With duplicate sceneIds the later index wins.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            mediaIdNotFoundSet = new HashSet<int>();
            mediaDict = new Dictionary<int, int>();
            for (int i = 0; i < scenes.Length; i++)
            {
                mediaDict[scenes[i].sceneId] = i;
            }
            ScanRelatedId();
        }
        private void ScanRelatedId()
        {
            // Replaces each scene's direct links with their transitive closure minus the scene
            // itself. Example with 1→{2}, 2→{3}, 3→{1}: for scene 1 the search yields {1,2,3},
            // removing 1 leaves {2,3}, and that is merged into scene 1's set. Sets are widened in
            // place, so later scenes may read sets that are already expanded; the closure comes
            // out the same either way.
            foreach (ApiSceneModel scene in scenes)
            {
                HashSet<int> idset = new HashSet<int>(scene.relatedSceneIds);
                idset.UnionWith(RetrieveAllRelatedIds(idset));
                // A cycle back to the scene would otherwise list the scene as related to itself.
                idset.Remove(scene.sceneId);
                scene.relatedSceneIds.UnionWith(idset);
            }
        }
        /// <summary>
        /// Retrieve all the relatedSceneIds of init targetSceneIds recursively
        /// </summary>
        private HashSet<int> RetrieveAllRelatedIds(HashSet<int> initIds)
        {
            // Breadth-first expansion: returnSet holds everything found so far, while searchSet
            // holds only the ids first found in the previous round. Each id is therefore expanded
            // once, and cycles end the loop instead of repeating it.
            HashSet<int> returnSet = new HashSet<int>(initIds);
            HashSet<int> searchSet = new HashSet<int>(initIds);
            while (searchSet.Count > 0)
            {
                HashSet<int> newFindSet = new HashSet<int>(returnSet);
                foreach (var id in searchSet)
                {
                    ApiSceneModel scene = GetMedia(id);
                    // Ids with no matching scene are skipped; GetMedia has already logged them
                    // once.
                    if (scene == null) continue;
                    newFindSet.UnionWith(scene.relatedSceneIds);
                }
                searchSet = new HashSet<int>(newFindSet);
                // Only ids not seen before go into the next round; when a round adds nothing, the
                // set is empty and the loop stops.
                searchSet.ExceptWith(returnSet);
                returnSet = newFindSet;
            }
            return returnSet;
        }

        public ApiSceneModel GetStartMedia()
        {
            // Resolves settings.startScene through the same index, so it returns null if the start
            // id matches no sceneId.
            return GetMedia(settings.startScene);
        }
        /// <summary>
        /// Looks up a scene by sceneId via mediaDict. An unknown id returns null. HashSet.Add
        /// returns true only the first time, so each unknown id produces one warning, and that
        /// warning lists all unknown ids met so far.
        /// </summary>
        public ApiSceneModel GetMedia(int id)
        {
            if (mediaDict.ContainsKey(id))
            {
                return scenes[mediaDict[id]];
            }
            else
            {
                if (mediaIdNotFoundSet.Add(id))
                {
                    Debug.LogWarningFormat("RootModel: media not found! full list={0}",mediaIdNotFoundSet.EnumerableToString(false));
                }
                return null;
            }
        }
        /// <summary>
        /// Resolves several ids in the given order and drops ids that match no scene, so the result
        /// can be shorter than ids. A call with no ids returns an empty array.
        /// </summary>
        public ApiSceneModel[] GetMedias(params int[] ids)
        {
            List<ApiSceneModel> ml = new List<ApiSceneModel>();
            for (int i = 0; i < ids.Length; i++)
            {
                ApiSceneModel scene = GetMedia(ids[i]);
                if (scene != null)
                {
                    ml.Add(GetMedia(ids[i]));
                }
            }
            return ml.ToArray();
        }
    }

    /// <summary>
    /// Flat error report that combines device details from AppDeviceInfoModel with the device code,
    /// API root URL and error text supplied by the caller.
    /// </summary>
    public class ApiErrorReportModel
    {
        public string deviceCode;
        public string deviceName;
        public string deviceOS;
        public string appVersion;
        public string apiUrl;

        public int errorCode;
        public string userMsg;
        public string techMsg;
        public string stackTrace;

        /// <summary>
        /// deviceInfo must be non-null because its name, OS and app version are read directly.
        /// </summary>
        public ApiErrorReportModel(AppDeviceInfoModel deviceInfo,string _deviceCode, string _rootUrl, int _errorCode, string _userMsg, string _techMsg, string _stackTrace)
        {
            deviceCode = _deviceCode;

            deviceName = deviceInfo.deviceName;
            deviceOS = deviceInfo.deviceOS;
            appVersion = deviceInfo.appVersion;

            apiUrl = _rootUrl;

            errorCode = _errorCode;
            userMsg = _userMsg;
            techMsg = _techMsg;
            stackTrace = _stackTrace;
        }

    }

    /// <summary>
    /// The loading scene rolling story message
    /// </summary>
    public class ApiLoadingMsgModel
    {
        public int pos { get; set; }
        public string text { get; set; }
        public int duration { get; set; }
        public int next { get; set; }

        public ApiLoadingMsgModel()
        {
        }

        /// <summary>
        /// Passes the four fields through unchanged, with no unit conversion.
        /// </summary>
        public RollingTextGroupModel CreateRollingTextModel()
        {
            return new RollingTextGroupModel(pos, text, duration, next);
        }
    }

    public class ApiMediaFileModel
    {
        /// <summary>
        /// Translates the quality keys used in the API's urls and filesizes maps into
        /// MediaQualityType. Keys are case-sensitive, and CreateMediaSource drops any key not
        /// listed here.
        /// </summary>
        public static readonly Dictionary<string, MediaQualityType> qualityTypeDict = new Dictionary<string, MediaQualityType>()
        {
            {"raw", MediaQualityType.raw },
            {"thumb", MediaQualityType.thumb },
            {"4k", MediaQualityType.res4k },
            {"3k", MediaQualityType.res3k },
            {"2k", MediaQualityType.res2k },
            {"fullHD", MediaQualityType.resFullHD },
            {"HD", MediaQualityType.resHD },
        };
        public int mediaId;
        public string name;
        public string mime;
        public string created;
        public string vrType;
        public string stereoType;
        public Dictionary<string,string> urls;
        public Dictionary<string,long> filesizes;

        public ApiMediaFileModel()
        {
        }

        /// <summary>
        /// Derives the source, view and stereo type from mime and vrType, then copies the
        /// recognised quality entries. Example: mime "video/mp4" with vrType "3DTB" gives a video
        /// source with minor type "mp4", a sphere view and topBottom stereo.
        /// </summary>
        public MediaSourceData CreateMediaSource()
        {
            MediaSourceType sourceType = MediaSourceType.video;
            MediaViewType viewType = MediaViewType.none;
            MediaStereoType stereoType = MediaStereoType.none;
            string mimeMajor = string.Empty;
            string mimeMinor = string.Empty;
            // A mime without a slash leaves both parts empty, which falls to the other source type
            // below. With more than one slash, only the first two segments are used.
            if (!string.IsNullOrEmpty(mime) && mime.Contains("/"))
            {
                string[] mimeArray = mime.Split('/');
                mimeMajor = mimeArray[0];
                mimeMinor = mimeArray[1];
            }
            switch (mimeMajor)
            {
                case "image":
                    sourceType = MediaSourceType.image;
                    break;
                case "audio":
                    sourceType = MediaSourceType.audio;
                    break;
                case "video":
                    sourceType = MediaSourceType.video;
                    break;
                default:
                    sourceType = MediaSourceType.other;
                    break;
            }
            switch (vrType)
            {
                case "2D":
                    viewType = MediaViewType.none;
                    break;
                case "360":
                    // A 360 layout becomes a sphere only for image, audio or video sources; the
                    // stereo cases below set sphere regardless of source type.
                    if (sourceType != MediaSourceType.other)
                    {
                        viewType = MediaViewType.sphere;
                    }
                    else
                    {
                        viewType = MediaViewType.none;
                    }
                    break;
                case "3DLR":
                    viewType = MediaViewType.sphere;
                    stereoType = MediaStereoType.leftRight;
                    break;
                case "3DTB":
                    viewType = MediaViewType.sphere;
                    stereoType = MediaStereoType.topBottom;
                    break;
                // An unknown or null vrType is treated as flat.
                default:
                    viewType = MediaViewType.none;
                    break;
            }

            // created must be a date string that DateTime.Parse accepts; a null or unparseable
            // value throws here and aborts the conversion.
            MediaSourceData sourceData = new MediaSourceData(mediaId, sourceType, name, DateTime.Parse(created), mimeMinor, viewType, stereoType);
            if (urls != null)
            {
                foreach (var item in urls)
                {
                    // Entries whose key is not in qualityTypeDict are skipped, and a null urls or
                    // filesizes map leaves those collections as the constructor made them.
                    if (qualityTypeDict.ContainsKey(item.Key))
                        sourceData.urls.Add(qualityTypeDict[item.Key], item.Value);
                }
            }
            if (filesizes != null)
            {
                foreach (var item in filesizes)
                {
                    if (qualityTypeDict.ContainsKey(item.Key))
                        sourceData.fileSizes.Add(qualityTypeDict[item.Key],item.Value);
                }
            }

            // Sphere sources get a full 360 by 180 degree field, stored as strings under the
            // parameter names.
            if (viewType == MediaViewType.sphere)
            {
                sourceData.viewParameter[MediaViewTypeParameter.xAngle.ToString()] = 360.ToString();
                sourceData.viewParameter[MediaViewTypeParameter.yAngle.ToString()] = 180.ToString();
            }
            return sourceData;
        }
    }
}
