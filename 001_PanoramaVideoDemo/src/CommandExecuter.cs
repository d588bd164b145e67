/*
 * Runs scene-menu commands. Delegates registered for a command type run first, then a built-in
 * switch handles the navigation types by picking a target scene id and asking NavigationManager to
 * load it or go back. Overrides live in a static dictionary, so they stay active until removed.
 */
using System;
using System.Collections.Generic;
using PanoramaVideoDemo.Model;
using UnityEngine;

namespace PanoramaVideoDemo
{
    //处理场景切换,报错等非关场景状态的命令解析
    public static class CommandExecuter
    {

        //command类型: void CommandMethod(SceneCommandParameterModel), 外部可以自己定义特殊动作, 配对到某个commandType
        //Custom action to CommandType assign dictionary
        private static Dictionary<CommandType, Action<SceneCommandParameterModel>> commandOverride = new Dictionary<CommandType, Action<SceneCommandParameterModel>>();

        /// <summary>
        /// The key is seeded with null so += can combine delegates; several callbacks on one type
        /// all run, in the order they were added.
        /// </summary>
        public static void AddCommandOverride(CommandType cmdType, Action<SceneCommandParameterModel> callback)
        {
            if (!commandOverride.ContainsKey(cmdType))
            {
                commandOverride[cmdType] = null;
            }

            commandOverride[cmdType] += callback;
        }

        /// <summary>
        /// The key stays even when the delegate becomes null; ExecuteCommand's null check covers
        /// that case.
        /// </summary>
        public static void RemoveCommandOverride(CommandType cmdType, Action<SceneCommandParameterModel> callback)
        {
            if (commandOverride.ContainsKey(cmdType))
            {
                commandOverride[cmdType] -= callback;
            }
        }

        /// <summary>
        ///v5.4.1 scene menu command
        /// </summary>
        public static void ExecuteCommand(CommandType cmdType, SceneCommandParameterModel param)
        {
            Debug.LogFormat("CommandExecuter.ExecuteCommand type={0} param={1}",
                cmdType, param == null ? string.Empty : param.ToString(cmdType));

            var hasHandler = false;
            //@rev 8.1.2 调用外部action时，优先于自己的实作，以免有隐性的覆盖事件没被call到
            if (commandOverride.ContainsKey(cmdType) && commandOverride[cmdType] != null)
            {
                commandOverride[cmdType](param);
                hasHandler = true;
            }

            switch (cmdType)
            {
                case CommandType.none:
                    break;
                case CommandType.previous:
                    // Previous and forward both jump straight to the entry's target scene id.
                    SceneJump(param.targetSceneEntry.targetSceneId);
                    break;
                case CommandType.forward:
                    SceneJump(param.targetSceneEntry.targetSceneId);
                    break;
                case CommandType.back:
                    // A missing param or entry, or a target id of 0 or less, goes back through
                    // NavigationManager; a positive id jumps there instead.
                    if (param == null || param.targetSceneEntry == null || param.targetSceneEntry.targetSceneId <= 0)
                        BackAction();
                    else
                        SceneJump(param.targetSceneEntry.targetSceneId);
                    break;
                case CommandType.home:
                    // Same rule, but the fallback is the start scene for the current
                    // startAsStreaming mode.
                    if (param == null || param.targetSceneEntry == null || param.targetSceneEntry.targetSceneId <= 0)
                        SceneJump(DataContainer.instance.sceneDataManager.GetStartSceneData(DataContainer.instance.startAsStreaming).id);
                    else
                        SceneJump(param.targetSceneEntry.targetSceneId);
                    break;
                //以下特殊command, 该用Manager 向service direct request?? 
                case CommandType.backToHubSelector:
                    NavigationManager.ReturnToHubSelector();
                    break;
                case CommandType.debugRefresh:
                    //在Editor方便刷画用的, routine演算法是verConf只跑一次
                    NavigationManager.RestartHub();
                    break;
                case CommandType.clearWatchCount:
                    DataContainer.instance.sceneDataManager.ClearAllSceneWatchCount();
                    break;
                default:
                    //外部有处理就允许通过
                    if (!hasHandler)
                        Debug.LogFormat("CommandExecuter.ExecuteCommand() this command is not implemented, type={0}", cmdType);
                    break;
            }
        }

        private static void SceneJump(int sceneId, bool stackBack = true)
        {
            // Every caller here uses the default stackBack of true; the streaming flag comes from
            // DataContainer.
            NavigationManager.StartLoadScene(sceneId, DataContainer.instance.selectedSceneStreaming, 0, stackBack);
        }

        private static void BackAction()
        {
            NavigationManager.DoSceneBack();
        }
    }
}// end namespace
