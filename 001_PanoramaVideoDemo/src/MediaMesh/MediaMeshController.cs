using UnityEngine;
using PanoramaVideoDemo.Playback;
using PanoramaVideoDemo.SceneVideo;

namespace PanoramaVideoDemo.MediaMesh
{
    /// <summary>
    /// The mesh a scene's media is shown on, with the blocker mesh that hides it while the scene opens or closes.
    /// </summary>
    public class MediaMeshController : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer mainRenderer;
        [SerializeField]
        private Renderer mediaBlocker;
        /// <summary>
        /// mono, mono 180, stereo, stereo 180
        /// </summary>
        [SerializeField]
        private Material[] mediaMaterials;

        public MeshRenderer GetMainRenderer()
        {
            return mainRenderer;
        }

        public Renderer GetMediaBlockerRenderer()
        {
            return mediaBlocker;
        }

        public void SetMediaOpen(bool open)
        {
            mainRenderer.enabled = open;
        }

        public void SetMediaMaterial(bool stereo, bool partial180)
        {
            int index = (stereo ? 2 : 0) + (partial180 ? 1 : 0);
            if (mediaMaterials != null && index < mediaMaterials.Length && mediaMaterials[index] != null)
                mainRenderer.material = mediaMaterials[index];
        }

        public void SetMediaRendererTexture(Texture texture)
        {
            mainRenderer.material.mainTexture = texture;
        }

        /// <summary>
        /// Media pixel size (x, y). Sphere and cube meshes keep their shape; a video scene calls this once its
        /// player has a frame, and that frame's texture and the player's stereo packing are put on the mesh here.
        /// </summary>
        public void SetMediaMeshParameter(Vector3 mediaSize)
        {
            PlaybackControllerBase player = VideoSceneScriptBase.GetCurrentPlayer();
            if (player == null)
                return;
            SetMediaRendererTexture(player.GetCurrentTexture());
            if (player.isStereoContent)
            {
                AVProStereoMaterialSetter stereoSetter = gameObject.AddComponent<AVProStereoMaterialSetter>();
                stereoSetter.SetMeshRenderer(mainRenderer);
                stereoSetter.SetupStereo(player.stereoType);
            }
        }
    }
}
