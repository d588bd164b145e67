/*
 * Shows a downloaded texture on a MeshRenderer and changes the material's texture scale when the
 * image's aspect ratio differs from the configured initial size. StartRetrieveImage fetches the
 * texture directly or through CacheManager. RetrieveTexture_Success applies it through a
 * MaterialPropertyBlock and reports success, and ClearContent restores the initial scale and
 * default color. SetInitialValue has to run before an image arrives, so the aspect comparison uses
 * the right size.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
namespace GalvaRio.Network
{
    public class StreamerMeshImage : ContentStreamerBaseComponent
    {
        #region Texture Aspect Ratio 
        [SerializeField]
        private MeshRenderer targetRenderer;

        [SerializeField]
        private ScaleType scaleType = ScaleType.FitParent;
        public enum ScaleType { None, FitParent, CropFill }

        private Vector2 initialSize = Vector2.one;

        private Vector2 initialScale = Vector2.one;

        [SerializeField]
        private Color defaultColor;

        /// <summary>
        /// Width over height of initialSize; 1 with the default (1,1).
        /// </summary>
        private float initialAspectRatio { get { return initialSize.x / initialSize.y; } }

        private Material meshMaterial;

        void Awake()
        {
            if (targetRenderer == null)
            {
                targetRenderer = gameObject.GetComponent<MeshRenderer>();
            }

            // Renderer.material gives this renderer its own material instance, so the scale
            // changes below affect only this mesh.
            meshMaterial = targetRenderer.material;
        }
        #endregion

        /// <summary>
        /// Texture and tint are set through a property block on the renderer instead of on the
        /// material.
        /// </summary>
        private void SetPropertyBlock(Color newColor, Texture2D newTex = null)
        {
            MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

            propertyBlock.SetTexture("_MainTex", newTex);
            propertyBlock.SetColor("_Color", newColor);

            targetRenderer.SetPropertyBlock(propertyBlock);
        }

        public void SetInitialValue(Vector2 newInitialSize, Vector2 newInitialScale)
        {
            initialSize = newInitialSize;
            initialScale = newInitialScale;
        }

        public void SetInitialValue(Vector2 newInitialSize, Vector2 newInitialScale, Color _defaultColor)
        {
            SetInitialValue(newInitialSize, newInitialScale);
            defaultColor = _defaultColor;
        }

        public void StartRetrieveImage(string newUrl,
    Action successCallback, Action<string> failCallback,  Dictionary<string, object> param = null)
        {
            StartRetrieveImage(newUrl, null,
                successCallback, failCallback, param);
        }

        public void StartRetrieveImage(string newUrl, string fileName, 
            Action successCallback, Action<string> failCallback,  Dictionary<string, object> param = null)
        {
            SetInitialParameter(newUrl, successCallback, failCallback);

            // A direct load is used when caching is off, the platform has no local storage or no
            // fileName is given; otherwise CacheManager loads it on useContext, or on this
            // component when none is set.
            if (noCache || ! PlatformSpec.hasLocalStorage  || string.IsNullOrEmpty(fileName))
            {    DataLoader.Create<Texture2D>(url,
             RetrieveTexture_Success, failCallback, true,                param);
            }
            else
            {
                CacheManager.RetrieveUnityObjAsync<Texture2D>(url, fileName,
                    useContext == null ? this : useContext,
                    RetrieveTexture_Success,
                    failCallback, param);
            }
        }

        private void RetrieveTexture_Success(Texture2D newTexture)
        {
            SetImage(newTexture);
            OnSuccess();
        }
        public void SetImage(Texture2D newTexture)
        {
            if (targetRenderer == null || newTexture == null)
            { return; }

            SetPropertyBlock(Color.white, newTexture);

           float targetImgAspectRatio = 1f * newTexture.width / newTexture.height;

            if (scaleType != ScaleType.None
                 && targetImgAspectRatio != initialAspectRatio)
            {
                AdjustAspect(targetImgAspectRatio);
            }
        }


        /// <summary>
        /// Only one axis of finalScale changes; the other stays 1, not initialScale. Example with
        /// initialSize (2,1), initialScale (1,1) and aspect 2: a 4:1 image gives (1,0.5) for
        /// FitParent and (2,1) for CropFill; a square image gives (0.5,1) for FitParent and (1,2)
        /// for CropFill.
        /// </summary>
        void AdjustAspect(float targetImgAspect)
        {
            if (scaleType == ScaleType.None || targetImgAspect == initialAspectRatio)
            { return; }



            Vector2 finalScale = Vector2.one;
            if (targetImgAspect > initialAspectRatio)
            {
                if (scaleType == ScaleType.FitParent)
                {
            float yBoundInit = initialSize.x / targetImgAspect;

            finalScale.y =  yBoundInit / initialSize.y * initialScale.y;
                }
                else if (scaleType == ScaleType.CropFill)
                {
                    float fillXCrop = initialSize.y * targetImgAspect;
                    finalScale.x = fillXCrop / initialSize.x * initialScale.x;
                }
            }
            else
            {
                if (scaleType == ScaleType.FitParent)
                {
            float xBoundInit = initialSize.y * targetImgAspect;
            finalScale.x = xBoundInit / initialSize.x * initialScale.x;
                }
                else if (scaleType == ScaleType.CropFill)
                {
                    float fillYCrop = initialSize.x / targetImgAspect;
                    finalScale.y = fillYCrop / initialSize.y * initialScale.y;
                }
            }

            meshMaterial.mainTextureScale = finalScale;
        }
        /// <summary>
        /// Resets the scale and shows defaultColor with no texture.
        /// </summary>
        public override void ClearContent()
        {
            meshMaterial.mainTextureScale = initialScale;
            SetPropertyBlock(defaultColor, null);
        }
    }

}
