/*
 * Fetches a Texture2D for a URL, shows it in a RawImage and resizes that image's rect so the
 * picture keeps its own aspect ratio. StartRetrieveImage hands the URL to DataLoader or
 * CacheManager. Their success callback runs SetImage and then OnSuccess. The first SetImage (at
 * start or after ClearContent) records the rect's size and aspect before AdjustAspect changes one
 * side, and ClearContent later puts that recorded size back. url, noCache, useContext,
 * SetInitialParameter and OnSuccess come from ContentStreamerBaseComponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using GalvaRio;

namespace GalvaRio.Network {
    public class StreamerUIRawImage : ContentStreamerBaseComponent {
        [SerializeField]
        private RawImage targetImage;

        //If no content or failed, hide the target image by color
        [SerializeField]
        private Color defaultColor;

        [SerializeField]
        private ScaleType scaleType = ScaleType.FitParent;
        public enum ScaleType {
            ///<summary>
            ///No need to adjust, whether keep aspect or not
            ///</summary>
            None = 0,
            ///<summary>
            ///Try best to fit parent image, maintain aspect
            ///</summary>
            FitParent = 1,
            ///<summary>
            ///Try best to fill parent image, maintain aspect
            ///</summary>
            CropFill = 2
        }

        //Misc
        private Vector2 initialRectSize = Vector2.zero;
        /// <summary>
        /// Width over height of the rect as measured by the first SetImage after start or
        /// ClearContent; AdjustAspect compares the texture aspect against it.
        /// </summary>
        private float initialAspectRatio;


        void Awake() {

        }

        /// <summary>
        /// Passes a null file name, so this overload always loads through DataLoader and never
        /// through the cache.
        /// </summary>
        public void StartRetrieveImage(string newUrl, Action successCallback, Action<string> failCallback, Dictionary<string, object> param = null) {
            StartRetrieveImage(newUrl, null, successCallback, failCallback, param);
        }

        public void StartRetrieveImage(string newUrl, string fileName, Action successCallback, Action<string> failCallback, Dictionary<string, object> param = null) {
            SetInitialParameter(newUrl, successCallback, failCallback);
            // The cache is used only when caching is allowed, the platform has local storage and a
            // file name is given; PlatformSpec reports no local storage only for platforms it does
            // not recognise.
            if(noCache || !PlatformSpec.hasLocalStorage || string.IsNullOrEmpty(fileName)) {
                DataLoader.Create<Texture2D>(url, RetrieveTexture_Success, failCallback, true, param);
            } else {
                CacheManager.RetrieveUnityObjAsync<Texture2D>(url, fileName, useContext == null ? this : useContext, RetrieveTexture_Success, failCallback, param);
            }
        }

        private void RetrieveTexture_Success(Texture2D newTexture) {
            SetImage(newTexture);
            OnSuccess();
        }

        public void SetImage(Texture2D newTexture) {
            if (targetImage == null || newTexture == null)
                return;

            targetImage.color = Color.white;
            targetImage.texture = newTexture;

            // Multiplying by 1f forces float division: a 1920x1080 texture gives about 1.78.
            float newTexAspect = 1f * newTexture.width / newTexture.height;
            if (targetImage.rectTransform == null)
                return;

            // The size is measured on the first call after start or ClearContent; a later call puts
            // that size back first, so a second image loaded without ClearContent in between is
            // fitted to the original size, not the one left by the first.
            if (initialRectSize.Equals(Vector2.zero)) {
                initialRectSize = targetImage.rectTransform.rect.size;
                initialAspectRatio = 1f * targetImage.rectTransform.rect.width / targetImage.rectTransform.rect.height;
            } else {
                targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initialRectSize.x);
                targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialRectSize.y);
            }
            if (scaleType != ScaleType.None && newTexAspect != initialAspectRatio) {
                AdjustAspect(newTexAspect);
            }
        }

        private void AdjustAspect(float targetImgAspect) {
            if (scaleType == ScaleType.None || targetImgAspect == initialAspectRatio)
                return;

            // Texture wider than the rect. With a 400x400 rect and a texture aspect of 2,
            // FitParent sets the height to 400 / 2 = 200 so the whole picture fits inside.
            // CropFill sets the width to 400 * 2 = 800, so the picture covers the full height and
            // extends past the sides.
            if (targetImgAspect > initialAspectRatio) { //New Image bigger
                //Modify Height
                if (scaleType == ScaleType.FitParent) {
                    float resizeY = initialRectSize.x / targetImgAspect;
                    targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, resizeY);
                }
                //Modify Width
                else if (scaleType == ScaleType.CropFill) {
                    float resizeX = initialRectSize.y * targetImgAspect;
                    targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, resizeX);
                }
            } else {   //New Image smaller
                //Modify Height
                if (scaleType == ScaleType.CropFill) {
                    // Texture narrower than the rect: with 400x400 and aspect 0.5, CropFill makes
                    // the height 400 / 0.5 = 800.
                    float resizeY = initialRectSize.x / targetImgAspect;
                    targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, resizeY);
                }
                //Modify Width
                else if (scaleType == ScaleType.FitParent) {
                    // Same narrow case for FitParent: the width becomes 400 * 0.5 = 200 and the
                    // height stays 400.
                    float resizeX = initialRectSize.y * targetImgAspect;
                    targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, resizeX);
                }
            }
        }

        /// <summary>
        /// Hides the image with defaultColor, restores the size recorded by SetImage and forgets it,
        /// so the next image is measured against the rect as it then stands; a zero recorded size
        /// means no image was measured since, so the rect is left alone.
        /// </summary>
        public override void ClearContent() {
            targetImage.texture = null;
            targetImage.color = defaultColor;
            if (!initialRectSize.Equals(Vector2.zero)) {
                targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initialRectSize.x);
                targetImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialRectSize.y);
                initialRectSize = Vector2.zero;
            }
        }

        [ContextMenu("testfeature")]
        void ContextTestOutput() {
            Debug.LogFormat("size rects={0} {1}", targetImage.rectTransform.rect.width, targetImage.rectTransform.rect.height);
        }
    }

}
