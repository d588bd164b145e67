/*
 * A scene command is a command type plus its parameters. The type is written to JSON as the enum
 * name. Only the four navigation types produce readable parameter text, which shows the target
 * scene and its start time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using PanoramaVideoDemo.MediaInteractive;

namespace PanoramaVideoDemo.Model
{
    public class SceneCommandParameterModel
    {
        #region Properties
        public TargetSceneEntryModel targetSceneEntry { get; set; }
        public int audioVolume { get; set; }
        #endregion

        #region Constructors
        public SceneCommandParameterModel()
        {
            targetSceneEntry = new TargetSceneEntryModel();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gives text for back, home, previous and forward only; any other type gives an empty
        /// string.
        /// </summary>
        public string ToString(CommandType cType)
        {
            switch (cType)
            {
                case CommandType.back:
                case CommandType.home:
                case CommandType.previous:
                case CommandType.forward:
                    return "id=" + targetSceneEntry.targetSceneId + " targetSceneStartTimeMs=" + targetSceneEntry.targetSceneStartTimeMs;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }

    public class SceneCommandModel
    {
        #region Properties
        /// <summary>
        /// StringEnumConverter stores the type as its enum name instead of a number, and the
        /// private setter is filled by Json.NET through JsonProperty.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public CommandType type { get; private set; }
        [JsonProperty]
        public SceneCommandParameterModel parameters { get; set; }
        #endregion

        #region Constructors
        public SceneCommandModel(CommandType _type)
        {
            type = _type;
            parameters = new SceneCommandParameterModel();
        }
        #endregion

        #region Methods
        public string GetReadableParameter()
        {
            return parameters.ToString(this.type);
        }
        #endregion
    }
}
