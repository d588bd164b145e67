/*
 * Generates a flat rounded-rectangle mesh centred on the object's origin, fills a MeshFilter with
 * it, and can size a BoxCollider to match. BuildMesh clamps the corner size and insets a centre
 * rectangle on every side that has a cut corner. It then emits a full-width middle band, top and
 * bottom bands between the corners, and a quarter-round fan for each cut corner. UpdateMesh runs
 * it on Start, on demand, or every frame when AutoUpdate is set.
 */
using UnityEngine;
using GalvaRio;
using GalvaRio.UI.Effect;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive
{
    public class RoundCornerQuad : MonoBehaviour
    {
        [Header("Update")]
        public bool AutoUpdate = false;
        public bool AutoApplyColliderSize = true;

        [Header("Mesh Property")]
        public Vector2 quadSize = Vector2.one;
        public Vector2 cornerSize = new Vector2(.1f, .1f);
        [SerializeField] private bool cutUL = true;
        [SerializeField] private bool cutUR = true;
        [SerializeField] private bool cutLL = true;
        [SerializeField] private bool cutLR = true;
        [Range(0, 64)] public int roundQuality = 32;

        private MeshFilter m_MeshFilter;
        private BoxCollider m_Collider;
        /// <summary>
        /// A single mesh reused by every rebuild. It is created in UpdateMesh, so BuildMesh must
        /// not run before UpdateMesh has.
        /// </summary>
        private Mesh m_Mesh;

        private Vector3[] m_Vertices;
        private Vector3[] m_Normals;
        private Vector2[] m_UV;
        private int[] m_Triangles;

        private void Start()
        {
            UpdateMesh();
        }

        [ContextMenu("Update Mesh Now")]
        public void UpdateMesh()
        {
            if (m_MeshFilter == null) m_MeshFilter = GetComponent<MeshFilter>();
            if (m_MeshFilter == null) m_MeshFilter = gameObject.AddComponent<MeshFilter>();
            if (m_Mesh == null) m_Mesh = new Mesh();
            m_MeshFilter.mesh = BuildMesh();

            if (AutoApplyColliderSize)
            {
                if (m_Collider == null) m_Collider = GetComponent<BoxCollider>();
                if (m_Collider != null)
                {
                    // Only width and height follow quadSize; the collider's depth is kept.
                    m_Collider.size = new Vector3(quadSize.x, quadSize.y, m_Collider.size.z);
                }
            }
        }

        public Mesh BuildMesh()
        {
            VertexHelper vertexHelper = new VertexHelper();
            Rect r = new Rect(-quadSize / 2f, quadSize);
            Rect centerRect = r;
            Color32 color32 = Color.white;

            bool cutTopSection = (cutUL || cutUR);
            bool cutBottomSection = (cutLL || cutLR);
            bool cutLeftSection = (cutLL || cutUL);
            bool cutRightSection = (cutLR || cutUR);

            // Clamps each corner dimension to half the width or height so opposite corners cannot
            // overlap. This writes back into the cornerSize field. Example: a width of 1 with
            // cornerSize.x of 0.8 clamps x to 0.5.
            if (cornerSize.sqrMagnitude > 0)
            {
                if (cornerSize.x > r.width / 2f)
                {
                    cornerSize.x = r.width / 2f;
                }
                else if (cornerSize.x < 0) cornerSize.x = 0;

                if (cornerSize.y > r.height / 2f)
                {
                    cornerSize.y = r.height / 2f;
                }
                else if (cornerSize.y < 0) cornerSize.y = 0;
            }

            // A side is inset when either of its corners is cut, keeping the middle band and
            // strips clear of the rounded area. Example: quadSize (1, 0.5) with cornerSize 0.1 and
            // all corners cut gives centreRect x -0.4..0.4 and y -0.15..0.15.
            if (cutLeftSection)
            {
                centerRect.xMin += cornerSize.x;
            }
            if (cutBottomSection)
            {
                centerRect.yMin += cornerSize.y;
            }
            if (cutTopSection)
            {
                centerRect.yMax -= cornerSize.y;
            }
            if (cutRightSection)
            {
                centerRect.xMax -= cornerSize.x;
            }

            // Outer ends of the top and bottom strips: inset to the centre rectangle where that
            // corner is cut, and at the quad's edge where the corner stays square.
            Vector2 uvLTLeft = new Vector2(cutUL ? centerRect.xMin : r.xMin, r.yMax);
            Vector2 uvLTRight = new Vector2(cutUR ? centerRect.xMax : r.xMax, r.yMax);
            Vector2 uvLTBL = new Vector2(cutLL ? centerRect.xMin : r.xMin, r.yMin);
            Vector2 uvLTBR = new Vector2(cutLR ? centerRect.xMax : r.xMax, r.yMin);

            // The middle band spans the full width over the centre rectangle's height, -0.5..0.5
            // by -0.15..0.15 in the example.
            UIVertexUtil.AddSquare(new Rect(r.xMin, centerRect.yMin, r.width, centerRect.height), r, color32, vertexHelper);

            // The bottom strip runs from the centre rectangle's lower edge down to the quad's
            // bottom edge, with a quarter round filling each cut lower corner.
            if (cutBottomSection)
            {
                Vector2 BL = new Vector2(uvLTBL.x, centerRect.yMin);
                Vector2 BR = new Vector2(uvLTBR.x, centerRect.yMin);
                UIVertexUtil.AddSquare(uvLTBR, uvLTBL, BL, BR, r, color32, vertexHelper);
                if (cutLL) UIVertexUtil.AddQuarterRound(BL, new Vector2(r.xMin, centerRect.yMin), uvLTBL, roundQuality, r, color32, color32, vertexHelper);
                if (cutLR) UIVertexUtil.AddQuarterRound(BR, new Vector2(r.xMax, centerRect.yMin), uvLTBR, roundQuality, r, color32, color32, vertexHelper);
            }
            if (cutTopSection)
            {
                Vector2 TR = new Vector2(uvLTRight.x, centerRect.yMax);
                Vector2 TL = new Vector2(uvLTLeft.x, centerRect.yMax);
                UIVertexUtil.AddSquare(uvLTLeft, uvLTRight, TR, TL, r, color32, vertexHelper);
                if (cutUL) UIVertexUtil.AddQuarterRound(TL, new Vector2(r.xMin, centerRect.yMax), uvLTLeft, roundQuality, r, color32, color32, vertexHelper);
                if (cutUR) UIVertexUtil.AddQuarterRound(TR, new Vector2(r.xMax, centerRect.yMax), uvLTRight, roundQuality, r, color32, color32, vertexHelper);
            }

            vertexHelper.FillMesh(m_Mesh);
            return m_Mesh;
        }

        void Update()
        {
            if (AutoUpdate)
            {
                UpdateMesh();
            }
        }
    }
}
