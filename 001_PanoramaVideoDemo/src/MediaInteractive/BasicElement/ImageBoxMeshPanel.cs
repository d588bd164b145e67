/*
 * A mesh content box that shows a streamed image. On Awake it sets up the image streamer with the
 * panel's current quad size, and StreamImageFromUrl hands the URL to that streamer.
 */
using GalvaRio.Network;
using PanoramaVideoDemo.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class ImageBoxMeshPanel : ContentRoundMeshBoxBase
    {
        [Header("ImageBoxMeshPanel")]
        [SerializeField]
        private MeshRenderer meshRenderer;
        [SerializeField]
        private StreamerMeshImage imageStreamer;

        protected override void Awake()
        {
            base.Awake();

            // Uses the bottom panel's quadSize as it stands at Awake.
            imageStreamer.SetInitialValue(bottomPanel.quadSize, Vector2.one);
        }

        public override void ResetValue()
        {
            base.ResetValue();
            imageStreamer.ClearContent();
        }

        /// <summary>
        /// The lambdas let callers pass null callbacks. A null context keeps the streamer's
        /// previous context.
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
                (errorStr) => { if (failCallback != null) failCallback(errorStr); });
        }
    }
}
