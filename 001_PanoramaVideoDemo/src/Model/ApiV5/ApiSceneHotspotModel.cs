/*
 * Converts one API hotspot into a MediaInteractionDataModel and records which media files, at
 * which qualities, that hotspot will need. CreateMIData first chooses between a plain marker image
 * and a full hotspot, then sets position, size and time window from the marker. It then fills
 * miAdditionalData under fixed string keys with either marker details or a HotspotData plus the
 * menu, quiz or settings models built by ApiSceneHotspotAttributeModel. Each media id it touches
 * goes through AddRequiredResource, so requiredResources is filled only after CreateMIData has
 * run.
 */
using GalvaRio;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.MediaInteractive.SimpleMarker;
using PanoramaVideoDemo.Service;
using PanoramaVideoDemo.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Model.ApiV5
{
    public class ApiSceneHotspotModel
    {
        public string type { get; set; }
        public ApiSceneHotspotAttributeModel attributes { get; set; }
        public ApiSceneHotspotMarkerModel marker { get; set; }

        /// <summary>
        /// Maps each media id to the qualities to load. It is created lazily on the first
        /// AddRequiredResource and never cleared, so a second call to CreateMIData merges into the
        /// same map.
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, HashSet<MediaQualityType>> requiredResources { get; private set; }
        /// <summary>
        /// Registers an id even when no quality types are given, then adds each type; the HashSet
        /// drops repeated types. Example: adding (7, thumb) and then (7, thumb, raw) leaves 7
        /// mapped to {thumb, raw}.
        /// </summary>
        private void AddRequiredResource(int rId, params MediaQualityType[] rTypes)
        {
            if (requiredResources == null)
            {
                requiredResources = new Dictionary<int, HashSet<MediaQualityType>>();
            }
            if (!requiredResources.ContainsKey(rId))
            {
                requiredResources.Add(rId, new HashSet<MediaQualityType>());
            }
            if (rTypes != null && rTypes.Length > 0)
            {
                foreach (MediaQualityType rt in rTypes)
                {
                    requiredResources[rId].Add(rt);
                }
            }
        }

        public MediaInteractionDataModel CreateMIData()
        {
            string miType;
            // A hotspot with no attributes, or an imageBox whose imgUrl is 0 (absent or null in
            // the JSON), is shown as a plain marker image. Any other type string, known or not, is
            // passed on as it is.
            if (attributes == null 
                || (type.Equals(HotspotType.imageBox.ToString()) 
                    && attributes.imgUrl == 0))
            {
                //如果是小圖示，沒有夾帶任何資訊的hotspot
                miType = SimpleMarkerType.markerImage.ToString();
            }
            else
            {
                miType = type;
            }
            MediaInteractionDataModel mim = new MediaInteractionDataModel(miType);
            // The icon size is used for both width and height, and depth is 0.
            mim.SetPhysicData(new Vector2(marker.posLon, marker.posLat), new Vector3(marker.iconSize, marker.iconSize, 0), marker.posDis);
            mim.CreateTimeData(marker.startTimeMS, marker.endTimeMS);
            // The marker icon is needed as a thumbnail in both branches.
            AddRequiredResource(marker.icon, MediaQualityType.thumb);
            if (miType.Equals(SimpleMarkerType.markerImage.ToString()))
            {
                // Consumers of miAdditionalData find these values by these string keys, so
                // renaming a key breaks the lookup.
                mim.miAdditionalData.Add("showImage", marker.icon);
                mim.miAdditionalData.Add("showText", marker.label);
                MarkerImage.LabelShowType labelType = MarkerImage.LabelShowType.notShow;
                // Only the exact strings show and onHover are recognised; anything else, null
                // included, keeps notShow.
                switch (marker.labelShow)
                {
                    case "show":
                        labelType = MarkerImage.LabelShowType.show;
                        break;
                    case "onHover":
                        labelType = MarkerImage.LabelShowType.onHover;
                        break;
                    default:
                        break;
                }
                mim.miAdditionalData.Add("showText_Condition", labelType);
            }
            else
            {
                // attributes is non-null here, because a null attributes always takes the marker
                // branch, so CreateHotspotData can read it directly.
                HotspotData hotspotData = CreateHotspotData();
                hotspotData.markerIconSourceId = marker.icon;
                if (miType.Equals(HotspotType.videoBox.ToString()))
                {
                    hotspotData.videoContent.videoSourceId = attributes.videoUrl;
                    // The video quality is chosen from the square content size and the marker
                    // distance.
                    MediaQualityType quality = MediaQualityHelperService.GetQuality_Hotspot(HotspotType.videoBox, new Vector2(hotspotData.contentSize, hotspotData.contentSize), mim.miPhysicData.distance);
                    AddRequiredResource(attributes.videoUrl, quality);
                }
                else
                {
                    // Every non-video type, including menu, quiz, webPage and settings, goes this
                    // way. It registers its image id at the size-based quality and its audio id as
                    // raw, with the ids as they stand, 0 included.
                    hotspotData.imgSourceId = attributes.imgUrl;
                    hotspotData.audioContent.audioSourceId = attributes.audioUrl;
                    MediaQualityType quality = MediaQualityHelperService.GetQuality_Hotspot(HotspotType.imageBox, new Vector2(hotspotData.contentSize, hotspotData.contentSize), mim.miPhysicData.distance);
                    AddRequiredResource(attributes.imgUrl, quality);
                    AddRequiredResource(attributes.audioUrl, MediaQualityType.raw);
                }

                mim.miAdditionalData.Add("HotspotModel", hotspotData);

                if (miType.Equals(HotspotType.menu.ToString()))
                {
                    var smmd = attributes.CreateMenuDataModel();
                    // The loop uses the same index for attributes.elements and richMenuArray, so
                    // both must have the same order and richMenuArray must have at least as many
                    // entries. Cover images are needed as thumbnails.
                    for (int i = 0; i < attributes.elements.Length; i++)
                    {
                        AddRequiredResource(attributes.elements[i].coverUrl, MediaQualityType.thumb);
                        smmd.richMenuArray[i].coverImageMediaId = attributes.elements[i].coverUrl;
                    }

                    mim.miAdditionalData.Add("MenuModel", smmd);
                }
                if (miType.Equals(HotspotType.quiz.ToString()))
                {
                    var hsqd = attributes.CreateQuizHotspotData();
                    // CreateQuizHotspotData filled hsqd.answers in the order of answers, so the
                    // same index attaches each answer's audio id, which is needed raw.
                    for (int i = 0;i < attributes.answers.Length;i++)
                    { 
                        hsqd.answers[i].audioSourceId = attributes.answers[i].audioUrl;
                        AddRequiredResource(attributes.answers[i].audioUrl, MediaQualityType.raw);
                    }
                    mim.miAdditionalData.Add("HotspotQuizModel", hsqd);
                }
                if (miType.Equals(HotspotType.settings.ToString()))
                {
                    mim.miAdditionalData.Add("SettingModel", attributes.CreateSettingPanelData());
                }
            }


            return mim;
        }
        /// <summary>
        /// An unparseable type or labelShow string falls back to imageBox or notShow. The colour
        /// theme from attributes wins when non-empty; otherwise the marker's is used, with Light as
        /// the fallback. The target scene and its start time in milliseconds come from attributes.
        /// </summary>
        private HotspotData CreateHotspotData()
        {
            HotspotData hsData = new HotspotData();
            hsData.type = type.ParseStringToEnum(HotspotType.imageBox);
            hsData.label = marker.label;
            hsData.labelShow = marker.labelShow.ParseStringToEnum(HotspotLabelShowType.notShow);
            hsData.markerTrigger = marker.triggerType;
            hsData.autoplay = marker.autoplay;
            hsData.hideCloseButton = marker.hideCloseBtn;

            hsData.webUrl = attributes.url;
            
            if (!string.IsNullOrEmpty(attributes.colorTheme))
            {
                hsData.colorTheme = attributes.colorTheme.ParseStringToEnum(HotspotColorTheme.Light);
            }
            else
            {
                hsData.colorTheme = marker.colorTheme.ParseStringToEnum(HotspotColorTheme.Light);
            }

            hsData.sceneEntry.targetSceneId = attributes.targetMediaId;
            hsData.sceneEntry.targetSceneStartTimeMs = attributes.startTimeMS;
            
            hsData.textTitle = attributes.title;
            hsData.textContent = attributes.content;
            hsData.audioContent.audioLoop = attributes.audioLoop;
            hsData.audioContent.audioVolumePercent = attributes.volume;
            // The API flag is negative, so it is inverted: a false dontSpatialize turns spatial
            // audio on for both audio and video content.
            hsData.audioContent.audioSpatialize = !attributes.dontSpatialize;
            hsData.videoContent.audioSpatialize = !attributes.dontSpatialize;

            hsData.contentSize = attributes.sizeValue;
            hsData.pauseVideo = attributes.pauseVideo;
            return hsData;
        }
    }
}
