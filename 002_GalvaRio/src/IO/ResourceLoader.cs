/*
 * Loads an asset from Resources as soon as it is constructed and hands it (null when missing) to
 * the callback.
 */
using System;
using UnityEngine;

namespace GalvaRio.IO
{
    public class ResourceLoader<T> where T : UnityEngine.Object
    {
        public ResourceLoader(string resourcePath, Action<T> onLoaded)
        {
            T result = Resources.Load<T>(resourcePath);
            if (result == null)
            {
                Debug.LogWarningFormat("ResourceLoader: resource not found. path={0} type={1}", resourcePath, typeof(T).Name);
            }
            if (onLoaded != null)
            {
                onLoaded(result);
            }
        }
    }
}
