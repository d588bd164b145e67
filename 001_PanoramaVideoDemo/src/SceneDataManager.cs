/*
 * Keeps each scene's media files cached on the device and tracks how that cache stands. It checks
 * whether a scene's files are already stored, looks up and saves total and still-missing byte
 * sizes, and runs one download coroutine per scene, reporting progress as a weighted sum.
 * DownloadScene, DownloadScene_Coroutine, DownloadScene_GetProgress, CancelDownloadScene and
 * ClearData all share one dictionary of sessions keyed by scene id. A session is added when a
 * download starts and removed when the coroutine ends, when it is cancelled or when data is
 * cleared. LoadAllSceneData rebuilds or repairs saved scene data, then deletes scenes that are
 * marked downloaded but are incomplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using GalvaRio;
using GalvaRio.Network;
using GalvaRio.IO;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.UserData;

namespace PanoramaVideoDemo
{
    public class SceneDataManager : SceneDataManagerBase
    {
        /// <summary>
        /// Per-scene download state; downloaderList and weightList are parallel, so index i of one
        /// belongs to index i of the other.
        /// </summary>
        private class SceneDownloadSession
        {
            public Coroutine downloadCoroutine;

            public bool  isNewScene;

            /// <summary>
            /// Starts empty so that CancelDownloadScene and ClearData can loop over it safely
            /// before the coroutine has filled in the URLs.
            /// </summary>
            public string[] urlInDownloading = new string[0];

            /// <summary>
            /// Weighted progress truncated to int; the coroutine sets it to 100 once every
            /// downloader has finished.
            /// </summary>
            public int currentProgress;

            public Action successCallback;

            /// <summary>
            /// May be null; every call site checks it before invoking.
            /// </summary>
            public ErrorCallbackDel failCallback;
            public List<FileDownloader> downloaderList;

            public List<float> weightList;

            /// <summary>
            /// The coroutine is passed in already started, so the session is created after
            /// StartCoroutine returns.
            /// </summary>
            public SceneDownloadSession(Coroutine newCoroutine, Action _successCallback, ErrorCallbackDel _failCallback= null)
            {
                downloadCoroutine = newCoroutine;

                ResetCallbacks(_successCallback, _failCallback);
                downloaderList = new List<FileDownloader>();
                weightList = new List<float>();
            }

            /// <summary>
            /// Also used with nulls by ClearData so that a stopped session can never call back
            /// later.
            /// </summary>
            public void ResetCallbacks(Action _successCallback, ErrorCallbackDel _failCallback = null)
            {
                successCallback = _successCallback;
                failCallback = _failCallback;
            }


        }
        /// <summary>
        /// At most one session per scene id; a second DownloadScene call for the same id reuses the
        /// existing entry.
        /// </summary>
        private Dictionary<int, SceneDownloadSession> sceneDownloadSessionDict = new Dictionary<int, SceneDownloadSession>();

        protected SceneDataManager(string _hubName = null) : base (_hubName)
        {
        }

        public static SceneDataManager CreateInstance(string _hubName = null)
        {
            return new SceneDataManager(_hubName);
        }

        public override void  ClearData()
        {
            base.ClearData();


            // Stops every session without checking for shared URLs, since all sessions are
            // discarded together.
            foreach (var currentId in sceneDownloadSessionDict.Keys)
            {
                var currentSession = sceneDownloadSessionDict[currentId];
                if (currentSession.downloadCoroutine != null)
                {
                    AppManager.instance.StopCoroutine(currentSession.downloadCoroutine);
                }
                currentSession.ResetCallbacks(null, null);
                foreach (var currentUrl in currentSession.urlInDownloading)
                {
                    FileDownloader.CancelDownload(currentUrl);
                }
                // The key has the form "SceneDataManager_5" for scene 5 and must match the one set
                // in DownloadScene_Coroutine, or the sleep lock stays on.
                AppManager.SetPreventSleep(false, typeof(SceneDataManager).Name + "_" + currentId);
            }
            sceneDownloadSessionDict.Clear();
        }

       
         /// <summary>
         /// 检查场景文件的缓存情况，判断是否所有文件都已经存在本地，都存在则返回true，否则返回false
         /// </summary>
         /// <param name="sceneData"></param>
         /// <param name="trySearchNewScene">如有另一版本的场景数据，是否同时检查另一版本的缓存</param>
         /// <returns></returns>
        public override bool IsScenePlayable(SceneDataModel sceneData, bool trySearchNewScene = false)
        {

            // Playable means every URL in the scene's media source set is already in the download
            // cache.
            if (!FileDownloader.AreFilesDownloaded(GetMediaSourceUrlSet(sceneData, trySearchNewScene).Select(x => x.url)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With indirect false, only a session for this exact id counts.
        /// </summary>
        public override bool IsSceneDownloading(int sceneId, bool indirect=false)
        {
            if (!indirect)
            {
                return sceneDownloadSessionDict.ContainsKey(sceneId);

            }


            if (sceneDownloadSessionDict.ContainsKey(sceneId))
            {
                return true;
            }

            // Also reports true when a scene being downloaded lists sceneId among its
            // linkedScenes, because that download covers this scene's files.
            foreach (var currentId in sceneDownloadSessionDict.Keys)
            {
                // Uses the newer version of the scene data when one exists.
                var currentScene = GetSceneData(currentId, SceneExist(currentId, true));
                if (currentScene == null  )
                {
                    
                    Debug.LogWarningFormat("SceneDataManager.IsSceneDownloading(): scene id not found! id={0}", currentId);
                    continue;
                }
                if (currentScene.linkedScenes != null  && currentScene.linkedScenes.Contains(sceneId))
                {
                    return true;
                }
            }

            return false;



        }


        /// <summary>
        /// 判定所有场景文件都已经存在本地，都存在则返回true，否则返回false
        /// </summary>
        /// <param name="trySearchNewScene">如有另一版本的场景数据，是否同时检查另一版本的缓存，默认为false</param>
        /// <returns></returns>
        public override bool AreAllScenesPlayable(bool trySearchNewScene = false)
        {

            // Same check as IsScenePlayable, applied to the URL set for all scenes.
            if (!FileDownloader.AreFilesDownloaded(GetAllMediaSourceUrlSet(trySearchNewScene).Select(x => x.url)))
            {
                return false;
            }

            return true;
        }

        
        public override void RetrieveFullFileSize(MonoBehaviour context, int sceneId, Action successCallback, ErrorCallbackDel failCallback = null)
        {

            // The version is picked when the call is made: the newer data if it exists, otherwise
            // the current data.
            context.StartCoroutine(RetrieveFullFileSize_Coroutine(sceneId, SceneExist(sceneId, true), successCallback, failCallback));
        }

        private IEnumerator RetrieveFullFileSize_Coroutine(int sceneId, bool newerVersion,  Action successCallback, ErrorCallbackDel failCallback = null)
        {

          
            
            bool successMark = false;
            // A negative sceneId skips these checks and always measures the all-scene model.
            if (sceneId >= 0)
            {
                if (!SceneExist(sceneId, newerVersion))
                {
                    var message =
                        $"SceneDataManager.RetrieveFullFileSize_Coroutine(), scene doesn't exist! id={sceneId} newerVersion={newerVersion}";
                    Debug.LogError(message);
                    if (failCallback != null)
                    {
                        failCallback(111, LocalizeReader.GetString("Error_General"), message, string.Empty);

                    }
                    yield break;
                }
                // A size already stored is reused, so success is reported without any network
                // request.
                if (GetSceneData(sceneId, newerVersion).fullSize > 0)
                {
                    if (successCallback != null)
                    {
                        successCallback();
                    }

                    yield break;
                }
            }

            SceneDataModel sceneDataInUse;
            if (sceneId >= 0)
            {
                sceneDataInUse = GetSceneData(sceneId, newerVersion);
            }
            else
            {
                sceneDataInUse = sceneModelAllScene;
            }

            // Each yield spreads the work across frames.
            yield return null;

            HashSet<MediaSourceUrlStruct> sourceUrlStructSet = GetMediaSourceUrlSet(sceneDataInUse, true);
            // Copied into an array so the size request, the logs and the cache checks all use the
            // same URL list.
            var urlsCopy = sourceUrlStructSet.Select(x => x.url).ToArray();


            Debug.LogFormat(
                "SceneDataManager.RetrieveFullFileSize_Coroutine(), ready to retrieve the full size of these sources. sceneId={0} newerVersion={1}\r\n sourceIdSet={2}",
                sceneId, newerVersion,
               urlsCopy.EnumerableToString(false));

            var sizeEnumerator = UrlSizeManager.RequestUrlSizeCoroutine(urlsCopy);
            // Runs the size request step by step inside this coroutine, one step per frame, until
            // it finishes.
            while (sizeEnumerator.MoveNext())
            {
                yield return null;
            }
            yield return null;

            var totalSize = UrlSizeManager.GetSize(urlsCopy); 
            // A total of 0 means the sizes could not be retrieved, so error 202 is reported and
            // nothing is saved.
            if (totalSize > 0)
            {
                sceneDataInUse.SetFullSize(totalSize);
                successMark = true;

            }
            else
            {
                successMark = false;
                if (failCallback != null)
                {
                    failCallback(202, LocalizeReader.GetString("Error_Internet_General"),
                    "SceneDataManager.RetrieveFullFileSize() has error. Retrieve size failed. Check Internet. urlArray=\r\n" + urlsCopy.EnumerableToString());
                }
                yield break;
            }
            

            yield return null;

            // Collects only the URLs not yet cached, so notDownloadedSize counts just what
            // remains; for example, 300 total bytes with 100 cached leaves 200.
            List<string> notDownloadedUrls = new List<string>();
            foreach (var currentUrl in urlsCopy)
            {
                if (!FileDownloader.AreFilesDownloaded(currentUrl))
                {
                    notDownloadedUrls.Add(currentUrl);

                }
            }


            sceneDataInUse.notDownloadedSize = UrlSizeManager.GetSize(notDownloadedUrls.ToArray());
            yield return null;

            // Success is reported before the data is saved.
            if (successMark && successCallback != null)
            {
                successCallback();
            }

            SaveSceneData(sceneDataInUse);

        }

         /// <summary>
         /// 下载场景数据的必要资源，或如果场景数据是新版本，下载旧数据必要资源中不属于新数据资源的
         /// </summary>
         /// <param name="sceneId"></param>
         /// <param name="successCallback"></param>
         /// <param name="failCallback"></param>
        public override void DownloadScene(int sceneId, Action successCallback, ErrorCallbackDel failCallback = null)
        {
            // Prefers the newer scene data; the summary's old-resource case is handled through
            // GetMediaSourceUrlSet.
            var newDataExists = SceneExist(sceneId, true);
            var usedModel = GetSceneData(sceneId, newDataExists);
            
  
            if (usedModel == null)
            {
                var message = string.Format("SceneDataManager.DownloadScene() scene not found! id={0} newer version exist={1}", sceneId, newDataExists);
                Debug.LogError(message);
                if (failCallback != null)
                {

                    failCallback(112, LocalizeReader.GetString("Error_General"),
                       message);

                }

                return;

            }

            // A repeated request does not start a second coroutine; it only replaces the
            // callbacks, so the earlier caller's callbacks are never invoked.
            if (IsSceneDownloading(sceneId))
            {
                sceneDownloadSessionDict[sceneId].ResetCallbacks(successCallback, failCallback);
            }
            else
            {
                // Unity runs the coroutine up to its first yield inside StartCoroutine, before
                // this dictionary entry exists.
                sceneDownloadSessionDict[sceneId] =
                  new SceneDownloadSession(AppManager.instance.StartCoroutine(DownloadScene_Coroutine(usedModel)),
                      successCallback, failCallback);

                sceneDownloadSessionDict[sceneId].isNewScene = newDataExists;

            }
        }

        /// <summary>
        /// Starts one cache download per URL and can measure sizes at the same time. It checks
        /// storage, then polls the downloaders until all have finished, reports through the
        /// session's current callbacks, and removes the session.
        /// </summary>
        private IEnumerator DownloadScene_Coroutine(SceneDataModel usedModel)
        {
            var success = true;
            var sceneId = usedModel.id;
            // Keeps the device awake while the download runs; this is released at the end, in
            // CancelDownloadScene or in ClearData.
            AppManager.SetPreventSleep(true, typeof(SceneDataManager).Name + "_" + sceneId);

            var necessaryResources = GetMediaSourceUrlSet(usedModel, true);


            Debug.LogFormat("SceneDataManager.DownloadScene_Coroutine() start download media id={0} fullSize={1}\r\n files to be download=\r\n{2}", sceneId, usedModel.fullSize, necessaryResources.EnumerableToString());
            // This first yield is required: the session is added to the dictionary only after
            // StartCoroutine returns, and the next line reads it.
            yield return null;

            // Recorded so that a cancel can stop exactly these URLs.
            sceneDownloadSessionDict[sceneId].urlInDownloading = necessaryResources.Select(x => x.url).ToArray();

            if (usedModel.fullSize == 0)
            {
                Debug.LogWarning("SceneDataManager.DownloadScene_Coroutine() media source files size is not retrieved, will do this later.");
            }

            var totalFileSize = usedModel.fullSize;
            foreach (var currentUrlStruct in necessaryResources)
            {
                if (string.IsNullOrEmpty(currentUrlStruct.url))
                {
                    continue;
                }

                var currentSize = UrlSizeManager.GetSize(currentUrlStruct.url);
                // A weight is a file's share of the total; for example, a 50-byte file in a
                // 200-byte scene weighs 0.25. When the total is still unknown the weight stays 0
                // and is filled in later.
                float currentWeight = totalFileSize == 0 ? 0 : 1.0f * currentSize / totalFileSize;


                sceneDownloadSessionDict[sceneId].weightList.Add(currentWeight);

                // Downloads start here, before the storage check and the size lookup, so files
                // begin to arrive at once.
                sceneDownloadSessionDict[sceneId].downloaderList.Add(DownloadUrl(currentUrlStruct.url, currentUrlStruct.fileName));

            }


            //wait until usedModel.fullSize is set, requesting the sizes meanwhile; sizes that can't be retrieved leave it 0, which fails with 202 below
            var sizeUrls = necessaryResources.Select(x => x.url).ToArray();
            var sizeEnumerator = UrlSizeManager.RequestUrlSizeCoroutine(sizeUrls);
            while (usedModel.fullSize == 0 && sizeEnumerator.MoveNext())
            {
                yield return null;
            }
            // Overwrites fullSize with the sum of the sizes now known for all the URLs.
            usedModel.SetFullSize(UrlSizeManager.GetSize(sizeUrls));
            totalFileSize = usedModel.fullSize;
            // Only weights still at 0 are recomputed, now that the total is known.
            for (int i = 0; i < sceneDownloadSessionDict[sceneId].weightList.Count; i++)
            {
                if (sceneDownloadSessionDict[sceneId].weightList[i] == 0)
                {
                    sceneDownloadSessionDict[sceneId].weightList[i] = 1.0f *   UrlSizeManager.GetSize(sceneDownloadSessionDict[sceneId].downloaderList[i].url) / totalFileSize;
                }
            }
            yield return null;

            // The free space must exceed the remaining size plus 1, with 10 percent added; for
            // example, a notDownloadedSize of 100 needs more than 111 available.
            if (AppManager.GetAvailableStorageSpaceMB() <
                  (usedModel.notDownloadedSize + 1) * 1.1f)     
            {
               

                success = false;
                if (sceneDownloadSessionDict[sceneId].failCallback != null)
                {
                    sceneDownloadSessionDict[sceneId].failCallback(1,
                        LocalizeReader.GetString("Error_Storage_NotEnough"),"DownloadScene_Coroutine() not enough storage space.");


                }
            }
            else
            {
                // Without a total size, weights and progress can't be computed, so the download is
                // reported as failed.
                if (totalFileSize <= 0)
                {
                    success = false;

                if (sceneDownloadSessionDict[sceneId].failCallback != null)
                {
                        sceneDownloadSessionDict[sceneId].failCallback(202,
                            LocalizeReader.GetString("Error_Internet_FileDownload_Fail"),
                            "DownloadScene_Coroutine() total full file size is 0 or unretrievable, happened on file retrieving total file size. sceneid=" + sceneId);
                    }
                }
                else
                {
                    yield return null;

                    bool finished = false;
                    // Each pass recomputes the full weighted progress; the loop ends only when
                    // every downloader reports finished, even after an error.
                    while (!finished)
                    {
                        finished = true;
                        var newProgress = 0f;

                        for (int i = 0; i < sceneDownloadSessionDict[sceneId].weightList.Count; i++)
                        {
                            var currentDownloader = sceneDownloadSessionDict[sceneId].downloaderList[i];

                            if (!currentDownloader.finished)
                            {
                                finished = false;
                            }

                            // Only the first downloader error raises a callback, because success
                            // turns false after it.
                            if (success && currentDownloader.HasError())
                            {
                                success = false;

                                if (sceneDownloadSessionDict[sceneId].failCallback != null)
                                {
                                    sceneDownloadSessionDict[sceneId].failCallback(203,
                            LocalizeReader.GetString("Error_Internet_FileDownload_Fail"),
                            "DownloadScene_Coroutine() url download failed, reason: " + currentDownloader.errorMessage + "\r\n url=" + currentDownloader.url);
                                }



                                yield return null;

                            }


                            // For example, weights 0.25 and 0.75 with progress 40 and 80 give 10 +
                            // 60 = 70.
                            newProgress += 1.0f * sceneDownloadSessionDict[sceneId].downloaderList[i].progress * sceneDownloadSessionDict[sceneId].weightList[i];



                            // Yields once per downloader, so a pass over n files takes at least n
                            // frames plus the 0.1 second wait.
                            yield return null;
                        }

                        sceneDownloadSessionDict[sceneId].currentProgress = (int)newProgress;

                        yield return new WaitForSecondsRealtime(0.1f);


                    }
                    sceneDownloadSessionDict[sceneId].currentProgress = 100;
                }


            }



            yield return new WaitForSecondsRealtime(0.1f);

            // On failure the fail callback has already run, so no other callback is called here.
            if (success)
            {
                DownloadScene_CompleteSuccess(usedModel);
                if (sceneDownloadSessionDict[sceneId].successCallback != null)
                {
                   
                        sceneDownloadSessionDict[sceneId].successCallback();

                }
            }

            // The session is removed whether or not the download succeeded, so a later
            // DownloadScene starts a new coroutine.
            sceneDownloadSessionDict.Remove(sceneId);

            yield return null;
             AppManager.SetPreventSleep(false, typeof(SceneDataManager).Name + "_" + sceneId);

        }

        /// <summary>
        /// Returns 0 for a scene that has no session, including one that has finished or been
        /// cancelled.
        /// </summary>
        public override int DownloadScene_GetProgress(int sceneId)
        {
            if (!sceneDownloadSessionDict.ContainsKey(sceneId) || sceneDownloadSessionDict[sceneId]==null)
            {
                return 0;
            }
            return sceneDownloadSessionDict[sceneId].currentProgress;
        }


        /// <summary>
        /// Stops the coroutine so it never reaches its own cleanup; this method removes the session
        /// and releases the sleep lock in its place.
        /// </summary>
        public override void CancelDownloadScene(int sceneId)
        {
            if (!sceneDownloadSessionDict.ContainsKey(sceneId))
            {
                return;
            }
            AppManager.instance.StopCoroutine(sceneDownloadSessionDict[sceneId].downloadCoroutine);
            sceneDownloadSessionDict[sceneId].downloadCoroutine = null;

            Debug.LogFormat("SceneDataManager.CancelDownloadScene(), Canceling scene download, sceneId={0}", sceneId);

            // A URL is cancelled only when no other active session lists it, so a shared file
            // keeps downloading for the other scene.
            foreach (var currentUrl in sceneDownloadSessionDict[sceneId].urlInDownloading )
            {
                bool otherSessionRelyOnThisUrl = false;
                foreach (var otherSessionPair in sceneDownloadSessionDict)
                {
                    if (otherSessionPair.Key == sceneId)
                    {
                        continue;
                    }

                    var otherSession = otherSessionPair.Value;
                    if (otherSession.urlInDownloading.Contains(currentUrl))
                    {
                        otherSessionRelyOnThisUrl = true;
                        break;
                    }
                }

                if (!otherSessionRelyOnThisUrl)
                {
                    FileDownloader.CancelDownload(currentUrl);
                }
            }
            sceneDownloadSessionDict.Remove(sceneId);


            AppManager.SetPreventSleep(false, typeof(SceneDataManager).Name + "_" + sceneId);
        }


        protected override void SaveSceneListData()
        {
            sceneListSaveData.SaveData();
        }

        protected override SceneListData LoadSceneListData()
        {
            // The saved scene list is loaded for this manager's hub name.
            return SceneListData.LoadData(new SceneListData(hubName));
        }

        protected override void SaveMediaSourceData()
        {
            mediaSourceListSaveData.SaveData();
        }

        protected override MediaSourceDataCollection LoadMediaSourceData()
        {
            return MediaSourceDataCollection.LoadData();
        }

        protected override void SaveSceneData(SceneDataModel sdm)
        {
            sdm.SaveData();
        }

        /// <summary>
        /// Loads each listed scene and upgrades data that lacks a matching requiredResourcesDict.
        /// It loads newer versions, removes downloaded scenes whose files are incomplete, and saves
        /// the scene list if anything changed.
        /// </summary>
        protected override  void LoadAllSceneData()
        {
            var savedDataOutOfDate = false;

            HashSet<int> corruptedScene = new HashSet<int>();

            foreach (var currentId in sceneListSaveData.sceneList)
            {
                var currentData =  SceneDataModel.LoadData(new SceneDataModel(currentId, true), false);
                if (currentData != null)
                {
                    // The data is rebuilt when the dictionary is missing or its count differs from
                    // requiredResources.
                    if (currentData.requiredResourcesDict == null   || currentData.requiredResourcesDict.Count!= currentData.requiredResources.Count)
                    {
                        savedDataOutOfDate = true;
                        //使用旧版本数据，为场景数据生成与之关联的资源数据
                        currentData.requiredResourcesDict =new Dictionary <int, HashSet<MediaQualityType>>();
                       

                        foreach (var id in currentData.requiredResources)
                        {
                            var source = GetMediaSource(id);
                            // Images and other files are required without a quality, the scene's
                            // main video at the user's maximum video type, and other videos at
                            // resHD.
                            if (source.sourceType == MediaSourceType.image || source.sourceType== MediaSourceType.other)
                            {
                                currentData.SetRequireResource(id);
                            }
                            else if (id == currentData.mediaSourceId)//大视频资源
                            {
                                currentData.SetRequireResource(id, DataContainer.instance.userSettingData.maxVideoType);
                            }
                            else//小视频资源
                            {
                                currentData.SetRequireResource(id, MediaQualityType.resHD);
                            }

                            
                        }
                    }

                    sceneDataDict.Add(currentId, currentData);
                    // Every loaded main scene is saved again, whether or not it was upgraded.
                    currentData.SaveData();
                }

                else
                {
                    // A listed scene whose data is missing marks the list as out of date, so the
                    // list is rewritten at the end.
                    savedDataOutOfDate = true;
                }

            }

            // newSceneList may be null, and then no newer versions are loaded.
            if (sceneListSaveData.newSceneList != null)
            {
                foreach (var currentId in sceneListSaveData.newSceneList)
                {
                    var currentData = SceneDataModel.LoadData(new SceneDataModel(currentId, false), false);
                    if (currentData != null)
                    {
                        newSceneDataDict.Add(currentId, currentData);
                    }
                    else
                    {
                        savedDataOutOfDate = true;
                    }
                }
            }

            //检查主场景数据，如损坏则删除
            foreach (var currentData in sceneDataDict.Values)
            {
                // The start scene and streaming mode are exempt, since those can play without a
                // complete local cache.
                if (currentData.userDownloaded && !IsScenePlayable(currentData) && currentData.id!= startSceneId && !DataContainer.instance.enableStreaming )
                {
                    Debug.LogErrorFormat("SceneDataManager.InitLoadSceneData() scene is downloaded but not all assets are download, they'll be deleted. scene id={0}", currentData.id);
                    currentData.userDownloaded = false;
                   
                    corruptedScene.Add(currentData.id);
                }
            }



            //删除确认为残缺的场景
            if (corruptedScene.Count > 0)
            {
                // Ids are collected first and deleted only after the loop over sceneDataDict has
                // ended.
                foreach (var currentErrorId in corruptedScene)
                {
                    DeleteScene(currentErrorId, false);
                }
            }

            //如有场景数据被修正或数据有错误被删改，保存场景列表数据
            if (savedDataOutOfDate)
            {
                // The list data is applied before it is saved, so the saved list reflects the
                // loaded and deleted scenes.
                ApplySceneListData();
                SaveSceneListData();
            }
        }

        protected override void DeleteSceneData(SceneDataModel sdm)
        {
            sdm.DeleteData();
        }




        protected override void DeleteUrls(params string[] resourceUrls)
        {
            GalvaRio.Network.CacheManager.RemoveItems( resourceUrls);
        }


        private FileDownloader DownloadUrl(string url, string fileName)
        {
            // The cache download runs in the context of AppManager.instance.
            return GalvaRio.Network.CacheManager.CacheUrl(url, fileName, AppManager.instance);
        }
         public override string GetMediaSourceMainFilePath(int sourceId, MediaQualityType requireQuality = MediaQualityType.raw, bool withPrefix = false)
        {
            // Resolves the main URL for the requested quality to its path in the cache.
            return GalvaRio.Network.CacheManager.GetCachedFilePath(GetMediaSourceMainUrl(sourceId, requireQuality).url, withPrefix);
        }

    }
}
