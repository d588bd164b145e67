/*
 * Plays a scene whose content is a prefab from an asset bundle rather than a video. It loads the
 * bundle from the local media path and instantiates the prefab named in the scene's custom data,
 * at the position parsed from that data. When the scene closes, the bundle is unloaded together
 * with its objects. No media mesh is loaded, and interactions use a still processor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.SceneUnity
{
    /// <summary>
    /// Unity game object is about to plays here.
    /// </summary>
    public class UnitySceneScriptBase : MediaSceneScriptBase
    {
        protected AssetBundle myLoadedAssetBundle;

        protected override bool shouldFilePathWithPrefix { get { return false; } }

        protected override void LoadMediaMesh()
        {
        }

        protected override void LoadSceneMedia()
        {
            StartCoroutine(LoadMainGObjectCoroutine());
        }

        protected IEnumerator LoadMainGObjectCoroutine()
        {
            // Kept raised while the bundle loads and the prefab is placed.
            loadingCount++;

            yield return null;

            myLoadedAssetBundle = AssetBundle.LoadFromFile(mediaFileLocalPath);

            if (myLoadedAssetBundle == null)
            {
                Debug.Log("UnitySceneScriptBase.LoadMainGObjectCoroutine() Failed to load AssetBundle!");
                loadingCount--;
                yield break;
            }

            GameObject prefab = myLoadedAssetBundle.LoadAsset<GameObject>(usedScene.customData["MainObjName"]);

            Vector3 pos = AppUtility.ParseVector3(usedScene.customData["InstantiatePosition"]);

            if (prefab != null)
                Instantiate(prefab, pos, Quaternion.identity);

            yield return null;

            loadingCount--;
        }

        protected override void LoadMediaInteraction_InitManager()
        {
            mediaInteractiveManager.CreateProcessor(MediaInteractive.MIProcessorType.still, timeRef);
        }

        public override void CloseCurrentScene()
        {
            if (myLoadedAssetBundle != null)
            {
                // Unload(true) also destroys the objects that were loaded from the bundle.
                myLoadedAssetBundle.Unload(true);
            }
            base.CloseCurrentScene();
        }
    }
}
