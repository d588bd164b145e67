/*
 * Holds one menu entry: a title, a subtitle and a cover image id, plus the scene entry that
 * choosing the entry leads to.
 */
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    /// 一個游標模型資料
    /// 對應一個Scene Entry
    public class MenuElementItemDataModel
    {
        /// <summary>
        /// Chains to the main constructor with scene id 0 and an empty title, so a default-built
        /// item still has a targetSceneEntry for ToString to read.
        /// </summary>
        public MenuElementItemDataModel() : this(0, string.Empty)    //minium Moedel
        { }

        public MenuElementItemDataModel(int targetSceneId, string menuTitle)
        {
            // Only the scene id is set here; targetSceneStartTimeMs stays 0, so play starts from
            // the beginning.
            targetSceneEntry = new TargetSceneEntryModel();
            targetSceneEntry.targetSceneId = targetSceneId;
            title = menuTitle;
        }

        //目標Scene
        public TargetSceneEntryModel targetSceneEntry { get; set; }
        //Scene Title
        public string title { get; set; }
        //Subtitle 副標題
        public string subtitle { get; set; }
        //封面圖
        public int coverImageMediaId { get; set; }

        //Debug用, inspector看到的標題
        public override string ToString()
        {
            return this.targetSceneEntry.targetSceneId.ToString();
        }
    }
}
