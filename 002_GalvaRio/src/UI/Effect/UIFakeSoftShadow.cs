/*
 * Draws a fake soft shadow by replacing the graphic's mesh with triangles fanned from the rect's
 * centre. The centre vertex gets centerColor and every edge vertex gets outsideColor, so colour
 * blending across each triangle fades the shadow outward. Each edge is one triangle, shortened at
 * rounded corners, and a quarter-round fan from the centre fills each rounded corner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvaRio.UI.Effect {

    public class UIFakeSoftShadow : BaseMeshEffect {
        /// <summary>
        /// Clamped in place during RecreateMesh to between zero and half the rect's size.
        /// </summary>
        public Vector2 cornerSize = new Vector2(16f, 16f);

        [Range(0, 64)]
        public int roundQuality = 32;

        [Header("Use Round")]
        [SerializeField]
        private bool cutUL = true;

        [SerializeField]
        private bool cutUR = true;

        [SerializeField]
        private bool cutLL = true;

        [SerializeField]
        private bool cutLR = true;

        [Header("Color")]
        [SerializeField]
        private Color outsideColor = new Color(0, 0, 0, 0);

        /// <summary>
        /// The defaults fade from half-transparent black in the middle to fully transparent at the
        /// border.
        /// </summary>
        [SerializeField]
        private Color centerColor = new Color(0, 0, 0, 0.5f);

        public override void ModifyMesh(VertexHelper vh) {
            if (!IsActive())
                return;

            vh.Clear();

            RecreateMesh(vh);
        }

        protected void RecreateMesh(VertexHelper vh) {
            var r = graphic.rectTransform.rect;
            Color32 c = graphic.color;

            if (cornerSize.sqrMagnitude > 0) {
                if(cornerSize.x > r.width / 2) {
                    cornerSize.x = r.width / 2;
                } else if(cornerSize.x < 0) {
                    cornerSize.x = 0;
                }
                if(cornerSize.y > r.height / 2) {
                    cornerSize.y = r.height / 2;
                } else if(cornerSize.y < 0) {
                    cornerSize.y = 0;
                }
            }

            // Left-edge triangle. Its ends stop cornerSize.y short of any rounded corner, where
            // the quarter round takes over.
            var upperLeft = new Vector2(r.xMin, cutUL ? r.yMax - cornerSize.y : r.yMax);
            var lowerLeft = new Vector2(r.xMin, cutLL ? r.yMin + cornerSize.y : r.yMin);
            UIVertexUtil.AddTriangle(r.center, lowerLeft, upperLeft, r, centerColor, outsideColor, outsideColor, vh);

            var upperLeft2 = new Vector2(cutUL ? r.xMin + cornerSize.x : r.xMin, r.yMax);
            var upperRight2 = new Vector2(cutUR ? r.xMax - cornerSize.x : r.xMax, r.yMax);
            UIVertexUtil.AddTriangle(r.center, upperLeft2, upperRight2, r, centerColor, outsideColor, outsideColor, vh);

            var upperRight = new Vector2(r.xMax, cutUR ? r.yMax - cornerSize.y : r.yMax);
            var lowerRight = new Vector2(r.xMax, cutLR ? r.yMin + cornerSize.y : r.yMin);
            UIVertexUtil.AddTriangle(r.center, upperRight, lowerRight, r, centerColor, outsideColor, outsideColor, vh);

            var lowerLeft2 = new Vector2(cutLL ? r.xMin + cornerSize.x : r.xMin, r.yMin);
            var lowerRight2 = new Vector2(cutLR ? r.xMax - cornerSize.x : r.xMax, r.yMin);
            UIVertexUtil.AddTriangle(r.center, lowerRight2, lowerLeft2, r, centerColor, outsideColor, outsideColor, vh);

            // Example: for a rect from (-50, -20) to (50, 20) with corner size 16, the left
            // triangle ends at (-50, 4) and the top one starts at (-34, 20). This round fans from
            // the centre between exactly those two points and closes the gap. An unrounded corner
            // needs no fill because both edge triangles reach the corner point.
            if (cutUL)
                UIVertexUtil.AddQuarterRound(r.center, new Vector2(r.xMin, r.yMax - cornerSize.y), new Vector2(r.xMin + cornerSize.x, r.yMax), roundQuality, r, centerColor, outsideColor, vh);
            if (cutUR)
                UIVertexUtil.AddQuarterRound(r.center, new Vector2(r.xMax, r.yMax - cornerSize.y), new Vector2(r.xMax - cornerSize.x, r.yMax), roundQuality, r, centerColor, outsideColor, vh);
            if (cutLL)
                UIVertexUtil.AddQuarterRound(r.center, new Vector2(r.xMin, r.yMin + cornerSize.y), new Vector2(r.xMin + cornerSize.x, r.yMin), roundQuality, r, centerColor, outsideColor, vh);
            if (cutLR)
                UIVertexUtil.AddQuarterRound(r.center, new Vector2(r.xMax, r.yMin + cornerSize.y), new Vector2(r.xMax - cornerSize.x, r.yMin), roundQuality, r, centerColor, outsideColor, vh);
        }
    }

}
