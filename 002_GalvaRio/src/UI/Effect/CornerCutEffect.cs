/*
 * Replaces a UI graphic's mesh with its rectangle in the graphic's colour and rounds whichever
 * corners are selected. The shape is a middle band across the full width, plus a top strip and a
 * bottom strip that are narrowed at cut corners. A quarter round beside those strips fills each
 * cut corner. UIVertexUtil adds the actual vertices and triangles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvaRio.UI.Effect {

    public class CornerCutEffect : BaseMeshEffect {
        /// <summary>
        /// RecreateMesh clamps this field in place to between zero and half the rect's width and
        /// height, so the stored value itself changes.
        /// </summary>
        public Vector2 cornerSize = new Vector2(16f, 16f);

        [Range(0, 64)]
        public int roundQuality = 32;

        [Header("Corners to cut")]
        [SerializeField]
        private bool cutUL = true;

        [SerializeField]
        private bool cutUR = true;

        [SerializeField]
        private bool cutLL = true;

        [SerializeField]
        private bool cutLR = true;

        public override void ModifyMesh(VertexHelper vh) {
            if (!IsActive())
                return;

            // Whatever mesh the graphic or an earlier effect produced is discarded and rebuilt
            // from scratch.
            vh.Clear();

            RecreateMesh(vh);
        }

        /*
         * cutted are     Uncutted are      triangles
         *  ***            *~~           /1 *---/2
         * *  ~           *  ~          *   /   *
         * *  ~           *   ~        3*  /    *
         * *   ~          *    ~        /*  /7 4*
         *  ***            ~~~         /5*---*6/
         *                               \    /
         *                                \9 /8
         *                                 \/
        */
        protected void RecreateMesh(VertexHelper vh) {
            var r = graphic.rectTransform.rect;
            var outer = r;
            Rect inner = outer;

            Color32 c = graphic.color;

            // A side is inset when either of its corners is cut; cutting only the upper left, for
            // example, insets the top and the left side.
            bool useT = cutUL || cutUR;
            bool useB = cutLL || cutLR;
            bool useL = cutLL || cutUL;
            bool useR = cutLR || cutUR;

            //limit the cornersize in width and height to half size at maximum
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

            if (useL)
                inner.xMin += cornerSize.x;
            if (useB)
                inner.yMin += cornerSize.y;
            if (useT)
                inner.yMax -= cornerSize.y;
            if (useR)
                inner.xMax -= cornerSize.x;

            var upperLeft1 = new Vector2(cutUL ? inner.xMin : outer.xMin, outer.yMax);
            var upperRight2 = new Vector2(cutUR ? inner.xMax : outer.xMax, outer.yMax);
            var lowerLeft4 = new Vector2(cutLL ? inner.xMin : outer.xMin, outer.yMin);
            var lowerRight6 = new Vector2(cutLR ? inner.xMax : outer.xMax, outer.yMin);
            // Middle band: full width from inner.yMin to inner.yMax. If no corner is cut, inner
            // equals outer and this band is the whole rect.
            UIVertexUtil.AddSquare(new Rect(outer.xMin, inner.yMin, r.width, inner.height), r, c, vh);

            // Worked case: a rect spanning 0..100 by 0..40 with every corner cut at 16. The band
            // spans y 16 to 24, and this strip spans x 16 to 84 below it. The lower-left round
            // fans from (16, 16) between (0, 16) and (16, 0).
            if (useB) {
                var upperLeft5 = new Vector2(lowerLeft4.x, inner.yMin);
                var upperRight8 = new Vector2(lowerRight6.x, inner.yMin);

                UIVertexUtil.AddSquare(lowerRight6, lowerLeft4, upperLeft5, upperRight8, r, c, vh);
                if (cutLL)
                    UIVertexUtil.AddQuarterRound(upperLeft5, new Vector2(outer.xMin, inner.yMin), lowerLeft4, roundQuality, r, c, c, vh);
                if (cutLR)
                    UIVertexUtil.AddQuarterRound(upperRight8, new Vector2(outer.xMax, inner.yMin), lowerRight6, roundQuality, r, c, c, vh);
            }

            // The top strip mirrors the bottom one, running from inner.yMax up to the top edge.
            if (useT) {

                var lowerRight3 = new Vector2(upperRight2.x, inner.yMax);
                var lowerLeft9 = new Vector2(upperLeft1.x, inner.yMax);

                UIVertexUtil.AddSquare(upperLeft1, upperRight2, lowerRight3, lowerLeft9, r, c, vh);
                if (cutUL)
                    UIVertexUtil.AddQuarterRound(lowerLeft9, new Vector2(outer.xMin, inner.yMax), upperLeft1, roundQuality, r, c, c, vh);
                if (cutUR)
                    UIVertexUtil.AddQuarterRound(lowerRight3, new Vector2(outer.xMax, inner.yMax), upperRight2, roundQuality, r, c, c, vh);
            }
        }
    }
}
