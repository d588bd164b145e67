/*
 * Keeps one shared pool of inactive GameObjects, grouped by string key. AddToPooling deactivates
 * an object, parents it under poolingParent, renames it to the key and queues it.
 * RetrieveFromPooling dequeues the oldest object for a key and places it under the target parent.
 * ClearObjectPooling destroys everything queued. All state is static, so every caller shares the
 * pools, and until SetPoolingParent is called, pooled objects are parented to null, which puts
 * them at the scene root.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GalvaRio
{
    public static class ObjectPoolSystem
    {
        /// <summary>
        /// Holds one first-in, first-out queue per key; a key is created on its first add and is
        /// removed only by ClearObjectPooling.
        /// </summary>
        private static Dictionary<string, Queue<GameObject>> poolingDict;

        public static Transform poolingParent { get; private set; }

        static ObjectPoolSystem()
        {
            poolingDict = new Dictionary<string, Queue<GameObject>>();
        }

        /// <summary>
        /// Set the parent that pooled objects are kept under
        /// </summary>
        /// <param name="newParent"></param>
        public static void SetPoolingParent(Transform newParent)
        {
            poolingParent = newParent;
        }

        /// <summary>
        /// Deactivate the object and store it in the pool under the key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newGO"></param>
        public static void AddToPooling(string key, GameObject newGO)
        {
            if (!poolingDict.ContainsKey(key))
            {
                poolingDict[key] = new Queue<GameObject>();
            }

            newGO.SetActive(false);
            // Passing false keeps the object's local position, rotation and scale values, so it is
            // laid out relative to the new parent.
            newGO.transform.SetParent(poolingParent, false);
            newGO.gameObject.name = key;
            poolingDict[key].Enqueue(newGO);
        }

        /// <summary>
        /// Take an object from the pool, or null if none is pooled under the key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="localPosition"></param>
        /// <param name="targetParent"></param>
        /// <returns></returns>
        public static GameObject RetrieveFromPooling(string key, Transform targetParent, Vector3 localPosition, bool autoEnableObject = true)
        {
            if (!poolingDict.ContainsKey(key))
            {
                return null;
            }

            // A key whose queue has been emptied stays in the dictionary, so this check returns
            // null just as a missing key does.
            if (poolingDict[key].Count <= 0)
            {
                return null;
            }

            GameObject retrieveObj = poolingDict[key].Dequeue();
            retrieveObj.transform.SetParent(targetParent, false);

            if (autoEnableObject)
            {
                retrieveObj.SetActive(true);
            }
            // The local position is set after parenting, so it is relative to targetParent.
            retrieveObj.transform.localPosition = localPosition;

            return retrieveObj;
        }

        /// <summary>
        /// Returns null both when nothing is pooled and when the object has no T component. In the
        /// second case, the dequeued object stays under targetParent, enabled if requested, and is
        /// not put back in the pool.
        /// </summary>
        public static T RetrieveFromPooling<T>(string key, Transform targetParent, Vector3 localPosition, bool autoEnableObject = true) where T : Object
        {
            GameObject go = RetrieveFromPooling(key, targetParent, localPosition, autoEnableObject);

            if (go != null)
            {
                return go.GetComponent<T>();
            }
            return null;
        }

        /// <summary>
        /// Destroy all pooled objects and empty the pool
        /// </summary>
        public static void ClearObjectPooling()
        {
            // Unity's Destroy takes effect at the end of the frame, so the objects disappear then,
            // while the dictionary is emptied at once.
            foreach (KeyValuePair<string, Queue<GameObject>> kvp in poolingDict)
            {
                while (kvp.Value.Count > 0)
                {
                    GameObject go = kvp.Value.Dequeue();
                    GameObject.Destroy(go);
                }
            }

            poolingDict.Clear();
        }
    }
}
