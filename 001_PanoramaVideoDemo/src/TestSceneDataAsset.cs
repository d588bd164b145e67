/*
 * A ScriptableObject that sets up a test playback: InitTestProcess loads the default assets,
 * clears the scene data manager and registers the main source and the extra media sources.
 * GetSceneDataModel reads a scene from a JSON file, and GetMediaSourceUrl resolves the main
 * source's raw URL, which depends on InitTestProcess having registered it first.
 */
using GalvaRio;
using GalvaRio.IO;
using Newtonsoft.Json;
using PanoramaVideoDemo.Model;
using System.Diagnostics;
using UnityEngine;

namespace PanoramaVideoDemo
{
    [CreateAssetMenu(fileName = "TestSceneDataAsset", menuName = "Player360/TestSceneDataAsset")]
    public class TestSceneDataAsset : ScriptableObject
    {
        /// <summary>
        /// File path read by GetSceneDataModel and opened by the context menu.
        /// </summary>
        public string sceneDataPath;
        public SourceData mainSourceData;
        public SourceData[] sourceDataCollection;
        public int startPosMS;
        public bool autoPlay;

        public TestSceneDataAsset()
        {
        }

        public void InitTestProcess()
        {
            DefaultMediaAssetContainer.Load();
            AppFeatureAsset.Load();

            // Clears the manager first, so data from earlier runs does not mix with these sources.
            DataContainer.instance.sceneDataManager.ClearData();
            DataContainer.instance.sceneDataManager.AddMediaSourceData(mainSourceData.CreateMediaSourceData());
            foreach(SourceData sourceData in sourceDataCollection)
            {
                DataContainer.instance.sceneDataManager.AddMediaSourceData(sourceData.CreateMediaSourceData());
            }
        }

        public SceneDataModel GetSceneDataModel()
        {
            // Deserializes the JSON file again on every call, so each call returns a new model.
            return JsonConvert.DeserializeObject<SceneDataModel>(FileManager.LoadFileText(sceneDataPath));
        }

        public MediaSourceUrlStruct GetMediaSourceUrl()
        {
            return DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(mainSourceData.id, MediaQualityType.raw);
        }

        /// <summary>
        /// Opens the JSON file with the program that the operating system links to its file type.
        /// </summary>
        [ContextMenu("Open scene json")]
        void OpenSceneDataJson()
        {
            UnityEngine.Debug.LogWarningFormat("Open file {0}", sceneDataPath);
            Process.Start(sceneDataPath);
        }

        /// <summary>
        /// Inspector-editable settings for one media source.
        /// </summary>
        [System.Serializable]
        public class SourceData
        {
            public int id;
            public MediaSourceType sourceType;
            public MediaViewType viewType;
            public MediaStereoType stereoType;
            public string uri;
            /// <summary>
            /// Paired with customDataValue by index; CreateMediaSourceData reads customDataValue at
            /// every index of this array.
            /// </summary>
            public string[] customDataKey;
            public string[] customDataValue;

            public SourceData() { }

            /// <summary>
            /// Registers only a raw-quality URL, made from PlatformSpec.fileProtocol and uri, and
            /// passes an empty string as the third constructor argument.
            /// </summary>
            public MediaSourceData CreateMediaSourceData()
            {
                MediaSourceData data = new MediaSourceData(this.id, this.sourceType, "", this.viewType, this.stereoType);
                data.urls.Add(MediaQualityType.raw, PlatformSpec.fileProtocol + uri);
                for(int i = 0; i < customDataKey.Length; i++)
                {
                    data.viewParameter.Add(customDataKey[i], customDataValue[i]);
                }
                return data;
            }
        }
    }
}
