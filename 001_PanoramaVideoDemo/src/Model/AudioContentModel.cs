/*
 * Settings for playing one audio source, with looping off, volume at 100 and spatializing on by
 * default. The attribute on audioSpatialize makes Json.NET fill true when the JSON omits it,
 * instead of leaving C#'s false.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace PanoramaVideoDemo.Model
{
    public class AudioContentModel
    {
        #region Properties
        public int audioSourceId { get; set; }
        public bool audioLoop { get; set; }
        public int audioVolumePercent { get; set; }

        [DefaultValue(true), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool audioSpatialize { get; set; }
        #endregion

        #region Constructors
        public AudioContentModel()
        {
            audioLoop = false;
            audioVolumePercent = 100;
            audioSpatialize = true;
        }

        public AudioContentModel(int sourceId) : this()
        {
            this.audioSourceId = sourceId;
        }
        #endregion
    }
}
