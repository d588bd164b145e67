/*
 * Keeps a process-wide table of download sizes in megabytes, keyed by URL, so callers can learn
 * how much a set of files will cost before fetching them. Sizes come either from a preloaded
 * dictionary or from HEAD requests, whose Content-Length header is read when each request
 * finishes. The expected order is to run RequestUrlSizeCoroutine for the URLs, wait for it to
 * finish, and then call GetSize, which only reads the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using GalvaRio;

namespace GalvaRio.Network {
    public static class UrlSizeManager {
        /// <summary>
        /// Holds one status per URL; entries loaded from local data are already done and
        /// successful, so they are never requested again.
        /// </summary>
        private static Dictionary<string, UrlSizeRequestStatus> urlSizeRequestDict = new Dictionary<string, UrlSizeRequestStatus>();

        /// <summary>
        /// Overwrites any existing entry for the same URL, including one still waiting on its
        /// request.
        /// </summary>
        public static void LoadLocalUrlSize(Dictionary<string, float> urlSizeLocalDict) {
            urlSizeLocalDict.ToList().ForEach(x => {
                urlSizeRequestDict[x.Key] = new UrlSizeRequestStatus(x.Key, x.Value);
            });
            Debug.LogFormat("UrlSizeManager LoadLocalUrlSize, size from local url dictionary loaded. size are: \r\n{0}", urlSizeLocalDict.EnumerableToString(true));
        }

        ///<summary>
        ///Note. Call Request Size Coroutine first.
        ///</summary>
        public static float GetSize(params string[] urls) {
            // URLs with no entry, a pending request or a failed request add 0, so the sum counts
            // only sizes already known.
            float totalSize = 0f;
            foreach(string url in urls) {
                if(urlSizeRequestDict.ContainsKey(url))
                    totalSize += urlSizeRequestDict[url].contentSizeResultMB;
            }
            return totalSize;
        }

        public static IEnumerator RequestUrlSizeCoroutine(params string[] urls) {
            List<string> tryUrls = new List<string>(urls);

            if(tryUrls.Count <= 0)
                yield break;

            string[] urlsInThisRound = tryUrls.ToArray();
            tryUrls.Clear();

            foreach(string newUrl in urlsInThisRound) {
                // Invalid URLs get no request and, lacking an entry, are skipped by the wait
                // below.
                if(!GalvaRioUtility.IsUrlValid(newUrl))
                    continue;
                CreateSizeWebRequest(newUrl);
            }

            //With check of handle dictionary of size request. To every request
            foreach(string url in urlsInThisRound) {
                // The null check comes first because Dictionary.ContainsKey throws on a null key.
                if (url == null || !urlSizeRequestDict.ContainsKey(url))
                    continue;
                UrlSizeRequestStatus requestStatus = urlSizeRequestDict[url];
                // Polls once per frame with no time limit; it moves on only after the request's
                // completion handler sets isDone.
                while (!requestStatus.isDone) {
                    yield return null;
                }
            }

            yield return null;
        }

        /// <summary>
        /// A URL is requested again only if it has no entry or its last attempt failed; pending and
        /// successful entries are kept.
        /// </summary>
        private static void CreateSizeWebRequest(string url) {
            if (urlSizeRequestDict.ContainsKey(url)) {
                UrlSizeRequestStatus statusCache = urlSizeRequestDict[url];
                //if already started loading, return
                if (!statusCache.isDone)
                    return;
                if (statusCache.isSuccess)
                    return;
            }
            urlSizeRequestDict[url] = new UrlSizeRequestStatus(url, null, null);
        }
        public static float FileSizeLongToFloatMB(long sizeLong) {
            // Converts bytes to MB by dividing by 1024 twice: 5,242,880 bytes gives 5.0. A zero
            // result becomes 0.001, so a size that was retrieved never reads as 0.
            float value = 1f * sizeLong / 1024 / 1024; //mb
            if (value == 0f) value = 0.001f;
            return value;
        }

        public class UrlSizeRequestStatus {
            private string url;
            private UnityWebRequest request = null;
            private UnityWebRequestAsyncOperation requestOperation = null;
            public float contentSizeResultMB { get; private set; }
            public bool isDone { get; private set; }
            public bool isSuccess { get; private set; }

            public UrlSizeRequestStatus(string newUrl, float urlSize) {
                url = newUrl;
                contentSizeResultMB = urlSize;
                isDone = isSuccess = true;
            }

            private event Action successEvent;
            private event Action<string> failEvent;

            /// <summary>
            /// Sends the HEAD request at once; only headers come back, so none of the file itself
            /// is downloaded.
            /// </summary>
            public UrlSizeRequestStatus(string newUrl, Action successCallback, Action<string> failCallback) {
                this.url = newUrl;
                this.successEvent += successCallback;
                this.failEvent += failCallback;
                request = UnityWebRequest.Head(url);
                requestOperation = request.SendWebRequest();
                requestOperation.completed += RequestOperation_Completed;
                Debug.LogFormat("UrlSizeManager.UrlSizeRequestStatus.UrlSizeRequestStatus(): Ctor, url={0}", url);
            }

            private void RequestOperation_Completed(AsyncOperation obj) {
                var reqHeader = request.GetResponseHeaders();
                // Counts as success only when a Content-Length header is present and neither a
                // network nor an HTTP error was reported.
                if (reqHeader != null && reqHeader.ContainsKey("Content-Length") && !request.isNetworkError && !request.isHttpError) {
                    long contentSize = long.Parse(reqHeader["Content-Length"]);
                    contentSizeResultMB = UrlSizeManager.FileSizeLongToFloatMB(contentSize);
                    isSuccess = true;
                    Debug.LogFormat("UrlSizeManager.UrlSizeRequestStatus.RequestOperation_Completed() url size retrieve success. size mb={0}", contentSizeResultMB);
                    if (successEvent != null)
                        successEvent();

                    // Events are cleared after firing, so each callback runs at most once.
                    successEvent = null;
                } else {
                    if (reqHeader == null)
                        reqHeader = new Dictionary<string, string>();
                    Debug.LogErrorFormat("UrlSizeManager.UrlSizeRequestStatus.RequestOperation_Completed() error, \r\nheader={0}", reqHeader.EnumerableToString(false));
                    isSuccess = false;
                    if (failEvent != null)
                        failEvent("UrlSizeManager.UrlSizeRequestStatus.RequestOperation_Completed() error");

                    failEvent = null;
                }
                if(request != null)
                    request.Dispose();
                request = null;
                // isDone is set last, after the size and isSuccess are final, so code waiting on
                // it never reads a half-finished result.
                isDone = true;
            }


        }

    }

}
