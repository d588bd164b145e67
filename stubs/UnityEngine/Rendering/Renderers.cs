// Stand-in for the Unity engine: Renderer family, Mesh/MeshFilter, Camera, TextMesh, ParticleSystem, Projector (state only, no drawing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        [NonSerialized] bool m_Instanced;
        [NonSerialized] readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get { return m_Shared.Length > 0 ? m_Shared[0] : null; } set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; } }
        public Material material
        {
            get
            {
                if (m_Shared.Length == 0) m_Shared = new Material[] { new Material(Shader.Find("Standard")) };
                Instance();
                return m_Shared[0];
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Shared.Length; i++)
                if (m_Shared[i] != null) m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { if (properties == null) m_Block.Clear(); else m_Block.CopyFrom(properties); }
    }
    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
    public sealed class LineRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0], m_Uv3 = new Vector2[0], m_Uv4 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        readonly List<int[]> m_Sub = new List<int[]> { new int[0] };
        public Mesh() { }
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Color32[] colors32 { get { return m_Colors.Select(c => (Color32)c).ToArray(); } set { m_Colors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); } }
        /// <summary>
        /// Unity checks these indices against the vertex count and recalculates the bounds when
        /// triangles are assigned. This stub does neither, so bounds keep whatever was last set.
        /// </summary>
        public int[] triangles { get { return m_Sub.SelectMany(s => s).ToArray(); } set { m_Sub.Clear(); m_Sub.Add((int[])(value ?? new int[0]).Clone()); } }
        public void Clear() { Clear(true); }
        /// <summary>
        /// keepVertexLayout is ignored here; every call clears the same way, whereas in Unity the
        /// argument decides whether the vertex layout is kept.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Uv3 = new Vector2[0]; m_Uv4 = new Vector2[0];
            m_Colors = new Color[0]; m_Sub.Clear(); m_Sub.Add(new int[0]); bounds = default(Bounds);
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default(Bounds); return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds(); b.SetMinMax(mn, mx); bounds = b;
        }
    }
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh; [NonSerialized] bool m_Instanced;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
                else if (!m_Instanced) { m_Mesh = Object.Instantiate(m_Mesh); m_Instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    [RequireComponent(typeof(Transform))]
    public sealed class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        float? m_Aspect;
        public float aspect { get { return m_Aspect ?? (pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight); } set { m_Aspect = value; } }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(rect.width * Screen.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(rect.height * Screen.height);
        Matrix4x4? m_Proj;
        public Matrix4x4 projectionMatrix { get { return m_Proj ?? (orthographic ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane) : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane)); } set { m_Proj = value; } }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        public void Play() { Play(true); }
        /// <summary>
        /// This stub only sets a private flag on this system and on each child system. Unity's Play
        /// also starts emitting particles, and Unity's ParticleSystem has Stop, Pause and
        /// isPlaying, which are absent here.
        /// </summary>
        public void Play(bool withChildren) { m_Playing = true; if (withChildren) foreach (var p in Kids()) p.Play(false); }
        IEnumerable<ParticleSystem> Kids() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
    }
}

namespace UnityEngine.Rendering
{
    public enum CullMode { Off, Front, Back }
}
