/*
 * Holds where and when a hotspot marker appears and how it is triggered, and normalises the raw
 * JSON once deserialization finishes. Times become milliseconds, TranslateCoordinate converts the
 * coordinates, escaped line breaks in the label become real ones, and the trigger string is mapped
 * to a HotspotTriggerType.
 */
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalvaRio;
using UnityEngine;

namespace PanoramaVideoDemo.Model.ApiV5
{
    /// <summary>
    /// The hotspot marker model of the API
    /// </summary>
    public class ApiSceneHotspotMarkerModel
    {
        /// <summary>
        /// Trigger spellings treated as instant. Matching through List.Contains is exact and
        /// case-sensitive.
        /// </summary>
        List<string> instanceTriggerStr = new List<string>()
        {
            "blick",
            "blink",
            "auto",
            "instance",
            "instant"
        };
        List<string> gazeDelayTriggerStr = new List<string>()
        {
            "gaze",
            "gazeDelay"
        };

        public string label { get; set; }
        public string labelShow { get; set; }
        public string colorTheme { get; set; }
        public float startTime { get; set; }
        public float endTime { get; set; }
        [JsonIgnore]
        public int startTimeMS { get; set; }
        [JsonIgnore]
        public int endTimeMS { get; set; }
        public float posLon { get; set; }
        public float posLat { get; set; }
        public float posDis { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int icon { get; set; }
        public float iconSize { get; set; }
        public string trigger { get; set; }
        [JsonIgnore]
        public HotspotTriggerType triggerType { get; set; }
        public bool autoplay { get; set; }
        public bool hideCloseBtn { get; set; }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            startTimeMS = (int)(startTime * 1000);
            // Uses the same truncating seconds-to-milliseconds conversion as startTime, so 3.25
            // gives 3250.
            endTimeMS = (int)(endTime * 1000);
            TranslateCoordinate();
            // Turns the literal two-character escapes backslash-r and backslash-n into a real CR
            // LF. label must be present, or this line throws.
            label = label.Replace(@"\r\n","\r\n");
            if (instanceTriggerStr.Contains(trigger))
            {
                triggerType = HotspotTriggerType.instant;
            }
            else if (gazeDelayTriggerStr.Contains(trigger))
            {
                triggerType = HotspotTriggerType.gazeDelay;
            }
            else
            {
                // An unrecognised or null trigger is logged and falls back to gazeDelay; for
                // example "Gaze" differs in case and lands here.
                Debug.LogError("ApiV3.HotspotMarkerModel.trigger, trigger string unknown! trigger="+ trigger);
                triggerType = HotspotTriggerType.gazeDelay;
            }
        }
        /// <summary>
        /// Must run only once per object, because negating the longitude twice would restore the
        /// API value. Example: posLon 30 becomes -30. posLat is passed to Mapping with source
        /// bounds 0 and 180 and target bounds 90 and -90.
        /// </summary>
        void TranslateCoordinate()
        {
            this.posLon = -posLon;
            posLat = MethodExtend.Mapping(posLat, 0, 180, 90, -90);
        }
    }
}
