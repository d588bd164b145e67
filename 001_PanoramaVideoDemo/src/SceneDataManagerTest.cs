/*
 * An in-memory SceneDataManagerBase for tests. Downloads finish at once by adding a scene's media
 * URLs to a set, a scene counts as playable when all of its required URLs are in that set, and
 * deletion removes them again. Save methods only log, load methods return empty data, and size
 * requests succeed without doing anything.
 */
using GalvaRio;
using PanoramaVideoDemo.Model;
using UserData = PanoramaVideoDemo.Model.UserData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo
{
    public class SceneDataManagerTest : SceneDataManagerBase
    {
        public HashSet<int> sceneDownloadedList { get; private set; }
        public HashSet<int> sceneDownloadingList { get; private set; }
        public HashSet<MediaSourceUrlStruct> mediaSourceDownloadedList { get; private set; }

        public SceneDataManagerTest(string _hubName = null) : base(_hubName){ }

        public static SceneDataManagerTest CreateInstance(string _hubName = null)
        {
            return new SceneDataManagerTest(_hubName);
        }

        protected override void InitManager()
        {
            base.InitManager();

            // Sets that stand in for files on disk; they start empty.
            sceneDownloadedList = new HashSet<int>();
            sceneDownloadingList = new HashSet<int>();
            mediaSourceDownloadedList = new HashSet<MediaSourceUrlStruct>();
        }

        public IEnumerable<int> GetSceneDataIdList() { return sceneDataDict.Keys; }
        public IEnumerable<int> GetNewSceneDataIdList() { return newSceneDataDict.Keys; }
        public IEnumerable<MediaSourceUrlStruct> GetDownloadedMediaSourceUrlStructList() { return mediaSourceDownloadedList; }
        public int GetStartSceneId() { return sceneListSaveData.startScene; }
        public int GetNewStartSceneId() { return sceneListSaveData.newStartScene; }

        /// <summary>
        /// True when all required media are recorded, including when there are none.
        /// </summary>
        public override bool AreAllScenesPlayable(bool trySearchNewScene = false)
        {
            HashSet<MediaSourceUrlStruct> mediaSourceUrlSet = GetAllMediaSourceUrlSet(trySearchNewScene);
            foreach (var urlStruct in mediaSourceUrlSet)
            {
                if (!mediaSourceDownloadedList.Contains(urlStruct)) return false;
            }
            return true;
        }

        public override void DownloadScene(int sceneId, Action successCallback, ErrorCallbackDel failCallback = null)
        {
            Debug.LogFormat("SceneDataManagerTest.DownloadScene(): download scene. id={0}", sceneId);

            // Looks the scene up, using the result of SceneExist(sceneId, true) as the second
            // argument.
            SceneDataModel sceneToDownload = GetSceneData(sceneId, SceneExist(sceneId, true));

            // Works synchronously and never adds the scene to sceneDownloadingList, so
            // IsSceneDownloading stays false and a polling loop ends at once.
            mediaSourceDownloadedList.UnionWith(GetMediaSourceUrlSet(sceneToDownload, true));
            DownloadScene_CompleteSuccess(sceneToDownload);
            sceneDownloadedList.Add(sceneId);
            successCallback?.Invoke();
        }

        /// <summary>
        /// A download here is never partial, so progress is always 100.
        /// </summary>
        public override int DownloadScene_GetProgress(int sceneId)
        {
            return 100;
        }

        public override bool IsSceneDownloading(int sceneId, bool indirect = false)
        {
            return sceneDownloadingList.Contains(sceneId);
        }

        public override void CancelDownloadScene(int sceneId)
        {
            sceneDownloadingList.Remove(sceneId);
        }

        public override bool IsScenePlayable(SceneDataModel sceneData, bool trySearchNewScene = false)
        {
            HashSet<MediaSourceUrlStruct> mediaSourceUrlSet = GetMediaSourceUrlSet(sceneData, trySearchNewScene);
            foreach (var urlStruct in mediaSourceUrlSet)
            {
                if (!mediaSourceDownloadedList.Contains(urlStruct)) return false;
            }
            return true;
        }

        /// <summary>
        /// Ignores the context and scene id and never calls the failure callback.
        /// </summary>
        public override void RetrieveFullFileSize(MonoBehaviour context, int sceneId, Action successCallback, ErrorCallbackDel failCallback = null)
        {
            successCallback?.Invoke();
        }

        public override string ToString()
        {
            return string.Format("sceneDataList= {0}\r\n newSceneDataList= {1}\r\n startScene= {2} newStartScene= {3}\r\n mediaSourceDownloadedList=\r\n {4}", GetSceneDataIdList().EnumerableToString(false), GetNewSceneDataIdList().EnumerableToString(false), GetStartSceneId(), GetNewStartSceneId(), GetDownloadedMediaSourceUrlStructList().EnumerableToString(true));
        }

        


        /// <summary>
        /// Matches by URL only, so every stored entry with that URL is removed, whatever its file
        /// name.
        /// </summary>
        protected override void DeleteUrls(params string[] resourceUrls)
        {
            foreach(var url in resourceUrls)
            {
                mediaSourceDownloadedList.RemoveWhere(x => x.url.Equals(url));
            }
        }
        

        protected override void SaveSceneData(SceneDataModel sdm)
        {
            Debug.LogFormat("SceneDataManagerTest.SaveSceneData(): scene data saved. id={0}", sdm.id);
        }

        protected override void SaveSceneListData()
        {
            Debug.LogFormat("SceneDataManagerTest.SaveSceneListData(): scene list data saved. \r\n startScene={0}, newStartScene={1} \r\n sceneList={2} \r\n newSceneList={3}", sceneListSaveData.startScene, sceneListSaveData.newStartScene, sceneListSaveData.sceneList.EnumerableToString(false), sceneListSaveData.newSceneList.EnumerableToString(false));

        }

        /// <summary>
        /// Returns an empty collection, so no media source starts out recorded.
        /// </summary>
        protected override UserData.MediaSourceDataCollection LoadMediaSourceData()
        {
            return new UserData.MediaSourceDataCollection()
            {
                dataDict = new Dictionary<int, MediaSourceData>(),
            };
        }

        protected override UserData.SceneListData LoadSceneListData()
        {
            return new UserData.SceneListData();
        }

        /// <summary>
        /// Returns an empty path for every source and quality.
        /// </summary>
        public override string GetMediaSourceMainFilePath(int sourceId, MediaQualityType requireQuality = MediaQualityType.raw, bool withPrefix = false)
        {
            return string.Empty;
        }

        

        protected override void DeleteSceneData(SceneDataModel sdm)
        {

        }

        protected override void LoadAllSceneData()
        {

        }

        protected override void SaveMediaSourceData()
        {

        }
    }
}
