/*
 * Base of every loader that fetches one URL: it keeps the URL, the MonoBehaviour whose coroutines
 * drive the load, and the started / finished / success / error state that callers poll.
 */
using UnityEngine;

namespace GalvaRio.Network
{
    public abstract class ContextLoaderBase
    {
        protected ContextLoaderBase(string _url, MonoBehaviour _context)
        {
            url = _url;
            context = _context;
        }

        public string url { get; protected set; }
        public MonoBehaviour context { get; protected set; }
        public virtual bool isAsync { get; protected set; }
        public bool started { get; protected set; }
        public bool finished { get; protected set; }
        public bool success { get; protected set; }
        public string errorMessage { get; protected set; }

        /// <summary>
        /// True once an error is known, or when the load ended without success.
        /// </summary>
        public bool HasError()
        {
            return !string.IsNullOrEmpty(errorMessage) || (finished && !success);
        }

        /// <summary>
        /// Hands the load to a new context when the old one can no longer run coroutines
        /// (destroyed or inactive); a live context keeps it.
        /// </summary>
        public void ReplaceContext(MonoBehaviour newContext)
        {
            if (newContext == null || newContext == context || (context != null && context.gameObject.activeInHierarchy))
            {
                return;
            }
            context = newContext;
            ContextReplaced();
        }

        protected void SetError(string message)
        {
            Debug.LogWarningFormat("{0}: {1} url={2}", GetType().Name, message, url);
            errorMessage = message;
            started = finished = true;
            success = false;
        }

        protected abstract void StartLoad();

        protected abstract void LoadFinished();

        public abstract void CancelLoad();

        protected virtual void ContextReplaced()
        {
        }
    }
}
