/*
 * Base for model classes that save themselves as indented JSON at a path each subclass supplies. T
 * is the subclass itself, so the static LoadData can build and return the concrete type. SaveData
 * gathers a burst of calls into one delayed write, run as a coroutine on AppManager, and writes at
 * once when no AppManager exists. LoadData reads the file, or falls back to a given default and
 * writes that out. The saveCount counter is shared by SaveData, the coroutine and DeleteData.
 */
using GalvaRio.IO;
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;

namespace PanoramaVideoDemo.Model
{
    /// 顯示內容的資料類別，可以序列化，可讀寫，包含圖片類型的資料
    public abstract class SavableData<T> where T : SavableData<T>, new()
    {
        //記錄最後一次的存檔時序
        private int saveCount;

        //=== 抽象內容 ===
        //實作的子類別必須提供存檔路徑
        [JsonIgnore]
        public abstract string filePath { get; }


        //預防這個類別被沒有用"new"的方式建立
        protected SavableData() {
        }

        /// 執行檔案存檔的動作
        public void SaveData()
        {
            //在Editor模式下使用Immediate模式的存檔(AppManager不存在的時候)
            if (AppManager.instance == null) {
                SaveData_Immediate();
            }
            else {
                // A count of zero or less means no save coroutine is pending, so only the first
                // call of a burst starts one; later calls only raise the count.
                if (saveCount <= 0) {
                    AppManager.instance.StartCoroutine(SaveData_Coroutine());
                    saveCount = 0;
                }

                //不管有沒有執行存檔的動作都要需要增加序列號
                saveCount++;
            }
        }

        /// <summary>
        /// 在下一個Frame進行存檔
        /// </summary>
        /// <returns></returns>
        IEnumerator SaveData_Coroutine()
        {
            int currentCount = -1;
            // Loops until a full three-frame wait passes with no new SaveData call. Example: the
            // first call starts this coroutine while saveCount is 0, so currentCount becomes 0.
            // The caller then raises saveCount to 1, which forces a second wait; after it, 1
            // equals 1 and the loop ends.
            while (currentCount != saveCount) {
                //檢查這次執行存檔的編號和最後的編號是否一樣
                currentCount = saveCount;

                //保留3個Frame(對Unity來說有點久，但是對劇情來說沒什麼影響)
                yield return null;
                yield return null;
                yield return null;
            }

            // A count of zero here means the pending write was cancelled, so nothing is written.
            if (saveCount > 0)
                SaveData_Immediate();
            saveCount = 0;
        }

        //將json內容存檔到硬碟中
        private void SaveData_Immediate() {
            //直接存檔
            string jsonString = JsonConvert.SerializeObject(this, Formatting.Indented);

            //將檔案存檔到指定的路徑
            FileManager.Save(jsonString, filePath);

            //檢查要不要顯示

            if (AppFeatureOption.LogOptions.SAVEDATA_CONTENT) {
                Debug.LogFormat("SavableData.SaveData(): {0} data saved. \r\nText={1} \r\npath={2}", typeof(T).Name, jsonString, filePath);
            }
            else {
                Debug.LogFormat("SavableData.SaveData(): {0} data saved. \r\npath={1}", typeof(T).Name, filePath);
            }
        }

        /// 讀取SceneData()，如果失敗會回傳null
        public static T LoadData(bool autoCreateIfNotExist = true) {
            return LoadData(new T(), autoCreateIfNotExist);
        }
        /// 讀取SceneData()，如果失敗會回傳initialData 
        public static T LoadData(T initialData, bool autoCreateIfNotExist = true)
        {
            // The file path is read from initialData, so a subclass whose path depends on its
            // fields, such as a hub name, must be given an instance with those fields already set.
            T data = initialData;
            bool loadStatus = false;

            //如果檔案存在，就讀取檔案
            if (FileManager.ExistFile(data.filePath, false)) {
                try {
                    //需要額外trim掉可能會出現的\r\n, 我們只要乾淨的JSON content
                    string jsonContent = FileManager.LoadFileText(data.filePath).Trim();
                    // Deserializing builds a fresh T; initialData is left as it was and is used
                    // again only if this attempt fails.
                    data = JsonConvert.DeserializeObject<T>(jsonContent);

                    if (AppFeatureOption.LogOptions.SAVEDATA_CONTENT) {
                        Debug.LogFormat("SavableData.LoadData(): {0} data loaded. \r\nText={1} \r\npath={2}", typeof(T).Name, jsonContent, data.filePath);
                    }
                    else {
                        Debug.LogFormat("SavableData.LoadData(): {0} data loaded. \r\npath={1}", typeof(T).Name, data.filePath);
                    }


                    loadStatus = (data != null);
                }
                catch (Exception e) {
                    //讀取模型的資料檔案
                    Debug.LogErrorFormat("SavableData.LoadData(): {0} data load failed. \r\n Error={1}", typeof(T).Name, e.Message);
                    loadStatus = false;
                }
            }

            //讀取不成功的話
            if (!loadStatus) {
                //如果要自動建立資料的話
                if (autoCreateIfNotExist) {
                    data = initialData;

                    // an existing file that failed to read is kept beside the new one, not overwritten
                    if (FileManager.ExistFile(data.filePath, false))
                        FileManager.MoveFile(data.filePath, data.filePath + ".bak");

                    //建立預設的存檔，不需要分段速度慢
                    //之後會儲存檔案
                    Debug.LogWarningFormat("SavableData.LoadData(): {0} data does not exist. Will create a new one", typeof(T).Name);
                    // The default is written at once, not through the delayed path, so the file
                    // exists before LoadData returns.
                    data.SaveData_Immediate();
                    loadStatus = true;
                }
                else {
                    Debug.LogWarningFormat("SavableData.LoadData(): {0} data does not exist. Will return null", typeof(T).Name);
                    loadStatus = false;
                }
            }

            //最終回傳結果
            if (loadStatus) {
                return data;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Removes the file if present; the object in memory stays usable and can be saved again.
        /// </summary>
        public void DeleteData()
        {
            // a save still waiting for its frames is dropped: the file stays erased
            saveCount = 0;
            // Conduct the deletion process
            if (FileManager.ExistFile(filePath, false)) {
                // cleanExistFile
                FileManager.DeleteFile(filePath);
                Debug.LogFormat("SavableData.DeleteData(): {0} data deleted. \r\n path={1}", typeof(T).Name, filePath);
            }
        }
    }
}
