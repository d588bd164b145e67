/*
 * Plays stereo video. The isStereo override reports true. After the base mesh load, the mesh's
 * main renderer goes to the stereo material updater. After the base media load, the player is told
 * the content is stereo, with the source's stereo type. When no scene is set, the error is logged
 * and the top-bottom layout is used.
 */
using UnityEngine;

using UnityEngine.UI;

using RenderHeads.Media.AVProVideo;

using PanoramaVideoDemo.SceneImage;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.SceneVideo
{
    public class StereoVideoSceneScript : VideoSceneScriptBase
    {
        [Header("StereoVideoSceneScript")]
        [SerializeField]
        protected UpdateStereoMaterial stereoUpdater;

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
            // initiate
            InitStereoScene();
        }

        protected override void LoadMediaMesh()
        {
            base.LoadMediaMesh();
            // Runs after the base mesh load, so the updater gets the renderer of the mesh just
            // loaded.
            stereoUpdater._renderer = meshController.GetMainRenderer();
        }

        private void InitStereoScene()
        {
            // Kept when usedScene is null, in which case the error is logged.
            MediaStereoType stereoType = MediaStereoType.topBottom;
            if (usedScene == null)
            {
                Debug.LogError("StereoVideoSceneScript.InitStereoScene(): usedMedia is null, it's not set???");
            }
            else
            {
                stereoType = usedMediaSource.stereoType;
            }
            // Runs after base.LoadSceneMedia in LoadSceneMedia.
            player.SetStereoContent(true, stereoType);
        }
    }
}
