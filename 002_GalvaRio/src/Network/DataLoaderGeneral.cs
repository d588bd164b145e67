/*
 * Loads one URL into memory with a UnityWebRequest (any method, optional body) and turns the bytes
 * into T with the given converter. The request starts on construction; the success or error
 * callback runs on the main thread when it completes.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace GalvaRio.Network
{
    /// <summary>
    /// The response bytes become T through the supplied converter; subclasses can choose another
    /// HTTP method, body and content type through the protected constructor.
    /// </summary>
    public class DataLoaderGeneral<T> : ContextLoaderBase where T : class
    {
        /// <summary>
        /// loadedByte keeps the raw response, and loadedData keeps the converted result; both stay
        /// set after the request is released.
        /// </summary>
        protected byte[] loadedByte;
        protected T loadedData;
        /// <summary>
        /// This is non-null only from a sent request until its completion or cancellation, which is
        /// what LoadFinished and CancelLoad check.
        /// </summary>
        protected UnityWebRequest request;

        private readonly string method;
        private readonly byte[] body;
        private readonly string contentType;
        private readonly Func<byte[], T> converter;
        private readonly Action<T> successCallback;
        private readonly Action<string> errorCallback;

        /// <summary>
        /// A GET with no body and no content type.
        /// </summary>
        public DataLoaderGeneral(string _url, Action<T> _successCallBack, Action<string> _errorCallback, Func<byte[], T> _converter, bool _isAsync)
            : this(_url, UnityWebRequest.kHttpVerbGET, null, null, _successCallBack, _errorCallback, _converter)
        {
        }

        protected DataLoaderGeneral(string _url, string _method, byte[] _body, string _contentType,
            Action<T> _successCallBack, Action<string> _errorCallback, Func<byte[], T> _converter)
            : base(_url, null)
        {
            method = _method;
            body = _body;
            contentType = _contentType;
            converter = _converter;
            successCallback = _successCallBack;
            errorCallback = _errorCallback;
            // This runs last because StartLoad reads the method, body, content type and callbacks
            // at once.
            StartLoad();
        }

        protected override void StartLoad()
        {
            // A second call does nothing once a request was sent; an invalid url leaves started
            // false.
            if (started)
            { return; }

            if (!GalvaRioUtility.IsUrlValid(url))
            {
                SetError("DataLoader: url not valid.");
                // For an invalid url, the error callback runs synchronously inside the
                // constructor, before the caller holds the loader.
                if (errorCallback != null)
                { errorCallback(errorMessage); }
                return;
            }

            started = true;
            // A null body attaches no upload handler, and the whole response is buffered in
            // memory.
            request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), body == null ? null : new UploadHandlerRaw(body));
            if (body != null && contentType != null)
            {
                request.SetRequestHeader("Content-Type", contentType);
            }
            // After CancelLoad, this completion finds finished set and does nothing.
            request.SendWebRequest().completed += (operation) => LoadFinished();
        }

        protected override void LoadFinished()
        {
            if (finished || request == null)
            { return; }

            if (request.isNetworkError || request.isHttpError)
            {
                errorMessage = string.Format("UnityWebRequest issue: {0}", request.error);
            }
            else
            {
                // A null buffer becomes an empty array, so the converter never gets null.
                loadedByte = request.downloadHandler.data ?? new byte[0];
                // A converter exception becomes the error message, so success is set only for a
                // value converted in full.
                try
                {
                    loadedData = converter(loadedByte);
                    success = true;
                }
                catch (Exception e)
                {
                    errorMessage = "DataLoader: data conversion failed. " + e.Message;
                }
            }
            // The request is released and finished is set before any callback runs, so a callback
            // calling CancelLoad finds nothing left to abort.
            request.Dispose();
            request = null;
            finished = true;

            if (success)
            {
                if (successCallback != null)
                { successCallback(loadedData); }
            }
            else
            {
                Debug.LogWarningFormat("DataLoader failed. url={0}\r\nerror={1}", url, errorMessage);
                if (errorCallback != null)
                { errorCallback(errorMessage); }
            }
        }

        public override void CancelLoad()
        {
            if (request != null && !finished)
            {
                request.Abort();
                request.Dispose();
                request = null;
            }
            finished = true;
        }
    }
}
