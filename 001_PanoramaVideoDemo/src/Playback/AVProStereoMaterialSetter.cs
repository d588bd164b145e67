/*
 * Switches a mesh's material between three stereo packing shader keywords so the shader samples
 * the right part of each frame; SetMeshRenderer must be called before SetupStereo.
 */
using UnityEngine;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.Playback
{
    /// <summary>
    /// Sets the stereo packing keyword of a mesh's material, as AVPro's stereo shader reads it.
    /// </summary>
    public class AVProStereoMaterialSetter : MonoBehaviour
    {
        private MeshRenderer meshRenderer;

        public void SetMeshRenderer(MeshRenderer renderer)
        {
            meshRenderer = renderer;
        }

        public void SetupStereo(MediaStereoType stereoType)
        {
            // Unity's renderer.material returns this renderer's own material instance, so the
            // keywords set here affect only this mesh.
            Material material = meshRenderer.material;
            // All three keywords are cleared first so exactly one stays enabled; mono, none (the
            // same value) and any other value fall to MONOSCOPIC.
            material.DisableKeyword("MONOSCOPIC");
            material.DisableKeyword("STEREO_TOP_BOTTOM");
            material.DisableKeyword("STEREO_LEFT_RIGHT");

            if (stereoType == MediaStereoType.topBottom)
                material.EnableKeyword("STEREO_TOP_BOTTOM");
            else if (stereoType == MediaStereoType.leftRight)
                material.EnableKeyword("STEREO_LEFT_RIGHT");
            else
                material.EnableKeyword("MONOSCOPIC");
        }
    }
}
