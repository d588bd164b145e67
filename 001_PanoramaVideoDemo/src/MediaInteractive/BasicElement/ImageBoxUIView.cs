/*
 * A UI-canvas box that shows a streamed RawImage. Once a texture is present, its height follows
 * the texture's aspect ratio; until then it uses the 16:9 default size.
 */
using GalvaRio.Network;
using PanoramaVideoDemo.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class ImageBoxUIView : BaseBoxUIView
    {
        [Header("ImageBoxUIView")]
        [SerializeField]
        private RawImage image;
        [SerializeField]
        private StreamerUIRawImage imageStreamer;

        public override void ResetValue()
        {
            base.ResetValue();

            image.texture = null;
            // Makes the emptied image invisible rather than showing a blank tile.
            image.color = AppConstant.COLOR_TRANSPARENT;
        }

        /// <summary>
        /// Null callbacks are allowed. A null context keeps the streamer's previous context.
        /// </summary>
        public void StreamImageFromUrl(string url, string fileName, Action successCallback, Action<string> failCallback, MonoBehaviour context)
        {
            if (context != null)
            {
                imageStreamer.SetContext(context);
            }
            imageStreamer.StartRetrieveImage(
                url,
                fileName,
                () => { if (successCallback != null) successCallback(); },
                (errorStr)=> { if (failCallback != null) failCallback(errorStr); });
        }

        /// <summary>
        /// Keeps the texture's aspect. For example, width 800 with a 1024x512 texture gives
        /// 800*512/1024 = 400. Multiplying before dividing keeps integer truncation small.
        /// </summary>
        public override void SetBoxSize(int sizeX)
        {
            if (image.texture == null)
            {
                // default size
                base.SetBoxSize(sizeX);
            }
            else
            {
                if (boxRectTransform != null)
                {
                    boxRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeX);
                    boxRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeX * image.texture.height / image.texture.width);
                }
            }
        }
    }
}
