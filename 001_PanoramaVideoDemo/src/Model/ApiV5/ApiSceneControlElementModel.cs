/*
 * Turns an API control element into a SceneCommandModel. CreateSceneCommandModel parses type into
 * a CommandType, falling back to none for unknown strings. It replaces the command's parameters
 * with the result of CreateCommandParameter only when attr is present.
 */
using PanoramaVideoDemo.Service;
using GalvaRio;

namespace PanoramaVideoDemo.Model.ApiV5
{
    public class ApiSceneControlElementModel
    {
        public string type { get; set; }
        public ApiControlElementParameterModel attr { get; set; }

        public ApiSceneControlElementModel()
        {
        }
        public SceneCommandModel CreateSceneCommandModel()
        {
            CommandType actionType = AppUtility.ParseStringToEnum(type, CommandType.none);
            var cmdModel = new SceneCommandModel(actionType);
            if (attr != null)
            {
                cmdModel.parameters = CreateCommandParameter(actionType);
            }
            return cmdModel;
        }
        /// <summary>
        /// Only back, home, previous and forward with a targetMediaId of 0 or more get parameters,
        /// which point at that scene from time 0. Every other case returns null, and that null then
        /// overwrites the default parameters. A missing targetMediaId deserializes as 0 and so
        /// targets scene 0.
        /// </summary>
        public SceneCommandParameterModel CreateCommandParameter(CommandType cmdType)
        {
            SceneCommandParameterModel model = null;
            switch (cmdType)
            {
                case CommandType.back:
                case CommandType.home:
                case CommandType.previous:
                case CommandType.forward:
                    if (this.attr.targetMediaId >=0)
                    {
                        model = new SceneCommandParameterModel();
                        model.targetSceneEntry.targetSceneId = this.attr.targetMediaId;
                        model.targetSceneEntry.targetSceneStartTimeMs = 0;
                    }
                    break;
                default:
                    break;
            }
            return model;
        }
    }
    public class ApiControlElementParameterModel
    {
        public int targetMediaId { get; set; }

        public ApiControlElementParameterModel()
        {
        }
    }
}
