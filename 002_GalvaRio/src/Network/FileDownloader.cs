/*
 * Downloads a file into a local folder through a temporary file, and keeps a static registry of
 * downloads keyed by URL. CreateFileDownloader chooses among three downloaders. It uses a finished
 * stub when the file is already cached, a local copy when the URL is mapped in the import
 * dictionary loaded by RetrieveLocalURLDict, and an online download otherwise; an unfinished
 * download for the same URL is reused. The constructor calls StartLoad, which reserves a unique
 * temp path and starts ProgressCoroutine on the context. That coroutine drives the subclass's
 * StatusUpdate, then LoadFinished moves the temp file onto fullFilePath only if progress reached
 * 100 and no error was set.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace GalvaRio.Network
{
    using GalvaRio.IO;
    using System;
    using System.Linq;
    public abstract class FileDownloader : ContextLoaderBase
    {
        /// <summary>
        /// Seconds that the download percent may stay unchanged before OnlineFileDownloader gives
        /// up, and only while ENABLE_TIME_OUT is true.
        /// </summary>
        public const int TIME_OUT_SECOND = 120;
        /// <summary>
        /// Appended to fileName to form the temp path, and appended again while that path exists,
        /// so "a.png" first tries "a.png.fishtemp", then "a.png.fishtemp.fishtemp".
        /// </summary>
        public const string TEMPFILE_SUFFIX = ".fishtemp";
        /// <summary>
        /// When true, a successful download registers url with CacheManager against fullFilePath.
        /// </summary>
        protected bool addToFileList = false;

        /// <summary>
        /// Run one step per frame by ProgressCoroutine; it must leave progress at 100 and
        /// errorMessage empty for LoadFinished to count the result as a success.
        /// </summary>
        protected abstract IEnumerator StatusUpdate();

        #region Constructor
        /// <summary>
        /// An invalid URL sets the error and returns before any field is set or StartLoad runs.
        /// StartLoad is virtual, so a subclass override runs here, before the subclass constructor
        /// body.
        /// </summary>
        protected FileDownloader(string _url, string _localPath, string _fileName, MonoBehaviour _context, bool _addToFileList = false)
            : base(_url, _context)
        {
            if (!GalvaRioUtility.IsUrlValid(_url))
            {
                SetError("FileDownloaderBase: url not valid.");
                return;
            }
            localPath = _localPath;
            fileName = _fileName;
            progress = 0;
            addToFileList = _addToFileList;
            StartLoad();
        }
        #endregion

        #region Property
        /// <summary>
        /// Always true; assignments through the setter are ignored.
        /// </summary>
        public override bool isAsync
        {
            get
            {
                return true;
            }
            protected set
            {
            }
        }

        public string localPath { get; protected set; }

        public string fileName { get; protected set; }

        public string fullFilePath
        {
            get
            {
                return Path.Combine(localPath, fileName);
            }
        }

        public string tempFilePath { get; protected set; }
        public int progress { get; protected set; }
        #endregion

        /// <summary>
        /// Guarded by started, so a repeated call does nothing. ProgressCoroutine is started before
        /// the URL check, so the coroutine still runs on failure; its LoadFinished then returns at
        /// once because finished is already set.
        /// </summary>
        protected override void StartLoad()
        {
            if (started)
            { return; }

            // Leftover temp files for this fileName are removed before a new temp path is chosen.
            ClearTempPath();
            context.StartCoroutine(ProgressCoroutine());

            if (!GalvaRioUtility.IsUrlValid(url))
            {
                errorMessage = "FileDownloaderBase: url not valid.";
                Debug.LogError("FileDownloaderBase: url is null or empty, download can't start.");
                finished = true;
                started = true;
                success = false;
                return;
            }

            tempFilePath = Path.Combine(localPath, fileName + TEMPFILE_SUFFIX);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(localPath);

            //If another download is targeting at the same file, we adjust the temp file path to avoid write conflict.
            while (FileManager.ExistFile(tempFilePath, false))
            {
                tempFilePath += TEMPFILE_SUFFIX;
            }

            started = true;
        }
        /// <summary>
        /// Deletes files in localPath matching fileName*TEMPFILE_SUFFIX, such as "a.png.fishtemp"
        /// and "a.png.fishtemp.fishtemp". A missing folder or no match leaves nothing to do.
        /// </summary>
        private void ClearTempPath()
        {
            DirectoryInfo di = new DirectoryInfo(localPath);
            if(! di.Exists)
            { return; }
            FileInfo[] fis = di.GetFiles(fileName + "*" + TEMPFILE_SUFFIX);
            if(fis == null || fis.Length <= 0 )
            { return; }

            // Finished downloaders are skipped before their tempFilePath is read, because
            // !d.finished is evaluated first.
            for (int i = 0; i < fis.Length; i++)
            {
                //Keep the temp file of another download still writing to it.
                if (!downloaders.Values.Any(d => !d.finished && Path.GetFullPath(d.tempFilePath) == fis[i].FullName))
                {
                    fis[i].Delete();
                }
            }
        }

        
        /// <summary>
        /// Starts a fresh ProgressCoroutine, with a new StatusUpdate enumerator, on the context
        /// that replaced the old one.
        /// </summary>
        protected override void ContextReplaced()
        {
            context.StartCoroutine(ProgressCoroutine());
        }

        /// <summary>
        /// Calls MoveNext on StatusUpdate directly and ignores what it yields, so any yield
        /// instruction from a subclass lasts exactly one frame. The extra null yields put a frame
        /// between construction, the status loop and LoadFinished.
        /// </summary>
        protected IEnumerator ProgressCoroutine()
        {
            yield return null;
            IEnumerator statusUpdateCoroutine = StatusUpdate();
            yield return null; 
            while (statusUpdateCoroutine.MoveNext())
            {
                yield return null;
            }
            yield return null;
            LoadFinished();
        }
        #region Callback
       
        /// <summary>
        /// Returns early when finished is already set, as after a cancel or for a stub. A missing
        /// temp file, progress below 100 or a non-empty errorMessage counts as failure and deletes
        /// the temp file. On success the old target is deleted before the temp file is moved onto
        /// fullFilePath.
        /// </summary>
        protected override void LoadFinished()
        {
            if(finished)
            {
                return;
            }

            bool downloadSuccess = true;

            if(!FileManager.ExistFile(tempFilePath,false))
            {
                Debug.LogWarningFormat("FileDownloaderBase: download async failed, downloaded file not exist. \r\nurl={0}",url);
                downloadSuccess = false;
            }
            else   if(progress < 100 || !string.IsNullOrEmpty(errorMessage))
            {
                FileManager.DeleteFile(tempFilePath);

                Debug.LogWarningFormat("FileDownloaderBase: download async failed. file has not finished downloading. \r\nurl={0}", url);
                downloadSuccess = false;
            }

            success = downloadSuccess;
            if(success)
            {
                Debug.LogFormat("FileDownloaderBase: download async finished successfully. \r\nurl={0}", url);

                FileManager.DeleteFile(fullFilePath);
                FileManager.MoveFile(tempFilePath, fullFilePath);

                if (addToFileList)
                {
                    Network.CacheManager.AddItem(url, fullFilePath);
                }
            }
            else
            {
                FileManager.DeleteFile(tempFilePath);
            }
            finished = true;
        }
        #endregion

        #region Static Functionality
        /// <summary>
        /// Every downloader created by CreateFileDownloader, keyed by URL; ClearTempPath reads it
        /// to spare temp files still being written.
        /// </summary>
        private static Dictionary<string, FileDownloader> downloaders = new Dictionary<string, FileDownloader>();

        /// <summary>
        /// Maps a URL to a file path relative to importFolder, as read from the JSON mapping file.
        /// </summary>
        private static Dictionary<string, string> urlLocalDict = new Dictionary<string, string>();
        
        private static string importFolder = string.Empty;
        /// <summary>
        /// When true, the mapping file and imported source files are deleted after use, and
        /// CreateFileDownloader drops a URL's mapping once its local copy starts.
        /// </summary>
        private static bool importDeleteSource = true;

        /// <summary>
        /// Retrieves the Import folder and read the json mapping file.
        /// </summary>
        /// <param name="_importFolder">Import folder.</param>
        /// <param name="dictFileName">Mapping file name.</param>
        /// <param name="_deleteSource">if set to <c>true</c> [delete source].</param>
        public static void RetrieveLocalURLDict(string _importFolder, string dictFileName, bool _deleteSource = true)
        {
            importFolder = _importFolder;
            importDeleteSource = _deleteSource;
            // The mapping is read only if the file exists; otherwise urlLocalDict keeps its
            // previous content.
            string dictFilePath = GalvaRioUtility.PathCombiner(new string[] { _importFolder, dictFileName });
            if (FileManager.ExistFile(dictFilePath, true))
            {
                Debug.Log("FileDownloadManager: local import url mapping found, will be imported.");
                string mapJson = FileManager.LoadFileText(dictFilePath);
                urlLocalDict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(mapJson);

                if (_deleteSource)
                {
                    FileManager.DeleteFile(dictFilePath);
                }

                // Each mapped file's length on disk is converted to MB and handed to
                // UrlSizeManager.
                Dictionary<string, float> urlFileSizeDict = new Dictionary<string, float>();
                foreach (string key in urlLocalDict.Keys)
                {
                    urlFileSizeDict.Add(key, Network.UrlSizeManager.FileSizeLongToFloatMB(new FileInfo(GetLocalURLFilePath(key, false)).Length));
                }

                Network.UrlSizeManager.LoadLocalUrlSize(urlFileSizeDict);
            }
            else
            {
                Debug.LogFormat("FileDownloadManager: local import path not found. path={0}", dictFilePath);
            }
        }

        /// <summary>
        /// Gets the name of the local file.
        /// </summary>
        /// <returns>The local file name.</returns>
        /// <param name="url">URL.</param>
        /// <param name="withPrefix">if set to <c>true</c> it is file path instead of file name.</param>
        public static string GetLocalURLFilePath(string url, bool withPrefix = false)
        {
            // Returns empty when the URL is unknown or no import folder was set, for example after
            // GetImportPath returned empty.
            if (string.IsNullOrEmpty(url) || !urlLocalDict.ContainsKey(url) || string.IsNullOrEmpty(importFolder))
            {
                return string.Empty;
            }

            string path = GalvaRioUtility.PathCombiner(new string[] { importFolder, urlLocalDict[url] });

            if (withPrefix)
            {
                path = PlatformSpec.fileProtocol + path;
            }

            return path;
        }
        #endregion
        #region Cancel
        /// <summary>
        /// Read by OnlineFileDownloader; while false, a stalled download keeps waiting until the
        /// request is done instead of failing after TIME_OUT_SECOND.
        /// </summary>
        public static bool ENABLE_TIME_OUT = false;
        #endregion

        #region Static
        /// <summary>
        /// True only when every non-null URL has a non-empty file at its CacheManager path; an
        /// empty sequence gives true. A zero-byte cached file is removed from the cache list and
        /// makes the result false, so the next CreateFileDownloader fetches it again.
        /// </summary>
        public static bool AreFilesDownloaded(IEnumerable<string> urls)
        {
            if (urls.Count() <= 0)
            { return true; }
            foreach (string _url in urls)
            {
                if (_url == null)
                { continue; }

                string cachedFilePath = CacheManager.GetCachedFilePath(_url, false);
                if (!FileManager.ExistFile(cachedFilePath, false))
                        {
                            return false;
                        }
                if (FileManager.GetFileSize(cachedFilePath) == 0)
                {
                    CacheManager.RemoveItems(_url);
                    return false;
                }
            }
            return true;
        }

        public static bool AreFilesDownloaded(params string[] urls)
        {
            return AreFilesDownloaded(new List<string>(urls));
        }

        /// <summary>
        /// Creates the file downloader.
        /// </summary>
        /// <returns>The file downloader.</returns>
        /// <param name="url">URL.</param>
        /// <param name="localPath">Local path.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="context">Context.</param>
        /// <param name="forceRedownload">if set to <c>true</c> [force redownload].</param>
        /// <param name="addToFileList">if set to <c>true</c> [add to file list].</param>
        /// <returns>The file downloader.</returns>
        public static FileDownloader CreateFileDownloader(string url,
            string localPath,string fileName, MonoBehaviour context, bool forceRedownload = false, bool addToFileList = true)
        {
            // url must not be null, since it is a dictionary key. An unfinished download for the
            // URL is reused and moved to the new context unless forceRedownload; otherwise the old
            // one is cancelled and replaced.
            if (downloaders.ContainsKey(url))
            {
                if (!forceRedownload && !downloaders[url].finished)
                {
                    downloaders[url].ReplaceContext(context);
                    return downloaders[url];
                }
                else
                {
                    downloaders[url].CancelLoad();
                    downloaders.Remove(url);
                }
            }

            FileDownloader fd = null;
            // Already cached and not forced: a stub that reports success at once, whose path
            // points at the cache folder rather than localPath.
            if (AreFilesDownloaded(new string[]{url}) && !forceRedownload)
            {
                fd = new FileDownloaderFinishStub(url, NetworkConstant.PATH_CACHE, fileName, context);
            }
            else  if (urlLocalDict.ContainsKey(url))
            {
                fd = new LocalFileDownloader(context,
                        GetLocalURLFilePath(url, false),
                        localPath, url,
                        fileName, 
                        importDeleteSource,
                        addToFileList
                        );
                // With importDeleteSource the copy deletes its source file, so the mapping is
                // removed to keep later calls from pointing at it.
                if (importDeleteSource)
                {
                    urlLocalDict.Remove(url);
                }
            }
            else
            {
                fd = new OnlineFileDownloader(url, localPath, fileName, context, addToFileList);
            }

            // Stubs are registered too, so a later call for this URL finds a finished entry and
            // replaces it.
            downloaders[url] = fd;
            return fd;
        }

        /// <summary>
        /// Cancels the download based on url.
        /// </summary>
        /// <param name="url">URL.</param>
        public static void CancelDownload(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // An unfinished download is cancelled, and the entry is removed whether or not it had
            // finished.
            if (downloaders.ContainsKey(url))
            {
                if (! downloaders[url].finished)
                {
                    Debug.LogFormat("Download cancelled, url={0}", url);
                    downloaders[url].CancelLoad();
                }
                downloaders.Remove(url);
            }
        }

        /// <summary>
        /// Stops all download.
        /// </summary>
        public static void StopAllDownload()
        {
            Debug.Log("StopAllDownload all download should be stopped.");
            // Cancelled downloaders stay in the registry until CancelDownload or
            // CreateFileDownloader removes them.
            foreach (FileDownloader downloader in downloaders.Values)
            {
                if (downloader != null && !downloader.finished)
                {
                    downloader.CancelLoad();
                }
            }
        }

        /// <summary>
        /// Clear empty file genreated by prvious unfinished download.
        /// </summary>
        /// <param name="paths">Local Paths.</param>
        public static void ClearDownloadCache(params string[] paths)
        {
            // Unlike ClearTempPath, deletes every top-level file ending in TEMPFILE_SUFFIX in each
            // folder, including temp files of downloads still running; null or missing folders are
            // skipped.
            if (paths == null || paths.Length <= 0)
            {
                return;
            }
            foreach (string path in paths)
            {
                if (path == null|| ! Directory.Exists(path))
                {
                    continue;
                }
                string[] filePaths = Directory.GetFiles(path);
                foreach (string filePath in filePaths)
                {
                    if(filePath.EndsWith(TEMPFILE_SUFFIX))
                    {
                        FileManager.DeleteFile(filePath);
                    }
                }
            }
        }
        #endregion
    }
}
