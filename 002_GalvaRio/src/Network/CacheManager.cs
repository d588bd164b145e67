/*
 * Keeps the URL cache: a URL → local file list persisted as CachedList.json in
 * NetworkConstant.PATH_CACHE, and an in-memory table of objects already made from those files.
 * RetrieveUnityObjAsync tries memory, then the cached file, then downloads the URL into the cache,
 * and converts the file into a Texture2D, Sprite, AudioClip or byte[].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace GalvaRio.Network
{
    using GalvaRio.IO;

    public static class CacheManager
    {
        /// <summary>
        /// Maps URL to local file path. It is read only through fileDict, and cacheFolder records
        /// the folder the table was loaded from.
        /// </summary>
        private static Dictionary<string, string> cachedFileDict;
        private static string cacheFolder;
        /// <summary>
        /// Maps URL to the object RetrieveCoroutine made from its file. Unity objects are destroyed
        /// when their entry is removed.
        /// </summary>
        private static readonly Dictionary<string, object> memoryCache = new Dictionary<string, object>();

        /// <summary>
        /// The list of the current cache folder, read from disk on first use (and again when
        /// persistentDataPath changes).
        /// </summary>
        private static Dictionary<string, string> fileDict
        {
            get
            {
                // Reloads whenever PATH_CACHE differs from the folder last read. AddItem and
                // RemoveItems save after each change, so dropping the old table loses nothing.
                if (cachedFileDict == null || cacheFolder != NetworkConstant.PATH_CACHE)
                {
                    cacheFolder = NetworkConstant.PATH_CACHE;
                    string listPath = GalvaRioUtility.PathCombiner(cacheFolder, NetworkConstant.NAME_FILE_CACHELIST);
                    // The size check treats an empty list file as absent, and JSON "null" gives
                    // null; either way an empty table follows.
                    cachedFileDict = FileManager.ExistFile(listPath, true)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(FileManager.LoadFileText(listPath))
                        : null;
                    cachedFileDict = cachedFileDict ?? new Dictionary<string, string>();
                }
                return cachedFileDict;
            }
        }

        public static void CallForInstance()
        {
            // Reading fileDict forces the list to load here rather than on the first lookup.
            Debug.LogFormat("CacheManager: {0} cached files in {1}", fileDict.Count, cacheFolder);
        }

        private static void SaveList()
        {
            // SerializeObject(fileDict) is evaluated first and updates cacheFolder, so the path
            // built next points at the current folder. The whole table is rewritten on every call.
            FileManager.Save(JsonConvert.SerializeObject(fileDict), GalvaRioUtility.PathCombiner(cacheFolder, NetworkConstant.NAME_FILE_CACHELIST));
        }

        public static void AddItem(string url, string filePath)
        {
            if (string.IsNullOrEmpty(url))
            { return; }
            // The indexer replaces the path of a URL that is already listed.
            fileDict[url] = filePath;
            SaveList();
        }

        /// <summary>
        /// Path of the file cached for the URL, with the platform's file protocol when withPrefix
        /// is set; "" when the URL is not cached.
        /// </summary>
        public static string GetCachedFilePath(string url, bool withPrefix = false)
        {
            string path;
            if (string.IsNullOrEmpty(url) || !fileDict.TryGetValue(url, out path))
            {
                return string.Empty;
            }
            return withPrefix ? PlatformSpec.fileProtocol + path : path;
        }

        /// <summary>
        /// Deletes the cached files of the URLs and forgets them, in memory too.
        /// </summary>
        public static void RemoveItems(params string[] urls)
        {
            // Where is lazy and is checked per element after earlier removals, so a duplicate URL
            // in urls is skipped the second time. For example, ("a", "a") deletes a's file only
            // once.
            foreach (string url in urls.Where(x => !string.IsNullOrEmpty(x) && fileDict.ContainsKey(x)))
            {
                FileManager.DeleteFile(fileDict[url]);
                fileDict.Remove(url);
            }
            // The memory entries go for every given URL, including ones with no listed file.
            RemoveMemoryCache(urls);
            SaveList();
        }

        public static FileDownloader CacheUrl(string url, string fileName, MonoBehaviour context)
        {
            // RetrieveCoroutine polls the finished flag of the returned downloader.
            return FileDownloader.CreateFileDownloader(url, NetworkConstant.PATH_CACHE, fileName, context, false, true);
        }

        public static void RemoveMemoryCache(params string[] urls)
        {
            foreach (string url in urls.Where(x => x != null && memoryCache.ContainsKey(x)))
            {
                DestroyCachedObject(memoryCache[url]);
                memoryCache.Remove(url);
            }
        }

        public static void ClearAllMemoryCache(bool collectGarbage)
        {
            foreach (object cached in memoryCache.Values)
            {
                DestroyCachedObject(cached);
            }
            memoryCache.Clear();
            if (collectGarbage)
            {
                GC.Collect();
            }
        }

        private static void DestroyCachedObject(object cached)
        {
            // A byte[] or other non-Unity result is only dropped from the table.
            UnityEngine.Object unityObject = cached as UnityEngine.Object;
            if (unityObject != null)
            {
                UnityEngine.Object.Destroy(unityObject);
            }
        }

        public static void RetrieveUnityObjAsync<T>(string url, MonoBehaviour context, Action<T> successCallback,
            Action<string> errorCallback = null, Dictionary<string, object> param = null) where T : class
        {
            RetrieveUnityObjAsync<T>(url, null, context, successCallback, errorCallback, param);
        }

        public static void RetrieveUnityObjAsync<T>(string url, string fileName, MonoBehaviour context, Action<T> successCallback,
            Action<string> errorCallback = null, Dictionary<string, object> param = null) where T : class
        {
            object cached;
            // Unity's == reports a destroyed object as null, so a texture destroyed elsewhere is
            // not handed out and gets reloaded. An entry of another type (a Texture2D when a
            // Sprite is asked for) also misses.
            if (url != null && memoryCache.TryGetValue(url, out cached) && cached is T
                && !(cached is UnityEngine.Object && (UnityEngine.Object)cached == null))
            {
                // On a hit the callback runs synchronously, before this method returns; otherwise
                // it runs later from the coroutine.
                if (successCallback != null)
                { successCallback((T)cached); }
                return;
            }
            // The coroutine runs on context, so it stops if that object is destroyed or
            // deactivated.
            context.StartCoroutine(RetrieveCoroutine(url, string.IsNullOrEmpty(fileName) ? GalvaRioUtility.GetFileNameFromUrl(url, true) : fileName,
                context, successCallback, errorCallback, param));
        }

        private static IEnumerator RetrieveCoroutine<T>(string url, string fileName, MonoBehaviour context, Action<T> successCallback,
            Action<string> errorCallback, Dictionary<string, object> param) where T : class
        {
            // An unlisted URL gives "", which ExistFile rejects, so it is downloaded.
            string path = GetCachedFilePath(url);
            // A listed file that was deleted or is empty is downloaded again.
            if (!FileManager.ExistFile(path, true))
            {
                FileDownloader downloader = CacheUrl(url, fileName, context);
                while (!downloader.finished)
                {
                    yield return null;
                }
                // The path comes from the downloader itself, not from the list.
                path = downloader.success ? downloader.fullFilePath : null;
                if (path == null)
                {
                    if (errorCallback != null)
                    { errorCallback(downloader.errorMessage ?? "CacheManager: download failed. url=" + url); }
                    yield break;
                }
            }

            T result = null;
            string error = null;
            try
            {
                // ConvertData throws for unreadable images; the throw is caught here and reported
                // as a read error.
                result = DataLoader.ConvertData<T>(File.ReadAllBytes(path), path, param);
            }
            catch (Exception e)
            {
                error = string.Format("CacheManager: cached file can't be read as {0}. url={1} error={2}", typeof(T).Name, url, e.Message);
            }

            // Reporting outside the try keeps an exception thrown by errorCallback from being
            // caught and turned into a read error.
            if (error != null)
            {
                Debug.LogWarning(error);
                if (errorCallback != null)
                { errorCallback(error); }
                yield break;
            }
            // Replaces any earlier entry for the URL, even one of another type.
            memoryCache[url] = result;
            if (successCallback != null)
            { successCallback(result); }
        }
    }
}
