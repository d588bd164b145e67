/*
 * Shows a flat, non-stereo image scene. It relies on the base image pipeline and passes the loaded
 * texture through unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

using GalvaRio.Network;

using PanoramaVideoDemo;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.UI;

namespace PanoramaVideoDemo.SceneImage
{
    public class Image2DSceneScript : ImageSceneScriptBase
    {
        [Header("Image2DSceneScript")]
        [SerializeField]
        private Texture2D defaultBackgroundTexture;

        /*--------------------------------------------------------*/

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Wraps the texture as the single element, because the base class uses only element 0 of
        /// the returned array.
        /// </summary>
        protected override Texture2D[] ProcessMediaImage(Texture2D loadedTexture)
        {
            return new Texture2D[1] { loadedTexture };
        }
    }
}
