// Stand-in for the Unity engine (package com.unity.textmeshpro, the older API with Vector2 uvs0): TMP_Text, TextMeshPro.
// ForceMeshUpdate lays the characters out as fixed-width quads (rich-text tags removed) and fills textInfo, bounds and mesh from them.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int vertexIndex;
        public int lineNumber;
        public float pointSize;
        public float origin;
        public float xAdvance;
        public float ascender;
        public float baseLine;
        public float descender;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
        public Color32 color;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Vector2[] uvs2;
        public Color32[] colors32;
        public int[] triangles;
        public Material material;
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex s_Tags = new Regex("<[^<>]*>");

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_isRichText = true;
        protected Mesh m_mesh;
        TMP_TextInfo m_textInfo;
        Bounds m_bounds;

        /// <summary>Units per em: world units for TextMeshPro, pixels for TextMeshProUGUI.</summary>
        protected abstract float emScale { get; }

        public virtual string text { get { return m_text; } set { if (m_text == value) return; m_text = value ?? string.Empty; havePropertiesChanged = true; SetVerticesDirty(); } }
        public override Color color { get { return base.color; } set { if (base.color == value) return; base.color = value; havePropertiesChanged = true; } }
        public bool havePropertiesChanged { get; set; } = true;
        public TextRenderFlags renderMode { get; set; } = TextRenderFlags.Render;
        public TMP_TextInfo textInfo { get { if (m_textInfo == null) m_textInfo = new TMP_TextInfo(this); return m_textInfo; } }
        public Bounds bounds { get { return m_bounds; } }
        public virtual Mesh mesh { get { if (m_mesh == null) m_mesh = new Mesh { name = "TextMeshPro Mesh" }; return m_mesh; } }

        /// <summary>Runs at the end-of-frame rebuild when something changed, as TMP does before rendering.</summary>
        public override void Rebuild(CanvasUpdate update)
        {
            if (update == CanvasUpdate.PreRender && havePropertiesChanged) ForceMeshUpdate();
        }

        public void ForceMeshUpdate()
        {
            // Every span between '<' and '>' is stripped, whether or not it is a known tag, unlike
            // TextMeshPro, which removes only the rich-text tags it recognises and draws any other
            // angle-bracket text as characters.
            string s = m_isRichText ? s_Tags.Replace(m_text ?? "", "") : (m_text ?? "");
            // Each character gets the same metrics: 0.6 em wide, ascender 0.8 em and descender 0.2
            // em, with no font-asset glyph data. Nor is there word wrapping or alignment, so every
            // line starts at x = 0 and breaks only at '\n', unlike TextMeshPro, which wraps and
            // aligns text within its rect.
            float em = m_fontSize * emScale, advance = em * 0.6f, lineHeight = em * 1.2f;
            int visible = 0;
            foreach (char ch in s) if (!char.IsWhiteSpace(ch)) visible++;

            var info = textInfo;
            info.characterCount = s.Length;
            info.characterInfo = new TMP_CharacterInfo[s.Length];
            var verts = new Vector3[visible * 4];
            var uvs0 = new Vector2[visible * 4];
            // uvs2 is left all zero here, whereas TextMeshPro writes per-vertex scale data into
            // it.
            var uvs2 = new Vector2[visible * 4];
            var colors = new Color32[visible * 4];
            var tris = new int[visible * 6];
            Color32 c = color;
            float x = 0f, y = 0f;
            int line = 0, v = 0;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                var ci = new TMP_CharacterInfo
                {
                    character = ch, index = i, lineNumber = line, pointSize = m_fontSize, color = c, isVisible = !char.IsWhiteSpace(ch),
                    origin = x, xAdvance = x + advance, baseLine = y, ascender = y + em * 0.8f, descender = y - em * 0.2f
                };
                ci.bottomLeft = new Vector3(x, ci.descender); ci.topLeft = new Vector3(x, ci.ascender);
                ci.topRight = new Vector3(x + advance, ci.ascender); ci.bottomRight = new Vector3(x + advance, ci.descender);
                if (ci.isVisible)
                {
                    ci.vertexIndex = v;
                    verts[v] = ci.bottomLeft; verts[v + 1] = ci.topLeft; verts[v + 2] = ci.topRight; verts[v + 3] = ci.bottomRight;
                    uvs0[v] = new Vector2(0, 0); uvs0[v + 1] = new Vector2(0, 1); uvs0[v + 2] = new Vector2(1, 1); uvs0[v + 3] = new Vector2(1, 0);
                    for (int k = 0; k < 4; k++) colors[v + k] = c;
                    int t = v / 4 * 6;
                    tris[t] = v; tris[t + 1] = v + 1; tris[t + 2] = v + 2; tris[t + 3] = v + 2; tris[t + 4] = v + 3; tris[t + 5] = v;
                    if (v == 0) { min = ci.bottomLeft; max = ci.topRight; }
                    else { min = Vector3.Min(min, ci.bottomLeft); max = Vector3.Max(max, ci.topRight); }
                    v += 4;
                }
                info.characterInfo[i] = ci;
                if (ch == '\n') { x = 0f; y -= lineHeight; line++; }
                else x += advance;
            }
            info.lineCount = s.Length == 0 ? 0 : line + 1;

            var m = mesh;
            m.Clear();
            m.vertices = verts;
            m.uv = uvs0;
            m.uv2 = uvs2;
            m.colors32 = colors;
            m.triangles = tris;
            m.RecalculateBounds();
            info.meshInfo = new[] { new TMP_MeshInfo { mesh = m, vertexCount = verts.Length, vertices = verts, uvs0 = uvs0, uvs2 = uvs2, colors32 = colors, triangles = tris, material = material } };
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
            havePropertiesChanged = false;
        }

        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TextMeshPro : TMP_Text
    {
        protected override float emScale { get { return 0.1f; } }
        public override Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                {
                    m_mesh = new Mesh { name = "TextMeshPro Mesh" };
                    var filter = GetComponent<MeshFilter>();
                    if (filter != null) filter.sharedMesh = m_mesh;
                }
                return m_mesh;
            }
        }
    }
}
