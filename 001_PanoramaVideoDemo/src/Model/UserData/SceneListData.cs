/*
 * Saves one hub's scene lists: the current start scene and scene ids, plus a second start scene
 * and list for newly downloaded data. Each hub gets its own file, named from hubName.
 */
using GalvaRio;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Model.UserData
{
    /// 記錄所有SceneList和其對應的媒體檔案
    public class SceneListData : SavableData<SceneListData> {
        /// Hub名稱
        public string hubName;

        ///#### 目前的資訊 ####
        ///開始場景
        public int startScene;
        ///目前使用的場景列表
        public List<int> sceneList;

        ///#### 剛下載的資訊 ####
        ///新開始場景
        public int newStartScene;
        ///新使用的場景列表
        public List<int> newSceneList;

        /// <summary>
        /// Chains to the parameterless constructor first, so both lists exist before the hub name
        /// is set.
        /// </summary>
        public SceneListData(string newHubName) : this() {
            hubName = newHubName;
        }

        public SceneListData() {
            //sceneList空的話會造成系統不按照內容執行
            sceneList = new List<int>();
            //newSceneList空的話會造成系統按照既有內容執行
            newSceneList = new List<int>();
        }

        /// <summary>
        /// 本機存放的檔案路徑
        /// </summary>
        public override string filePath {
            get {
                //檔案路徑永遠都會自動轉換成可以在本機存放的路徑
                if (string.IsNullOrEmpty(hubName)) {
                    return GalvaRioUtility.PathCombiner(new string[] { Application.persistentDataPath, "SceneData", "SceneList.json" });
                }
                else {
                    return GalvaRioUtility.PathCombiner(new string[] { Application.persistentDataPath, "SceneData", string.Format("SceneList_{0}.json", hubName) });
                }
            }
        }
    }
}
