/*
 * Saves a single registration code as Registry.json under the persistent data path, using the
 * shared SavableData load and save logic.
 */
using System.IO;
using UnityEngine;

namespace PanoramaVideoDemo.Model.UserData
{
    /// 記錄註冊相關資訊的資料
    public class RegistryData : SavableData<RegistryData>
    {
        //Registration Code
        public string registrationCode;

        public RegistryData()
        {}

        /// 本機存放的檔案路徑
        public override string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Registry.json"); }
        }
    }
}
