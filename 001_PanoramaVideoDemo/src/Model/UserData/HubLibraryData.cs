/*
 * Saved list of hub entries with two description strings, kept as HubList.json under the
 * persistent data path through the SavableData load and save logic.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PanoramaVideoDemo.Model.UserData
{
    /// 記錄Hub相關資訊的資料
	public class HubLibraryData : SavableData<HubLibraryData>
    {
		//Hub的敘述
		public string descriptionText1;
		public string descriptionText2;

        // === Project library中的Hub內容 ===
        public List<HubInfoModel> hubList;

		public HubLibraryData()
		{}

        /// <summary>
        /// 本機存放的檔案路徑
        /// </summary>
        public override string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, "HubList.json"); }
        }
    }
}
