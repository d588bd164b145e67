/*
 * Holds a ScriptableObject that pairs string keys with prefab GameObjects by list position, loaded
 * once into a static instance. Lookups find a key's index in keys and use the element at that same
 * index. They return null when the asset isn't loaded yet, when the key is absent or when elements
 * is shorter than keys.
 */
using System;
using System.Collections.Generic;
using GalvaRio.IO;
using UnityEngine;

namespace PanoramaVideoDemo
{
    /// <summary>
    /// 场景功能用的，object(not file based) asset储存处
    /// </summary>
    [CreateAssetMenu(fileName = "FeatureAssetCollection", menuName = "Player360/AppFeatureAsset")]
    public class AppFeatureAsset : ScriptableObject
    {
        private const string RESOURCE_SUB_PATH = "FeatureAssetCollection";

        /// <summary>
        /// Stays null until the loader's callback assigns it, so every lookup made before then
        /// returns null.
        /// </summary>
        public static AppFeatureAsset instance;

        [SerializeField] private List<string> keys;
        [SerializeField] private GameObject[] elements;

        public static void Load()
        {
            if (instance == null)
            {
                // A load only starts while instance is null; the delegate is what fills instance.
                new ResourceLoader<AppFeatureAsset>(RESOURCE_SUB_PATH, delegate (AppFeatureAsset result) { instance = result; });
            }
        }

        public static T GetPrefabInstance<T>(string requestKey) where T : UnityEngine.Object
        {
            if (instance == null)
                return null;
            if (!instance.keys.Contains(requestKey))
                return null;
            // IndexOf returns the first match, so if a key is listed twice the later entry is
            // never reached.
            var index = instance.keys.IndexOf(requestKey);
            if (instance.elements.Length <= index)
                return null;
            // GetComponent runs on the stored prefab itself, not on a clone, and gives null if the
            // prefab lacks T.
            return instance.elements[index].GetComponent<T>();
        }

        public static T CreateObjectInstance<T>(string requestKey, Transform parent = null, Vector3 position = default(Vector3), string objectName = "") where T : UnityEngine.Object
        {
            if (instance == null)
                return null;
            if (!instance.keys.Contains(requestKey))
                return null;
            var index = instance.keys.IndexOf(requestKey);
            if (instance.elements.Length <= index)
                return null;
            // The prefab is checked for T first, so nothing is instantiated when the component is
            // missing.
            if (instance.elements[index].GetComponent<T>() == null)
                return null;

            // The clone is placed at the given position with identity rotation and parented to
            // parent when one is passed.
            var data = UnityEngine.Object.Instantiate(instance.elements[index], position, Quaternion.identity, parent);

            if (!string.IsNullOrEmpty(objectName))
                data.name = objectName;
            return data.GetComponent<T>();
        }
    }
}// end namespace
