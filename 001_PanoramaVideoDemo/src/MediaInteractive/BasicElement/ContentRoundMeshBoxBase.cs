/*
 * A mesh-based content box that sizes itself by resizing its round-corner bottom panel and
 * rebuilding its mesh.
 */
using PanoramaVideoDemo.Model;
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class ContentRoundMeshBoxBase : ContentBoxBase
    {
        [SerializeField]
        protected InteractiveTriggerBase closeButtonTrigger;
        [SerializeField]
        protected RoundCornerQuad bottomPanel;

        /// <summary>
        /// Uses a 16:9 height with integer division: 1600 gives 900.
        /// </summary>
        public virtual void SetBoxSize(int sizeX)
        {
            SetBoxSize(sizeX, sizeX * 9 / 16);
        }

        public override void SetBoxSize(int sizeX, int sizeY)
        {
            bottomPanel.quadSize = new Vector2(sizeX, sizeY);
            bottomPanel.UpdateMesh();
        }
    }
}
