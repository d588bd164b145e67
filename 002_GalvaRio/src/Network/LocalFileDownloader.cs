/*
 * Copies a local file into the download folder as if downloading it, with url holding the source
 * path. StartLoad records the source length. StatusUpdate then copies one 1 MiB chunk per frame
 * into the temp file, sets progress from the bytes copied, and may delete the source afterwards.
 * The base LoadFinished moves the temp file into place, and this class then registers the separate
 * web URL with CacheManager.
 */
using System.Collections;
using System.IO;

using UnityEngine;
namespace GalvaRio.Network
{
    using System;
    using GalvaRio.IO;

    public class LocalFileDownloader : FileDownloader
    {
        #region Members
        private byte[] fileCopyCache;

        private bool deleteSource = false;
        private long totalLength = 0;
        private long completeLength = 0;

        private FileStream destStream;
        private FileStream sourceStream;

        private string webURL = string.Empty;
        private bool addWebUrlToFileList = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The source path goes to the base as url, and addToFileList is not passed on, so the base
        /// never registers the local path; the web URL is registered instead.
        /// </summary>
        public LocalFileDownloader(MonoBehaviour context, string _localSourceFilePath, string _localTargetFolderPath,
            string _webURL, string _fileName,  bool _deleteSourceFile, bool _addToFileList = false) :
            base(_localSourceFilePath, _localTargetFolderPath, _fileName, context)
        {
            this.fileCopyCache = new byte[1024 * 1024];
            this.deleteSource = _deleteSourceFile;
            if (GalvaRioUtility.IsUrlValid(_webURL))
            {
                this.webURL = _webURL.Trim();
            }
            else
            {
                webURL = string.Empty;
            }


            addWebUrlToFileList = _addToFileList;
        }
        #endregion
        
        /// <summary>
        /// Runs from the base constructor, before the constructor body above; a failed URL check
        /// leaves finished set and skips reading the length.
        /// </summary>
        protected override void StartLoad()
        {
            base.StartLoad();
            if(finished)
            { return; }

            totalLength = new FileInfo(url).Length;
            completeLength = 0;
        }

        /// <summary>
        /// Closes both streams and deletes the temp file; finished is not changed here.
        /// </summary>
        public override void CancelLoad()
        {
            if(destStream != null)
            {destStream.Dispose(); }
            if(sourceStream!= null)
            { sourceStream.Dispose(); }
            FileManager.DeleteFile(tempFilePath);
        }

        protected override IEnumerator StatusUpdate()
        {
            yield return null;
            bool canContinue = true;

            FileManager.DeleteFile(tempFilePath);

            yield return null;
            FileInfo fi = new FileInfo(tempFilePath);
            fi.Directory.Create();

            yield return null;
            sourceStream = File.OpenRead(url);
            destStream = File.Create(tempFilePath);      

            while (canContinue)
            {
                canContinue = CopyNext(sourceStream, destStream);
                // Example: a 3.5 MiB source gives 28, 57, 85 and 100 after successive chunks.
                progress = (int)((1f* completeLength / totalLength) * 100);
                yield return null;
            }
            progress = 100;

            destStream.Flush();
            destStream.Dispose();
            sourceStream.Dispose();

            if (deleteSource)
            {
                FileManager.DeleteFile(url);
            }
            yield return null;
        }

        private bool CopyNext(FileStream sourceStream, FileStream destStream)
        {
            int fileRead = sourceStream.Read(fileCopyCache, 0, fileCopyCache.Length);

            if (fileRead == 0)
            {
                return false;
            }

            destStream.Write(fileCopyCache, 0, fileRead);
            fileCopyCache.Initialize();

            completeLength += fileRead; //长度进度

            return true;
        }

        protected override void LoadFinished()
        {
            base.LoadFinished();

            if(addWebUrlToFileList
&& success)
           {
                CacheManager.AddItem(webURL, fullFilePath);
            }
        }
    }
}
