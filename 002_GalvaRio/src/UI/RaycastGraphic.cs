/*
 * Provides a UI Graphic that draws nothing but keeps the Graphic's raycast handling, so it can
 * catch clicks over its rect. Its mesh is always populated empty, and the material and vertex
 * dirty calls are overridden to do nothing, so no rebuild is requested.
 */
using UnityEngine;
using UnityEngine.UI;


namespace GalvaRio.UI
{
    public class RaycastGraphic : Graphic
    {
        /// <summary>
        /// So that this Graphic will not be batched 
        /// </summary>
        public override void SetMaterialDirty()
        {
            // just leave it blank
        }

        /// <summary>
        /// So that this Graphic will not be batched 
        /// </summary>
        public override void SetVerticesDirty()
        {
            // just leave it blank
        }

        /// <summary>
        /// Clears the mesh without generating to mesh
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
