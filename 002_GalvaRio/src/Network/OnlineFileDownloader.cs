/*
 * Downloads a URL straight into the temp file with a UnityWebRequest and a DownloadHandlerFile.
 * StartLoad sends the request, and StatusUpdate polls its progress each frame and applies the
 * optional stall timeout. It turns timeouts and HTTP or network errors into errorMessage and
 * disposes the request, after which the base LoadFinished keeps or deletes the temp file.
 * CancelLoad aborts the request and marks the download finished.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

namespace GalvaRio.Network
{
    using GalvaRio.IO;

    internal class OnlineFileDownloader : FileDownloader
    {
        #region Constructor
        public OnlineFileDownloader(string _url,
            string _localPath, string _fileName, MonoBehaviour context, bool _addToFileList = false) :
            base(_url, _localPath, _fileName, context, _addToFileList)
        { }
        #endregion

        /// <summary>
        /// Returns when no request exists, as after disposal. Setting finished makes the pending
        /// LoadFinished return without touching files.
        /// </summary>
        public override void CancelLoad()
        {
            if(client == null)
            { return; }
            if(! finished)
            {
                client.Abort();
           }
            DisposeResource();
            finished = true;
            FileManager.DeleteFile(tempFilePath);
        }
        /// <summary>
        /// The initializer runs before the base constructor, so the request that StartLoad creates
        /// during base construction is not overwritten.
        /// </summary>
        UnityWebRequest client = null ;
        AsyncOperation operation;
        protected override void StartLoad()
        {
            base.StartLoad();
            if (finished)
            { return; }

            // The handler writes to tempFilePath; removeFileOnAbort drops the partial file when
            // the request is aborted.
            DownloadHandlerFile downloadHandlerFile = new DownloadHandlerFile(tempFilePath);
            downloadHandlerFile.removeFileOnAbort = true;
            client = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, downloadHandlerFile, null);

            operation = client.SendWebRequest();

            operation.completed += Client_DownloadFinished;
        }

        #region Status Update
        protected override IEnumerator StatusUpdate()
        {
            bool isTimeOut = false;

            // client becomes null once CancelLoad has disposed it, which ends the loop and is
            // reported below as an aborted download.
            while (client != null && !client.isDone)
            {
                Client_DownloadProgressChanged(operation.progress);
                // On timeout the loop is left without aborting; the request is disposed at the
                // end.
                if (timeOutCounting > TIME_OUT_SECOND && ENABLE_TIME_OUT)
                {
                    isTimeOut = true;
                    break;
                }
                yield return null;
            }
            yield return null;

            if (isTimeOut)
            {
                Debug.LogErrorFormat("OnlineFileDownloader failed. url={0}\r\nerror= wait time out.", url);
                errorMessage = "UnityWebRequest issue: download onhold timeout.";
            }
            else if (client == null)
            {
                Debug.LogErrorFormat("OnlineFileDownloader failed. url={0}\r\nerror= client is deleted.", url);
                errorMessage = "UnityWebRequest issue: client is deleted, download is aborted.";
            }
            else if (client.isHttpError || client.isNetworkError)
            {
                Debug.LogErrorFormat("OnlineFileDownloader failed. url={0}\r\nerror={1}", url,client.error);
                errorMessage = string.Format("UnityWebRequest issue: {0}",client.error);
            }
            else if (progress < 100)
            {
                // No error was reported but the completed callback did not raise progress, so
                // completion is taken from isDone and progress is forced to 100.
                Debug.LogWarning("OnlineFileDownloader successful unknown. Client_DownloadFinished not called?");
                progress = 100;
            }

            yield return null;
            DisposeResource();
            yield return null;
        }

        private int lastProgress;
        private float timeOutCounting = 0f;
       
        /// <summary>
        /// Converts 0..1 progress to a truncated percent; the stall timer grows while that percent
        /// stays the same, so 0.504 and 0.509 both count as 50 and as no change. lastProgress
        /// starts at 0, so a download stuck at 0% also times out.
        /// </summary>
        private void Client_DownloadProgressChanged(float prog)
        {
            progress = (int)(prog * 100);
            if (lastProgress == progress)
            {
                timeOutCounting += Time.deltaTime;
            }
            else
            {
                timeOutCounting = 0;
                lastProgress = progress;
            }
        }
        private void Client_DownloadFinished(AsyncOperation obj)
        {
            if (client != null && !client.isHttpError && !client.isNetworkError)
                progress = 100;
        }

        /// <summary>
        /// Disposes the resource.
        /// </summary>
        private void DisposeResource()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }
#endregion
    }
}
