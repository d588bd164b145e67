/*
 * Loads a still image into a media scene. LoadSceneMedia starts a coroutine that raises
 * loadingCount, waits two frames, then asks CacheManager for the texture. The success callback
 * runs the subclass's ProcessMediaImage and sends its first element to SetImage; the failure
 * callback sends null. SetImage rejects null or oversized textures with error 510, otherwise hands
 * the texture and its pixel size to the mesh controller. Either way it lowers loadingCount one
 * frame later, so each load raises and lowers the counter once. LoadMediaMesh narrows the texture
 * mapping for images that cover less than the full sphere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using RenderHeads.Media.AVProVideo;

using GalvaRio;
using GalvaRio.Network;

using PanoramaVideoDemo;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.SceneImage
{
    public abstract class ImageSceneScriptBase : MediaSceneScriptBase
    {
        /// <summary>
        /// Implementations must return at least one texture; only index 0 is used.
        /// </summary>
        protected abstract Texture2D[] ProcessMediaImage(Texture2D loadedTexture);

        #region override Media script method

        protected override void LoadMediaMesh()
        {
            base.LoadMediaMesh();
            // Without view parameters the material keeps its default scale and offset.
            if (usedMediaSource.viewParameter != null && usedMediaSource.viewParameter.Count > 0)
            {
                string x_key = MediaViewTypeParameter.xAngle.ToString();
                string y_key = MediaViewTypeParameter.yAngle.ToString();
                float x_angle = 360;
                // float.TryParse writes 0 on failure, so the default is restored; a missing key
                // also leaves the full-circle default.
                if (usedMediaSource.viewParameter.ContainsKey(x_key) && !float.TryParse(usedMediaSource.viewParameter[x_key], out x_angle))
                    x_angle = 360;
                float y_angle = 180;
                if (usedMediaSource.viewParameter.ContainsKey(y_key) && !float.TryParse(usedMediaSource.viewParameter[y_key], out y_angle))
                    y_angle = 180;
                // With the defaults 360 and 180, both scales are 1 and both offsets 0, so the
                // whole texture spans the mesh.
                float scaleX = 360 / x_angle;
                float scaleY = 180 / y_angle;

                // Example: xAngle = 180 gives scaleX = 2 and alignX = 0.5. The offset is then
                // -0.5, so u runs from -0.5 to 1.5 and the image's 0..1 range sits in the central
                // half.
                float alignX = (scaleX - 1) / 2;
                float alignY = (scaleY - 1) / 2;

                meshController.GetMainRenderer().material.mainTextureScale = new Vector2(scaleX, scaleY);
                meshController.GetMainRenderer().material.mainTextureOffset = new Vector2(-alignX, -alignY);
            }
        }

        protected override void LoadSceneMedia()
        {
            StartCoroutine(LoadMediaImageCoroutine());
        }

        protected IEnumerator LoadMediaImageCoroutine()
        {
            // Paired with the decrement in SetImageFinished, which runs on both the success and
            // the failure path.
            loadingCount++;
            yield return null;
            yield return null;//let others load first
            // The dictionary supplies filter mode, anisotropic level and mipmap settings for the
            // retrieved texture, keyed by string.
            CacheManager.RetrieveUnityObjAsync<Texture2D>(mediaFileUrl.url, mediaFileUrl.fileName, this, LoadMediaImage_Success, LoadMediaImage_Fail, new Dictionary<string, object>() {{ "FilterMode" , FilterMode.Bilinear}, {"AnisoLevel", 4}, {"EnableMipmap", false} });
        }

        protected void LoadMediaImage_Success(Texture2D loadedTexture)
        {
            SetImage(ProcessMediaImage(loadedTexture)[0]);
        }

        protected void LoadMediaImage_Fail(string msg)
        {
            // Null routes into SetImage's error branch, so the error is reported and loadingCount
            // is still lowered.
            SetImage(null);
        }
        #endregion

        #region override interaction methods
        protected override void LoadMediaInteraction_InitManager()
        {
            // Still images get a still interaction processor driven by timeRef.
            mediaInteractiveManager.CreateProcessor(MIProcessorType.still, timeRef);
        }
        #endregion //override interaction methods

        #region utility
        protected void SetImage(Texture2D imageMain, params Texture2D[] imageSubArray)
        {
            bool _isOK = true;
            if (imageMain != null)
            {
                // A texture wider or taller than the device's maximum texture size is treated as
                // unshowable.
                if (imageMain.width > SystemInfo.maxTextureSize || imageMain.height > SystemInfo.maxTextureSize)
                {
                    _isOK = false;
                }
            }
            else
            {
                _isOK = false;
            }

            if (_isOK)
            {
                meshController.SetMediaRendererTexture(imageMain);
                meshController.SetMediaMeshParameter(new Vector2(imageMain.width, imageMain.height));
            }
            else
            {
                ErrorCallback(510, LocalizeReader.GetString("Error_Image_NotPlayable"), "ImageSceneScriptBase.SetImage(): image can't be show. Scene id=" + usedScene.id + "\r\n url=" + mediaFileUrl, string.Empty);
            }

            // Runs in both branches so the loading counter stays balanced.
            StartCoroutine(SetImageFinished());
        }

        protected IEnumerator SetImageFinished()
        {
            // One frame passes before the counter drops, letting the texture assignment settle
            // first.
            yield return null;
            loadingCount--;
        }
        #endregion
    }
}
