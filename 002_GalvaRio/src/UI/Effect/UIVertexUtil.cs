/*
 * Builds UI mesh geometry in a Unity VertexHelper. Every shape method adds its corner vertices
 * through AddVert, which maps each position to a UV inside a given rect and returns the new
 * vertex's index, and then joins those indices into triangles. Rectangles become two triangles
 * that share the A–C diagonal. AddQuarterRound fans triangles from an origin along a
 * quarter-ellipse. Indices are read back from the helper's current vertex count, so vertices must
 * be added one at a time through AddVert for the returned indices to match.
 */
using UnityEngine;
using UnityEngine.UI;


namespace GalvaRio.UI.Effect
{
    public class UIVertexUtil
    {
        /// <summary>
        /// Corners go bottom-left, top-left, top-right, bottom-right, and the triangles A-B-C and
        /// C-D-A meet on the A–C diagonal; all four vertices share one colour.
        /// </summary>
        public static void AddSquare(Rect rect, Rect rectUV, Color32 color32, VertexHelper vh)
        {
            int indexA = AddVert(rect.xMin, rect.yMin, rectUV, color32, vh);
            int indexB = AddVert(rect.xMin, rect.yMax, rectUV, color32, vh);
            int indexC = AddVert(rect.xMax, rect.yMax, rectUV, color32, vh);
            int indexD = AddVert(rect.xMax, rect.yMin, rectUV, color32, vh);
            vh.AddTriangle(indexA, indexB, indexC);
            vh.AddTriangle(indexC, indexD, indexA);
        }

        /// <summary>
        /// Uses the same winding as the Rect overload, so a, b, c, d must be given in order around
        /// the outline; the points need not form a rectangle, which allows skewed quads.
        /// </summary>
        public static void AddSquare(Vector2 a, Vector2 b, Vector2 c, Vector2 d, Rect rectUV, Color32 color32, VertexHelper vh)
        {
            int indexA = AddVert(a.x, a.y, rectUV, color32, vh);
            int indexB = AddVert(b.x, b.y, rectUV, color32, vh);
            int indexC = AddVert(c.x, c.y, rectUV, color32, vh);
            int indexD = AddVert(d.x, d.y, rectUV, color32, vh);
            vh.AddTriangle(indexA, indexB, indexC);
            vh.AddTriangle(indexC, indexD, indexA);
        }

        /// <summary>
        /// Each corner gets its own colour, and Unity blends vertex colours across the face, which
        /// gives a three-way gradient.
        /// </summary>
        public static void AddTriangle(Vector2 a, Vector2 b, Vector2 c, Rect rectUV, Color32 colorA, Color32 colorB, Color32 colorC, VertexHelper vh)
        {
            int indexA = AddVert(a.x, a.y, rectUV, colorA, vh);
            int indexB = AddVert(b.x, b.y, rectUV, colorB, vh);
            int indexC = AddVert(c.x, c.y, rectUV, colorC, vh);
            vh.AddTriangle(indexA, indexB, indexC);
        }

        /// <summary>
        /// The arc runs from startX to endY around the corner point (endY.x, startX.y). Its
        /// half-axes are the x and y distances from that point, and detail is the number of
        /// triangles in the fan. A detail of zero or less adds nothing, not even the origin vertex.
        /// </summary>
        public static void AddQuarterRound(Vector2 o, Vector2 startX, Vector2 endY, int detail, Rect rectUV, Color32 cOrigin, Color32 cEdge, VertexHelper vh)
        {
            if (detail <= 0)
            {
                return;
            }

            int indexOrigin = AddVert(o.x, o.y, rectUV, cOrigin, vh);
            int indexStart = AddVert(startX.x, startX.y, rectUV, cEdge, vh);
            // This corner is the ellipse centre; with startX (10,0) and endY (0,5) it is (0,0),
            // giving a width of 10 and a height of 5.
            Vector2 innerTangent = new Vector2(endY.x, startX.y);

            // For example, a detail of 3 gives 30° steps, and edge points are placed at 30°, 60°
            // and 90°.
            float deltaAngleDeg = 90f / detail;

            float innerTangetWidth = Mathf.Abs(startX.x - innerTangent.x);
            float innerTangetHeight = Mathf.Abs(endY.y - innerTangent.y);
            float signedX = Mathf.Sign(startX.x - innerTangent.x);
            float signedY = Mathf.Sign(endY.y - innerTangent.y);

            int indexA = indexStart;
            int indexB = indexA;

            // The loop starts at 1 because startX is already added as the 0° point. At i = detail
            // the tangent is very large, so the x offset shrinks to about 0 and the y offset
            // reaches the height, which lands near endY.
            for (int i = 1; i <= detail; i++)
            {
                float radian = deltaAngleDeg * i * Mathf.Deg2Rad;
                // This is the point on the ellipse x²/w² + y²/h² = 1 at polar angle θ from the
                // centre, and the signs turn it toward startX and endY. For w=10, h=5, θ=45°, both
                // offsets are 50/√125 ≈ 4.47, and 4.47²/100 + 4.47²/25 = 1.
                Vector2 curPoint = innerTangent + new Vector2(signedX * 
                    (innerTangetWidth * innerTangetHeight) / Mathf.Sqrt(innerTangetHeight * innerTangetHeight + innerTangetWidth * innerTangetWidth * Mathf.Tan(radian) * Mathf.Tan(radian)),
                    signedY *
                    (innerTangetWidth * innerTangetHeight) / Mathf.Sqrt(innerTangetWidth * innerTangetWidth + innerTangetHeight * innerTangetHeight / (Mathf.Tan(radian) * Mathf.Tan(radian))));

                indexB = AddVert(curPoint.x, curPoint.y, rectUV, cEdge, vh);

                // Picks the vertex order from whether startX and endY differ in the same direction
                // on both axes, so the fan's winding depends on which corner is being rounded.
                if ((startX.x < endY.x && startX.y < endY.y) || (startX.x > endY.x && startX.y > endY.y))
                {
                    vh.AddTriangle(indexOrigin, indexA, indexB);
                }
                else
                {
                    vh.AddTriangle(indexOrigin, indexB, indexA);
                }

                // The new edge vertex becomes the first edge vertex of the next triangle, so
                // neighbouring triangles share vertices.
                indexA = indexB;
            }
        }

        /// <summary>
        /// The UV is the position's fraction inside uvArea, clamped to 0..1 by InverseLerp. For
        /// example, x=25 with xMin 0 and xMax 100 gives u=0.25. The index returned is that of the
        /// vertex just added.
        /// </summary>
        public static int AddVert(float x, float y, Rect uvArea, Color32 color32, VertexHelper vh)
        {
            Vector2 newUV = new Vector2(Mathf.InverseLerp(uvArea.xMin, uvArea.xMax, x), Mathf.InverseLerp(uvArea.yMin, uvArea.yMax, y));
            vh.AddVert(new Vector3(x, y), color32, newUV);
            return vh.currentVertCount - 1;
        }
    }
}
