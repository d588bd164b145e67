/*
 * Shows a stereo still image. The isStereo override reports true. After the base load, the mesh's
 * main renderer goes to the stereo material setter, which is then configured with the media
 * source's stereo type. Loaded textures are switched to repeat wrapping before the base class
 * applies them.
 */
using UnityEngine;

using UnityEngine.UI;

using GalvaRio;

using RenderHeads.Media.AVProVideo;
using PanoramaVideoDemo.MediaInteractive;
using PanoramaVideoDemo.Playback;

namespace PanoramaVideoDemo.SceneImage
{
    public class Image3DSceneScript : ImageSceneScriptBase
    {
        [Header("Image3DSceneScript")]

        [SerializeField]
        private AVProStereoMaterialSetter stereoMatSetter;

        /*--------------------------------------------------------*/

        protected override bool isStereo
        {
            get
            {
                return true;
            }
        }

        protected override void LoadSceneMedia()
        {
            base.LoadSceneMedia();
            /*----------------------------------------*/
            if (stereoMatSetter != null)
            {
                // Nothing stereo-specific is set up when no setter is assigned in the inspector.
                // The renderer is handed over before SetupStereo is called with the source's
                // stereo type.
                stereoMatSetter.SetMeshRenderer(meshController.GetMainRenderer());
                stereoMatSetter.SetupStereo(usedMediaSource.stereoType);
            }
        }

        protected override Texture2D[] ProcessMediaImage(Texture2D loadedTexture)
        {
            // Repeat wrapping makes texture coordinates outside 0..1 tile instead of clamping. The
            // scale and offset set in the base LoadMediaMesh produce such coordinates for
            // partial-angle images.
            loadedTexture.wrapMode = TextureWrapMode.Repeat;
            loadedTexture.Apply();
            return new Texture2D[1] { loadedTexture};
        }
    }
}
