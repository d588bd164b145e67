/*
 * Container for converted hub data: scenes, media sources keyed by id, media ids to delete,
 * loading texts and hub settings. The constructor creates all four collections empty, so callers
 * can add to them right away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    public class ConvertedRootDataModel
    {
        public long updated;
        public List<SceneDataModel> sceneDataList;
        public Dictionary<int, MediaSourceData> mediaSourceDict;
        public HashSet<int> mediaSourceDeleteSet;
        public List<RollingTextGroupModel> loadingTextList;
        public HubSettingModel hubSetting;
        public int startSceneId;
        public string googleAnalyticId;

        public ConvertedRootDataModel()
        {
            sceneDataList = new List<SceneDataModel>();
            mediaSourceDict = new Dictionary<int, MediaSourceData>();
            loadingTextList = new List<RollingTextGroupModel>();
            mediaSourceDeleteSet = new HashSet<int>();
        }

        /// <summary>
        /// Linear search that returns null when no scene has the id and the first match if ids
        /// repeat.
        /// </summary>
        public SceneDataModel GetSceneById(int id)
        {
            return sceneDataList.Find(x => x.id == id);
        }
    }
}
