/*
 * Colours a UI graphic with a two-colour linear gradient at a chosen angle. UIGradientSimple turns
 * the angle into a direction and can adjust it for the rect's aspect. It then builds a matrix from
 * the rect and direction and maps each existing vertex through it, tinting the vertex by its
 * position along the gradient. It keeps the mesh and changes only vertex colours.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvaRio.UI.Effect {

    public abstract class UIGradientBase : BaseMeshEffect {

        /// <summary>
        /// A 2x3 affine transform. The multiply subtracts the m01 term, and LocalPositionMatrix
        /// fills its entries for that form.
        /// </summary>
        protected struct Matrix2x3 {
            public float m00, m01, m02;
            public float m10, m11, m12;
            public Matrix2x3(float m00, float m01, float m02, float m10, float m11, float m12) {
                this.m00 = m00;
                this.m01 = m01;
                this.m02 = m02;
                this.m10 = m10;
                this.m11 = m11;
                this.m12 = m12;
            }

            public static Vector2 operator *(Matrix2x3 m, Vector2 v) {
                float x = m.m00 * v.x - m.m01 * v.y + m.m02;
                float y = m.m10 * v.x + m.m11 * v.y + m.m12;
                return new Vector2(x, y);
            }
        }
        /// <summary>
        /// Builds a matrix whose y output runs from 0 to 1 across the rect along dir. Take a
        /// 100x100 rect centred on its pivot: the rect.min and size terms come to 0. At angle 0,
        /// with dir (1, 0), the result is y = vy / 100 + 0.5, giving 0 at the bottom edge and 1 at
        /// the top. At angle 90 it becomes vx / 100 + 0.5, running left to right.
        /// </summary>
        protected static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir) {
            float dx = dir.x;
            float dy = dir.y;
            Vector2 o = rect.min;
            Vector2 s = rect.size;

            float a = 0.5f;
            float m00 = o.x / s.x + a;
            float m10 = o.y / s.y + a;

            float m01 = dx / s.x;
            float m11 = dy / s.y;
            float m02 = -(m00 * dx - m10 * dy - a);

            float m12 = dy / s.x;
            float m21 = dx / s.y;
            float m22 = -(m00 * dy + m10 * dx - a);

            return new Matrix2x3(m01, m11, m02, m12, m21, m22);
        }

        /// <summary>
        /// Converts an angle in degrees to a unit vector; 0 gives (1, 0).
        /// </summary>
        protected Vector2 RotationDir(float angle) {
            float rad = angle * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);
            return new Vector2(cos, sin);
        }

        /// <summary>
        /// Scales x by height over width and renormalises: on a 200x100 rect, (0.707, 0.707)
        /// becomes about (0.447, 0.894).
        /// </summary>
        protected Vector2 CompensateAspectRatio(Rect rect, Vector2 dir) {
            float aspectRatio = rect.height / rect.width;
            dir.x *= aspectRatio;
            return dir.normalized;
        }

        /// <summary>
        /// Returns 0 instead of dividing by zero when a equals b.
        /// </summary>
        protected float InverseLerp(float a, float b, float v) {
            return a != b ? (v - a) / (b - a) : 0;
        }

        protected Color Bilerp(Color a1, Color a2, Color b1, Color b2, Vector2 t) {
            Color a = Color.LerpUnclamped(a1, a2, t.x);
            Color b = Color.LerpUnclamped(b1, b2, t.x);
            return Color.LerpUnclamped(a, b, t.y);
        }

        protected void Lerp(UIVertex a, UIVertex b, float t, ref UIVertex c) {
            c.position = Vector3.LerpUnclamped(a.position, b.position, t);
            c.normal = Vector3.LerpUnclamped(a.normal, b.normal, t);
            c.color = Color32.LerpUnclamped(a.color, b.color, t);
            c.tangent = Vector3.LerpUnclamped(a.tangent, b.tangent, t);
            c.uv0 = Vector3.LerpUnclamped(a.uv0, b.uv0, t);
            c.uv1 = Vector3.LerpUnclamped(a.uv1, b.uv1, t);
        }
    }


    public class UIGradientSimple : UIGradientBase {
        [Range(-180f, 180f)]
        public float m_angle = 0;
        public Color m_color1 = Color.white;

        public Color m_color2 = Color.white;
        public bool m_ignoreRatio = true;

        public override void ModifyMesh(VertexHelper vh) {
            if (!enabled)
                return;

            Rect rect = graphic.rectTransform.rect;

            Vector2 dir = RotationDir(m_angle);
            if (!m_ignoreRatio)
                dir = CompensateAspectRatio(rect, dir);

            Matrix2x3 localPositionMatrix = LocalPositionMatrix(rect, dir);

            UIVertex vertex = default(UIVertex);
            for (int i = 0; i < vh.currentVertCount; i++) {
                vh.PopulateUIVertex(ref vertex, i);

                Vector2 location = localPositionMatrix * vertex.position;
                // Only location.y is used. Color.Lerp clamps it to 0..1, so m_color2 sits at the
                // gradient's start and m_color1 at its end. The result is multiplied with the
                // vertex's own colour, so a white vertex takes the gradient colour exactly.
                vertex.color = (Color)vertex.color * Color.Lerp(m_color2, m_color1, location.y);

                vh.SetUIVertex(vertex, i);
            }
        }
    }

}
