/*
 * Keeps an in-memory catalogue of panorama scenes and media sources. Scenes are split into a
 * current set and a pending new-version set, and the two are reconciled when an update arrives, a
 * download finishes or a scene is deleted. Construction runs InitManager, which fills the
 * catalogue through abstract load hooks; subclasses also supply saving, file deletion, playability
 * and download logic. SetNewSceneCollectionData stages incoming scenes as pending and promotes the
 * ones that can be used now through ApplyNewDictToCurrent. Before media files are removed by URL,
 * the URLs still referenced by user-downloaded scenes and their linked scenes are subtracted. The
 * scene list, scene files and media source data are saved after each such change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalvaRio;
using UnityEngine;
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.Model.UserData;

namespace PanoramaVideoDemo
{
    public abstract class SceneDataManagerBase
    {
        /// <summary>
        /// Current scene versions keyed by scene id; an entry gets current = true when
        /// ApplyNewDictToCurrent promotes it.
        /// </summary>
        protected Dictionary<int, SceneDataModel> sceneDataDict;
        /// <summary>
        /// Pending scene versions from the latest update that are not yet applied; one id can sit
        /// in both dictionaries, and promotion moves the entry from here into sceneDataDict.
        /// </summary>
        protected Dictionary<int, SceneDataModel> newSceneDataDict;
        /// <summary>
        /// Pseudo scene with id -1 whose linkedScenes holds every id in both dictionaries;
        /// GetSceneData returns it for any negative id, and it is only built at the end of
        /// SetNewSceneCollectionData, so it is null until then.
        /// </summary>
        protected SceneDataModel sceneModelAllScene;
        /// <summary>
        /// After InitManager this is the same dictionary object as
        /// mediaSourceListSaveData.dataDict, because a Dictionary is assigned by reference.
        /// </summary>
        protected Dictionary<int, MediaSourceData> mediaSourceDict;
        /// <summary>
        /// Ids already reported as missing, so the editor warning for each id is logged only once.
        /// </summary>
        protected HashSet<int> mediaSourceNotExistIdSet;
        /// <summary>
        /// 用于区分不同 app 同名目录下存储 setting.json，我们可以传入 appName；
        /// 若没传入 hubName 则不会加上任何区分标记；
        /// </summary>
        protected string hubName;
        /// <summary>
        /// Saved scene list holding startScene, newStartScene, sceneList and newSceneList.
        /// </summary>
        protected SceneListData sceneListSaveData;
        protected MediaSourceDataCollection mediaSourceListSaveData;

        /// <summary>
        /// IsSceneDownloading with indirect = true is what DeleteScene uses to keep scenes that are
        /// still downloading.
        /// </summary>
        public abstract bool IsScenePlayable(SceneDataModel sceneData, bool trySearchNewScene = false);
        public abstract bool IsSceneDownloading(int sceneId, bool indirect = false);
        public abstract bool AreAllScenesPlayable(bool trySearchNewScene = false);
        public abstract void RetrieveFullFileSize(MonoBehaviour context, int sceneId, Action successCallback, ErrorCallbackDel failCallback = null);
        public abstract void DownloadScene(int sceneId, Action successCallback, ErrorCallbackDel failCallback = null);
        public abstract int DownloadScene_GetProgress(int sceneId);
        public abstract void CancelDownloadScene(int sceneId);
        /// <summary>
        /// InitManager is virtual and is called from the base constructor, so a subclass override
        /// runs before the subclass constructor body has run.
        /// </summary>
        protected SceneDataManagerBase(string _hubName = null)
        {
            Debug.LogFormat("Initiate SceneDataManagerBase, ctor called. _hubName={0}", _hubName);
            hubName = _hubName;
            InitManager();
        }

        /// <summary>
        /// Reads through sceneListSaveData, so it needs the scene list to be loaded.
        /// </summary>
        protected int startSceneId
        {
            get
            {
                return sceneListSaveData.startScene;
            }
        }

        /// <summary>
        /// 读取到第一批场景数据<br/>
        /// 说明：因为首次读取数据需要较长时间，所以带有 UI 的 SceneManager 不能直接调用此方法，引发 ANR<br/>
        /// 如需使用此方法，应当在 ExecuteLoadOnce 前调用 AwakeEnd，先行显示 loading 界面<br/>
        /// </summary>
        protected virtual void InitManager()
        {
            // The collections are created before the load hooks run, so the hooks see empty
            // collections rather than null ones.
            sceneDataDict = new Dictionary<int, SceneDataModel>();
            newSceneDataDict = new Dictionary<int, SceneDataModel>();
            mediaSourceDict = new Dictionary<int, MediaSourceData>();
            mediaSourceNotExistIdSet = new HashSet<int>();
            //读取存储的场景数据
            sceneListSaveData = LoadSceneListData();
            mediaSourceListSaveData = LoadMediaSourceData();
            // From here on, changes made through mediaSourceDict are changes to the loaded
            // collection's dictionary.
            mediaSourceDict = mediaSourceListSaveData.dataDict;
            LoadAllSceneData();
        }

        /// <summary>
        /// 暂存的数据将会被清空 <br/>
        /// 磁盘上的数据仍然保留<br/>
        /// 当重新调用 GetSingleton 时，会以最初状态重新初始化
        /// </summary>
        public virtual void ClearData()
        {
            // The saved-data references are set to null, so members that read sceneListSaveData
            // need InitManager to run again.
            sceneListSaveData = null;
            mediaSourceListSaveData = null;

            sceneDataDict.Clear();
            newSceneDataDict.Clear();
            mediaSourceDict.Clear();
        }

        /// <summary>
        /// True only when the id is present and its value is not null; newVersion picks the pending
        /// dictionary instead of the current one.
        /// </summary>
        public bool SceneExist(int sceneId, bool newVersion = false)
        {
            if (!newVersion)
            {
                return sceneDataDict.ContainsKey(sceneId) && sceneDataDict[sceneId] != null;
            }
            else
            {
                return newSceneDataDict.ContainsKey(sceneId) && newSceneDataDict[sceneId] != null;
            }
        }

        public SceneDataModel GetSceneData(int sceneId, bool newVersion = false)
        {
            // Any negative id returns the all-scene pseudo model, whatever newVersion is.
            if (sceneId < 0)
            {
                return sceneModelAllScene;
            }
            else if (!SceneExist(sceneId, newVersion))
            {
                return null;
            }
            else if (!newVersion)
                return sceneDataDict[sceneId];
            else
                return newSceneDataDict[sceneId];
        }

        /// <summary>
        /// With tryNewVersion, each id falls back to its current version when it has no pending
        /// one, and unknown ids are skipped. For example, ids [3, 5, 9], where 3 is pending, 5 is
        /// only current and 9 is unknown, give two models: pending 3 and current 5.
        /// </summary>
        public SceneDataModel[] GetSceneDatas(int[] sceneIdArray, bool tryNewVersion = false)
        {
            var arrList = new List<SceneDataModel>();
            for (int i = 0; i < sceneIdArray.Length; i++)
            {
                var sceneData = GetSceneData(sceneIdArray[i], tryNewVersion);
                if (tryNewVersion && sceneData == null)
                    sceneData = GetSceneData(sceneIdArray[i], false);
                if (sceneData != null)
                    arrList.Add(sceneData);
            }
            return arrList.ToArray();
        }

        public SceneDataModel GetStartSceneData(bool tryNewVersion = false)
        {
            SceneDataModel startSceneData = null;
            // Fallback order: pending newStartScene, current newStartScene, pending startScene,
            // then current startScene.
            if (tryNewVersion)
            {
                startSceneData = GetSceneData(sceneListSaveData.newStartScene, true);
                if (startSceneData == null)
                    startSceneData = GetSceneData(sceneListSaveData.newStartScene, false);
                if (startSceneData == null)
                    startSceneData = GetSceneData(startSceneId, true);
            }
            if (startSceneData == null)
            {
                startSceneData = GetSceneData(startSceneId, false);
            }
            return startSceneData;
        }

        public MediaSourceData GetMediaSource(int sourceId)
        {
            return mediaSourceDict.ContainsKey(sourceId) ? mediaSourceDict[sourceId] : null;
        }

        /// <summary>
        /// Walks only the ids of current scenes, so a scene that exists only as pending adds no
        /// URLs; for each id the pending version is used when requested and present.
        /// </summary>
        public HashSet<MediaSourceUrlStruct> GetAllMediaSourceUrlSet(bool trySearchNewScene = false)
        {
            HashSet<MediaSourceUrlStruct> finalSet = new HashSet<MediaSourceUrlStruct>();
            foreach (int sceneId in sceneDataDict.Keys)
            {
                bool tryNewVersion = trySearchNewScene && SceneExist(sceneId, true);
                var data = GetSceneData(sceneId, tryNewVersion);
                if (data != null)
                {
                    finalSet.UnionWith(GetMediaSourceUrlSet(data.requiredResourcesDict));
                }

            }
            return finalSet;
        }

        /// <summary>
        /// Covers the scene and its direct linked scenes, one level deep; each id is looked up in
        /// the dictionaries again, so the passed model's own requiredResourcesDict is not read
        /// directly.
        /// </summary>
        public HashSet<MediaSourceUrlStruct> GetMediaSourceUrlSet(SceneDataModel sceneData, bool trySearchNewScene = false)
        {
            HashSet<MediaSourceUrlStruct> finalSet = new HashSet<MediaSourceUrlStruct>();
            if (sceneData == null)
                return finalSet;

            var sceneIdSet = new HashSet<int>(sceneData.linkedScenes);
            sceneIdSet.Add(sceneData.id);

            foreach (var id in sceneIdSet)
            {
                bool tryNewVersion = trySearchNewScene && SceneExist(id, true);
                var data = GetSceneData(id, tryNewVersion);
                if (data != null)
                {
                    finalSet.UnionWith(GetMediaSourceUrlSet(data.requiredResourcesDict));
                }
            }
            return finalSet;
        }

        /// <summary>
        /// 返回各 MediaSource 对应的指定媒体质量的所有 URL 的合集<br/>
        /// 不存在的 sourceId 将被忽略
        /// </summary>
        /// <param name="sourceDict"></param>
        /// <returns></returns>
        public HashSet<MediaSourceUrlStruct> GetMediaSourceUrlSet(Dictionary<int, HashSet<MediaQualityType>> sourceDict)
        {
            HashSet<MediaSourceUrlStruct> finalSet = new HashSet<MediaSourceUrlStruct>();
            // Missing source ids yield null and are skipped; Empty is removed at the end, so the
            // result holds no empty URL.
            foreach (var kvPair in sourceDict)
            {
                var urlSet = GetMediaSourceUrlSet(kvPair.Key, kvPair.Value);
                if (urlSet != null)
                    finalSet.UnionWith(urlSet);
            }
            finalSet.Remove(MediaSourceUrlStruct.Empty);
            return finalSet;
        }

        /// <summary>
        /// 返回 MediaSource 对应的指定媒体质量的所有 URL<br/>
        /// 若 sourceId 不存在返回 null
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="qualityTypes"></param>
        /// <returns></returns>
        public HashSet<MediaSourceUrlStruct> GetMediaSourceUrlSet(int sourceId, IEnumerable<MediaQualityType> qualityTypes)
        {
            // Id 0 counts as missing; callers get null and must check for it, as the dictionary
            // overload does.
            if (sourceId == 0 || !mediaSourceDict.ContainsKey(sourceId))
            {
                bool add = mediaSourceNotExistIdSet.Add(sourceId);
                if (Application.isEditor && add)
                {
                    Debug.LogWarningFormat("SceneDataManager.GetMediaSourceUrlDownloadGroup() sourceId doesn't exist! id={0}", sourceId);
                }
                return null;
            }
            return new HashSet<MediaSourceUrlStruct>(mediaSourceDict[sourceId].GetAppropriateURLGroup(qualityTypes.ToArray()));
        }

        /// <summary>
        /// 返回指定 SourceId 对应的媒体文件的主 URL 字符串。<br/>
        /// 此方法主要用于计算媒体对应的资源文件大小，如果不存在将返回空<br/>
        /// </summary>
        /// <param name="sourceId">媒体(MediaSource)的id</param>
        /// <returns></returns>
        public MediaSourceUrlStruct GetMediaSourceMainUrl(int sourceId, MediaQualityType customQuality = MediaQualityType.raw)
        {
            // Returns MediaSourceUrlStruct.Empty rather than null for a missing id.
            if (sourceId == 0 || !mediaSourceDict.ContainsKey(sourceId))
            {
                bool add = mediaSourceNotExistIdSet.Add(sourceId);
                if (Application.isEditor && add)
                {
                    Debug.LogWarningFormat("SceneDataManager.GetMediaSourceMainUrl() sourceId doesn't exist! id={0}", sourceId);
                }
                return MediaSourceUrlStruct.Empty;
            }
            return mediaSourceDict[sourceId].GetAppropriateURL(customQuality);
        }

        /// <summary>
        /// An update exists exactly when the id has a pending version.
        /// </summary>
        public bool HasSceneUpdate(int sceneId)
        {
            return SceneExist(sceneId, true);
        }

        public void SetNewSceneCollectionData(IEnumerable<SceneDataModel> newSceneDataCollection, int newStartSceneId,
            Dictionary<int, MediaSourceData> newSourceDataCollection, int[] deleteSourceDataCollection = null)
        {
            Debug.LogFormat("SceneDataManager.SetNewSceneCollectionData() newStartSceneId={0}", newStartSceneId);
            //先删除不需要的资源文件
            if(deleteSourceDataCollection!=null && deleteSourceDataCollection.Length > 0)
                DeleteResources(deleteSourceDataCollection);
            //遍历 source 中资源地址，删除在新数据中不存在的资源文件（已是collection新数据中，准备要加进去的资源）source类型中没有null，不需要判断
            if (newSourceDataCollection != null)
            {
                // For each source that replaces an existing one, the URLs the old entry had and
                // the new one lacks are deleted through DeleteUrls directly, without the used-URL
                // filter of SafeDeleteResources.
                foreach (var source in newSourceDataCollection)
                {
                    if (mediaSourceDict.ContainsKey(source.Key))
                    {
                        HashSet<string> dataset = new HashSet<string>(mediaSourceDict[source.Key].GetAllUrls());
                        dataset.ExceptWith(source.Value.GetAllUrls());
                        DeleteUrls(dataset.ToArray());
                    }
                }
                // Runs after the URL comparison because AddMediaSourceData overwrites entries with
                // the same id.
                AddMediaSourceData(newSourceDataCollection.Values.ToArray());     //之后把新数据导进去
            }
            //设置StartSceneId
            if (startSceneId == 0)
            {
                sceneListSaveData.startScene = newStartSceneId;
            }
            else if (startSceneId != newStartSceneId)
            {
                Debug.Log("SceneDataManager.SetNewSceneCollectionData() startScene has changed!");
                sceneListSaveData.newStartScene = newStartSceneId;
            }
            else
            {
                sceneListSaveData.newStartScene = 0;
            }
            //在保存NewSceneDataDict之前，遍历newSceneDataCollection中所有节点
            if (newSceneDataCollection != null)
            {
                foreach (SceneDataModel newData in newSceneDataCollection)
                {
                    // Incoming models start out neither current nor user-downloaded; promotion
                    // later copies userDownloaded over from the old version.
                    newData.current = false;
                    newData.userDownloaded = false;
                    // When an earlier pending version exists, the URLs it needed that the new one
                    // does not are removed, keeping URLs used by user-downloaded scenes.
                    if (newSceneDataDict.ContainsKey(newData.id))
                    {
                        HashSet<MediaSourceUrlStruct> dataset = GetMediaSourceUrlSet(newSceneDataDict[newData.id].requiredResourcesDict);
                        dataset.ExceptWith(GetMediaSourceUrlSet(newData.requiredResourcesDict));
                        SafeDeleteResources(dataset.Select(x => x.url).ToArray());
                    }
                    newSceneDataDict[newData.id] = newData;
                    SaveSceneData(newData);

                }
            }
            else
            {
                Debug.LogError("SceneDataManager.SetNewSceneCollectionData() newSceneData is null? shouldn't happen, check code!");
            }

            // Promotion has to run before the discard step below, which compares the update
            // against sceneDataDict.
            ApplyNewSceneData_ProcessNewScene();

            if (newSceneDataCollection != null)
            {
                // Current scenes whose ids are absent from the update are deleted with eraseTrace.
                // Example: current {1, 2, 3} and update {1, 3} delete scene 2.
                var idListInDataDict = new HashSet<int>(sceneDataDict.Keys);
                var idListInNewSetCollection = new HashSet<int>(from x in newSceneDataCollection select x.id);
                idListInDataDict.ExceptWith(idListInNewSetCollection);
                if (idListInDataDict.Count > 0)
                {
                    Debug.LogFormat("SceneDataManager.SetNewSceneCollectionData() Detect Scenes not in new set, list={0}",
                        idListInDataDict.EnumerableToString());
                    foreach (int discardScene in idListInDataDict)
                    {
                        DeleteScene(discardScene, true);
                    }
                }
            }

            SaveSceneListData();
            // The dictionary is assigned back before saving because ClearData can have set the
            // collection reference aside from the dictionary.
            mediaSourceListSaveData.dataDict = mediaSourceDict;
            SaveMediaSourceData();
            // Rebuilt after every change so the -1 pseudo scene links every known id, current or
            // pending.
            sceneModelAllScene = new SceneDataModel(-1, true);
            sceneModelAllScene.linkedScenes.UnionWith(sceneDataDict.Keys);
            sceneModelAllScene.linkedScenes.UnionWith(newSceneDataDict.Keys);
        }

        //这个函数包含 ApplyNewSceneData 中关于 newSceneDataDict 中场景数据的操作
        protected void ApplyNewSceneData_ProcessNewScene()
        {
            var applySceneIdList = new List<int>();
            // Keys are copied into a list because ApplyNewDictToCurrent changes both dictionaries
            // during the loop.
            foreach (int sceneId in new List<int>(sceneDataDict.Keys))
            {
                var oldData = sceneDataDict[sceneId];
                if (newSceneDataDict.ContainsKey(sceneId))
                {
                    var newData = newSceneDataDict[sceneId];
                    //由 DataModel 是否相等判断是否有新视频要下载
                    if (!SceneRequireNewDownload(oldData, newData) || IsScenePlayable(newData, true))
                    {
                        newData.userDownloaded = oldData.userDownloaded;
                        //更新本地场景的数据
                        applySceneIdList.Add(sceneId);
                    }
                }
            }
            //更新本地场景的数据
            ApplyNewDictToCurrent(applySceneIdList.ToArray());

            foreach (var sceneId in new List<int>(newSceneDataDict.Keys))
            {
                var newData = newSceneDataDict[sceneId];
                if (!sceneDataDict.ContainsKey(newData.id))
                {
                    ApplyNewDictToCurrent(newData.id);
                }
            }

            ApplyStartScene();
            ApplySceneListData();
            SaveSceneListData();

        }

        /// <summary>
        /// Ids with no pending version are skipped. When a current version exists, the URLs it
        /// needed that the new version lacks are gathered. requireNewDownload holds the old
        /// userDownloaded flag, so a downloaded scene stays downloaded after promotion. The stored
        /// data of the model is deleted, and the model is then saved again with current = true.
        /// </summary>
        protected void ApplyNewDictToCurrent(params int[] sceneIdArray)
        {
            HashSet<string> deleteUrlSet = new HashSet<string>();
            foreach (int sceneId in sceneIdArray)
            {
                if (!SceneExist(sceneId, true))
                    continue;

                bool requireNewDownload = false;
                var newData = newSceneDataDict[sceneId];
                if (SceneExist(sceneId, false))
                {
                    var oldData = sceneDataDict[sceneId];
                    HashSet<MediaSourceUrlStruct> deleteSet = GetMediaSourceUrlSet(oldData.requiredResourcesDict);
                    deleteSet.ExceptWith(GetMediaSourceUrlSet(newData.requiredResourcesDict));
                    deleteUrlSet.UnionWith(deleteSet.Select(x => x.url));
                    requireNewDownload = oldData.userDownloaded;
                }
                DeleteSceneData(newData);
                newData.current = true;
                if (requireNewDownload)
                    newData.userDownloaded = true;
                sceneDataDict[sceneId] = newData;
                newSceneDataDict.Remove(sceneId);
                SaveSceneData(newData);
            }
            // Deletion runs after all promotions, so SafeDeleteResources sees the promoted scenes'
            // userDownloaded flags.
            if (deleteUrlSet.Count > 0)
                SafeDeleteResources(deleteUrlSet.ToArray());

        }

        protected void ApplySceneListData()
        {
            // Both lists are rebuilt from the dictionary keys, so they reflect whatever the last
            // promotion or deletion left.
            sceneListSaveData.sceneList = new List<int>(sceneDataDict.Keys);
            sceneListSaveData.newSceneList = new List<int>(newSceneDataDict.Keys);
        }

        /// <summary>
        /// 把 newStartScene 应用到准 startScene <br/>
        /// 前提：已调用 ApplyNewDictToCurrent，并确认相应的数据文件存在
        /// </summary>
        protected void ApplyStartScene()
        {
            // The staged start scene is applied only when it has a current version and that
            // version is playable; otherwise it stays staged.
            if (!SceneExist(sceneListSaveData.newStartScene))
                return;

            if (IsScenePlayable(GetSceneData(sceneListSaveData.newStartScene)))
            {
                sceneListSaveData.startScene = sceneListSaveData.newStartScene;
                sceneListSaveData.newStartScene = 0;
            }
        }

        protected void DownloadScene_CompleteSuccess(SceneDataModel usedModel)
        {
            // Marked before promotion so the flags are set on this instance before
            // ApplyNewDictToCurrent runs.
            usedModel.userDownloaded = true;
            usedModel.notDownloadedSize = 0;

            // Promotes the scene and its linked scenes; ids without a pending version are skipped.
            var applyIdList = new HashSet<int>(usedModel.linkedScenes);
            applyIdList.Add(usedModel.id);

            ApplyNewDictToCurrent(applyIdList.ToArray());

            // A negative id means the all-scene pseudo model was downloaded, which also retries
            // the staged start scene and marks the current start scene as downloaded.
            if (usedModel.id == sceneListSaveData.newStartScene || usedModel.id < 0)
                ApplyStartScene();
            if (usedModel.id < 0)
            {
                var startData = GetStartSceneData();
                startData.userDownloaded = true;
                startData.SaveData();
            }

            ApplySceneListData();
            SaveSceneListData();
            // The pseudo model, id -1, is not saved as a scene file.
            if (usedModel.id > 0)
                SaveSceneData(usedModel);

        }

        public void DeleteScene(int removeSceneId, bool eraseTrace = false)
        {
            if (!SceneExist(removeSceneId))
            {
                Debug.LogErrorFormat("SceneDataManager.DeleteScene(): Delete a Scene that is not exist? id={0}", removeSceneId);
                return;
            }
            if (AppFeatureOption.LogOptions.SCENE_DELETE_DETAIL)
                Debug.LogFormat("SceneDataManager.DeleteScene(): ready to delete scene. removeSceneId={0}", removeSceneId);

            // Example: scene 1 is user-downloaded and links 2, and scene 3 links 2. Deleting 3
            // gives usedSet {1, 2}, the linked set {3, 2} shrinks to {3}, and only URLs needed by
            // 3 and not by 1 or 2 are deleted.
            HashSet<int> usedSet = new HashSet<int>();
            //===【1】计算仍在使用的场景数据集合==========
            //找出手动下载的场景 和 关联场景 和 与手动下载的场景相关联的场景 将其加入used集合
            foreach (SceneDataModel data in sceneDataDict.Values)
            {
                // Null entries and the scene being removed add nothing to the kept sets.
                if (data == null)
                    continue;
                if (data.id == removeSceneId)
                    continue;
                if (data.userDownloaded || IsSceneDownloading(data.id,true))
                {
                    usedSet.UnionWith(data.linkedScenes);
                    usedSet.Add(data.id);
                }
            }
            if (AppFeatureOption.LogOptions.SCENE_DELETE_DETAIL)
                Debug.LogFormat("SceneDataManager.DeleteScene(): following scenes id are manually downloaded or linked with manually downloaded scenes or is downloading (excluded removeSceneId): \r\n{0}", usedSet.EnumerableToString());

            //===【2】计算仍在使用的资源集合==========
            //无需判断此处的 used 集合是不是直接或间接和 removeSceneId 相关联，因为在上一步已经保留了直接/手动(或下载中)的视频，在这些直接/手动视频的基础上做的添加
            HashSet<string> usedUrlSet = new HashSet<string>();
            foreach (int id in usedSet)
            {
                if (SceneExist(id))
                {
                    usedUrlSet.UnionWith(GetMediaSourceUrlSet(GetSceneData(id).requiredResourcesDict).Select(x => x.url));
                }
            }
            if (AppFeatureOption.LogOptions.SCENE_DELETE_DETAIL)
                Debug.LogFormat("SceneDataManager.DeleteScene(): following resources url are within the manually downloaded scenes (excluded removeSceneId): \r\n{0}", usedUrlSet.EnumerableToString());

            //===【3】在共享资源的场景中去除仍在使用的场景==========
            HashSet<int> removeSceneIdList = new HashSet<int>(GetSceneData(removeSceneId).linkedScenes);
            removeSceneIdList.Add(removeSceneId);
            if (AppFeatureOption.LogOptions.SCENE_DELETE_DETAIL)
                Debug.LogFormat("SceneDataManager.DeleteScene(): following scenes id are linked to removeSceneId: \r\n{0}", removeSceneIdList.EnumerableToString());
            // If another kept scene links removeSceneId, removeSceneId drops out here too, and its
            // files and data survive.
            removeSceneIdList.ExceptWith(usedSet);
            //=> removeSceneIdList 中剩下的就是可能需要被删除的场景了
            if (AppFeatureOption.LogOptions.SCENE_DELETE_DETAIL)
                Debug.LogFormat("SceneDataManager.DeleteScene(): following scenes id are linked to removeSceneId, but excluded with manually downloaded scenes and those who linked to them: \r\n{0}", removeSceneIdList.EnumerableToString());

            //===【4】计算需要删除的资源url==========
            //要计算的是可删除的场景所关联的单独的资源
            //因此需要把正使用的资源放到新的 hashSet 中，和场景要求的资源总和做差集得到有单独使用的资源在集合中，而后再删除
            HashSet<string> removeUrlList = new HashSet<string>();
            foreach (int id in removeSceneIdList)
            {
                if (SceneExist(id))
                    removeUrlList.UnionWith(GetMediaSourceUrlSet(GetSceneData(id).requiredResourcesDict).Select(x => x.url));
                //能被删除的场景也应当监测 newScenes，避免正在更新中反而删除了资源
                if (SceneExist(id, true))
                    removeUrlList.UnionWith(GetMediaSourceUrlSet(GetSceneData(id, true).requiredResourcesDict).Select(x => x.url));

                //可删除的场景，如果不是改为非手动下载状态，则做好 setting 文件的删除
                if (eraseTrace)
                {
                    if (SceneExist(id))
                    {
                        DeleteSceneData(GetSceneData(id));
                        sceneDataDict.Remove(id);
                    }
                    if (SceneExist(id, true))
                    {
                        DeleteSceneData(GetSceneData(id, true));
                        newSceneDataDict.Remove(id);
                    }
                }

            }
            // The pending versions' URLs were added above, but URLs used by kept scenes still win
            // here.
            removeUrlList.ExceptWith(usedUrlSet);
            Debug.LogFormat("SceneDataManager.DeleteScene() removeResourceUrls= \r\n{0}", removeUrlList.EnumerableToString(true));
            DeleteUrls(removeUrlList.ToArray());

            // Without eraseTrace the scene keeps its data and only loses its user-downloaded flag.
            if (!eraseTrace)
            {
                sceneDataDict[removeSceneId].userDownloaded = false;
                SaveSceneData(sceneDataDict[removeSceneId]);
            }

            //将 dataDict 中所有数据指向 newDataDict 的数据（此时应当已经删除了 removeSceneId 的数据）
            ApplyNewDictToCurrent(removeSceneIdList.ToArray());
            ApplySceneListData();
            SaveSceneListData();
        }

        public void ClearAllSceneWatchCount()
        {
            // Only current scene versions are reset and saved.
            foreach (var data in sceneDataDict.Values)
            {
                data.ClearWatchedCount();
                SaveSceneData(data);
            }
        }

        //不同于empty的加进去，过滤掉source重叠的内容，但不过滤URL重叠的，否则video会对不上去
        public void AddMediaSourceData(params MediaSourceData[] newSources)
        {
            // Sources with id 0 are skipped, and a later source overwrites an earlier one with the
            // same id.
            foreach (var source in newSources)
            {
                if (source.id != 0)//id 不能为0
                    mediaSourceDict[source.id] = source;
            }
        }

        protected void SafeDeleteResources(string[] deleteResourceUrl)
        {
            // Kept URLs come from user-downloaded current scenes and their linked scenes only;
            // unlike DeleteScene, scenes that are merely downloading are not kept.
            HashSet<int> usedSet = new HashSet<int>();

            //遍历所有场景，统计正使用的场景，合计其引用的媒体
            foreach (var data in sceneDataDict.Values)
            {
                if (data == null)
                    continue;
                if (data.userDownloaded)
                {
                    usedSet.UnionWith(data.linkedScenes);
                    usedSet.Add(data.id);
                }
            }

            //将所有正在使用的场景引用的媒体的url，加入到已使用集合
            HashSet<string> usedUrlSet = new HashSet<string>();
            foreach (int id in usedSet)
            {
                if (SceneExist(id))
                {
                    usedUrlSet.UnionWith(GetMediaSourceUrlSet(GetSceneData(id).requiredResourcesDict).Select(x => x.url));
                }
            }

            HashSet<string> safeRemoveUrl = new HashSet<string>(deleteResourceUrl);
            safeRemoveUrl.ExceptWith(usedUrlSet);//从待删除集合排除仍在使用的url之集合
            if (safeRemoveUrl.Count > 0)
            {
                Debug.LogFormat("SceneDataManager.SaveDeleteResources() removeResourceUrls= \r\n{0}", safeRemoveUrl.EnumerableToString(true));
            }
            DeleteUrls(safeRemoveUrl.ToArray());

        }

        //传入source类型，抓取信息并删除资源文件
        protected void DeleteResources(params int[] resourceIds)
        {
            // Unknown or zero ids are only recorded and, in the editor, warned about once; every
            // URL of a known source is deleted.
            foreach (int resourceId in resourceIds)
            {
                if (resourceId == 0 || !mediaSourceDict.ContainsKey(resourceId))
                {

                    bool add = mediaSourceNotExistIdSet.Add(resourceId);
                    if (Application.isEditor && add)
                    {
                        Debug.LogWarningFormat("SceneDataManager.GetMediaSourceAllUrl() sourceId doesn't exist! id={0}", resourceId);
                    }
                }
                else
                {
                    DeleteUrls(mediaSourceDict[resourceId].GetAllUrls());
                }
            }
        }

        /// <summary>
        /// Persistence hooks implemented by subclasses; InitManager calls the load hooks once, in
        /// the order scene list, media sources, then all scene data.
        /// </summary>
        protected abstract void SaveSceneListData();
        protected abstract SceneListData LoadSceneListData();
        protected abstract void SaveMediaSourceData();
        protected abstract MediaSourceDataCollection LoadMediaSourceData();

        protected abstract void SaveSceneData(SceneDataModel sdm);

        //读取所有场景数据，和新场景数据
        protected abstract void LoadAllSceneData();

        //删除某个场景对应的本地的数据文件
        protected abstract void DeleteSceneData(SceneDataModel sdm);

        /// <summary>
        /// 删除本地对应url的媒体文件
        /// </summary>
        /// <param name="resourceUrls"></param>
        protected abstract void DeleteUrls(params string[] resourceUrls);

        /// <summary>
        /// 返回指定 SourceId 对应的媒体文件的主文件路径。
        /// </summary>
        /// <param name="sourceId">媒体(MediaSource)的id</param>
        /// <returns></returns>
        public abstract string GetMediaSourceMainFilePath(int sourceId, MediaQualityType requireQuality = MediaQualityType.raw, bool withPrefix = false);

        /// <summary>
        /// 判断 newModel 是否需要下载新的视频
        /// </summary>
        /// <param name="oldModel"></param>
        /// <param name="newModel"></param>
        /// <returns></returns>
        public bool SceneRequireNewDownload(SceneDataModel oldModel, SceneDataModel newModel)
        {
            // Returns true when the new model needs a URL the old one lacked, or links a scene the
            // old one did not link, not counting the old scene's own id. Example: old links {2}
            // and new links {2, 4} gives true, while a model that only drops URLs gives false.
            HashSet<MediaSourceUrlStruct> compareSet = new HashSet<MediaSourceUrlStruct>(GetMediaSourceUrlSet(newModel.requiredResourcesDict));
            compareSet.ExceptWith(GetMediaSourceUrlSet(oldModel.requiredResourcesDict));
            HashSet<int> exceptJsonSet = new HashSet<int>(newModel.linkedScenes);
            exceptJsonSet.ExceptWith(oldModel.linkedScenes);
            exceptJsonSet.Remove(oldModel.id);
            if (compareSet.Count <= 0 && exceptJsonSet.Count <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
