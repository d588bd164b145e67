/*
 * Base of the components that fetch a URL and show its content. It keeps the URL, the cache
 * switch, the MonoBehaviour whose coroutines run the load, and the caller's callbacks.
 */
using System;
using UnityEngine;

namespace GalvaRio.Network
{
    public abstract class ContentStreamerBaseComponent : MonoBehaviour
    {
        /// <summary>
        /// When set, content is always fetched from the URL and never through the cache.
        /// </summary>
        [SerializeField]
        protected bool noCache = false;

        protected string url;
        protected MonoBehaviour useContext;

        private Action successCallback;
        private Action<string> failCallback;

        /// <summary>
        /// Runs the loads on another MonoBehaviour, so they go on while this one is inactive.
        /// </summary>
        public void SetContext(MonoBehaviour context)
        {
            useContext = context;
        }

        protected void SetInitialParameter(string newUrl, Action newSuccessCallback, Action<string> newFailCallback)
        {
            url = newUrl;
            successCallback = newSuccessCallback;
            failCallback = newFailCallback;
        }

        protected void OnSuccess()
        {
            if (successCallback != null)
            { successCallback(); }
        }

        protected void OnFail(string error)
        {
            Debug.LogWarningFormat("{0}: content can't be retrieved. url={1}\r\nerror={2}", GetType().Name, url, error);
            if (failCallback != null)
            { failCallback(error); }
        }

        public abstract void ClearContent();
    }
}
