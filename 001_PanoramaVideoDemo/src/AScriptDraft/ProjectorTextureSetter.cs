/*
 * On wake, gives the projector its own copy of its material, so the configured texture and color
 * change only this projector and not the shared material; the projector is looked up on the same
 * object when it is unassigned.
 */
using UnityEngine;

namespace PanoramaVideoDemo.AScriptDraft
{
    [RequireComponent(typeof(Projector))]
    public class ProjectorTextureSetter : MonoBehaviour
    {
        public Projector targetProjector;
        public Texture2D targetTexture;
        public Color targetColor;

        private void Awake()
        {
            if (targetProjector == null)
            {
                targetProjector = GetComponent<Projector>();
            }

            targetProjector.material = new Material(targetProjector.material);

            targetProjector.material.mainTexture = targetTexture;
            targetProjector.material.color = targetColor;
        }
    }
}
