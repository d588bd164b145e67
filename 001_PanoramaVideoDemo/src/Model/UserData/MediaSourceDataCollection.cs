/*
 * Saved map from media source id to its MediaSourceData, kept as MediaSourceList.json under the
 * persistent data path.
 */
using GalvaRio;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Model.UserData
{
    /// 紀錄所有媒體素材
    public class MediaSourceDataCollection : SavableData<MediaSourceDataCollection> {
        //將MediaSourceData獨立成一個類別的原因是MediaSourceData可能會更動到
        public Dictionary<int, MediaSourceData> dataDict;

        public MediaSourceDataCollection() {
            // The map is created empty, so a new collection can be filled at once without a null
            // check.
            dataDict = new Dictionary<int, MediaSourceData>();
        }

        /// <summary>
        /// 本機存放的檔案路徑
        /// </summary>
        public override string filePath {
            get {
                return GalvaRioUtility.PathCombiner(new string[] { Application.persistentDataPath, "MediaSourceList.json" });
            }
        }
    }
}
