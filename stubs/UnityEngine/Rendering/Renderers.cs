// Stand-in for the Unity engine: Renderer family, Mesh/MeshFilter, Camera, Light, TextMesh, ParticleSystem, Projector, Gizmos (state only, no drawing).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        [NonSerialized] bool m_Instanced;
        [NonSerialized] readonly MaterialPropertyBlock m_Block = new MaterialPropertyBlock();
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int rendererPriority { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public uint renderingLayerMask { get; set; } = 1;
        public Material sharedMaterial { get { return m_Shared.Length > 0 ? m_Shared[0] : null; } set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; } }
        public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }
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
        public Material[] materials { get { Instance(); return (Material[])m_Shared.Clone(); } set { m_Shared = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; } }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Shared.Length; i++)
                if (m_Shared[i] != null) m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { if (properties == null) m_Block.Clear(); else m_Block.CopyFrom(properties); }
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) { SetPropertyBlock(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(m_Block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) { dest.CopyFrom(m_Block); }
        public bool HasPropertyBlock() => !m_Block.isEmpty;
        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var lb = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                return new Bounds(transform.TransformPoint(lb.center), Vector3.Scale(lb.size, transform.lossyScale));
            }
        }
    }
    public class MeshRenderer : Renderer { public Mesh additionalVertexStreams { get; set; } }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public float GetBlendShapeWeight(int index) => 0f;
        public void SetBlendShapeWeight(int index, float value) { }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
    public enum LineAlignment { View, TransformZ, Local = 1 }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
        [Obsolete] public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
        public int GetPositions(Vector3[] positions) { Array.Copy(m_Positions, positions, Math.Min(positions.Length, m_Positions.Length)); return m_Positions.Length; }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public float widthMultiplier { get; set; } = 1;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve(new Keyframe(0, 1));
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
    }
    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }
    public sealed class TrailRenderer : Renderer { public float time { get; set; } = 5; public void Clear() { } }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        public Color Evaluate(float t)
        {
            Color c = Eval(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), t);
            c.a = Eval(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), t).x;
            return c;
        }
        static Vector4 Eval((float time, Vector4 v)[] k, float t)
        {
            if (k.Length == 0) return Vector4.one;
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            if (t <= k[0].time) return k[0].v;
            for (int i = 1; i < k.Length; i++) if (t <= k[i].time) return Vector4.Lerp(k[i - 1].v, k[i].v, (t - k[i - 1].time) / Math.Max(1e-6f, k[i].time - k[i - 1].time));
            return k[k.Length - 1].v;
        }
    }
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0], m_Uv3 = new Vector2[0], m_Uv4 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        readonly List<int[]> m_Sub = new List<int[]> { new int[0] };
        public Mesh() { }
        public bool isReadable => true;
        public IndexFormat indexFormat { get; set; }
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount { get { return m_Sub.Count; } set { while (m_Sub.Count < value) m_Sub.Add(new int[0]); while (m_Sub.Count > Math.Max(1, value)) m_Sub.RemoveAt(m_Sub.Count - 1); } }
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv3 { get { return (Vector2[])m_Uv3.Clone(); } set { m_Uv3 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv4 { get { return (Vector2[])m_Uv4.Clone(); } set { m_Uv4 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }
        public Color32[] colors32 { get { return m_Colors.Select(c => (Color32)c).ToArray(); } set { m_Colors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); } }
        public int[] triangles { get { return m_Sub.SelectMany(s => s).ToArray(); } set { m_Sub.Clear(); m_Sub.Add((int[])(value ?? new int[0]).Clone()); } }
        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Uv3 = new Vector2[0]; m_Uv4 = new Vector2[0];
            m_Colors = new Color[0]; m_Sub.Clear(); m_Sub.Add(new int[0]); bounds = default(Bounds);
        }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetVertices(Vector3[] inVertices) { vertices = inVertices; }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetNormals(Vector3[] inNormals) { normals = inNormals; }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void SetColors(Color[] inColors) { colors = inColors; }
        public void SetColors(Color32[] inColors) { colors32 = inColors; }
        public void SetUVs(int channel, List<Vector2> uvs) { SetUVs(channel, uvs.ToArray()); }
        public void SetUVs(int channel, Vector2[] uvs)
        {
            switch (channel) { case 0: uv = uvs; break; case 1: uv2 = uvs; break; case 2: uv3 = uvs; break; default: uv4 = uvs; break; }
        }
        public void SetUVs(int channel, List<Vector4> uvs) { SetUVs(channel, uvs.Select(v => (Vector2)v).ToArray()); }
        public void SetUVs(int channel, List<Vector3> uvs) { SetUVs(channel, uvs.Select(v => (Vector2)v).ToArray()); }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(channel == 0 ? m_Uv : channel == 1 ? m_Uv2 : channel == 2 ? m_Uv3 : m_Uv4); }
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_Vertices); }
        public void GetNormals(List<Vector3> v) { v.Clear(); v.AddRange(m_Normals); }
        public void GetColors(List<Color> v) { v.Clear(); v.AddRange(m_Colors); }
        public void SetTriangles(int[] tris, int submesh) { SetTriangles(tris, submesh, true); }
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds) { subMeshCount = Math.Max(subMeshCount, submesh + 1); m_Sub[submesh] = (int[])tris.Clone(); if (calculateBounds) RecalculateBounds(); }
        public void SetTriangles(List<int> tris, int submesh) { SetTriangles(tris.ToArray(), submesh); }
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds) { SetTriangles(tris.ToArray(), submesh, calculateBounds); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetTriangles(indices, submesh); }
        public int[] GetTriangles(int submesh) => (int[])m_Sub[submesh].Clone();
        public int[] GetIndices(int submesh) => GetTriangles(submesh);
        public void GetTriangles(List<int> t, int submesh) { t.Clear(); t.AddRange(m_Sub[submesh]); }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default(Bounds); return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds(); b.SetMinMax(mn, mx); bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var s in m_Sub)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    var f = Vector3.Cross(m_Vertices[s[i + 1]] - m_Vertices[s[i]], m_Vertices[s[i + 2]] - m_Vertices[s[i]]);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void RecalculateTangents() { m_Tangents = new Vector4[m_Vertices.Length]; }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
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

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    [RequireComponent(typeof(Transform))]
    public sealed class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left, Right, Mono }
        public enum StereoscopicEye { Left, Right }
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public static int allCamerasCount => allCameras.Length;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        float? m_Aspect;
        public float aspect { get { return m_Aspect ?? (pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight); } set { m_Aspect = value; } }
        public void ResetAspect() { m_Aspect = null; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public bool stereoEnabled => XR.XRSettings.enabled && stereoTargetEye != StereoTargetEyeMask.None;
        public float stereoSeparation { get; set; } = 0.022f;
        public float stereoConvergence { get; set; } = 10f;
        public MonoOrStereoscopicEye stereoActiveEye => MonoOrStereoscopicEye.Mono;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); } }
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(rect.width * Screen.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(rect.height * Screen.height);
        Matrix4x4? m_Proj;
        public Matrix4x4 projectionMatrix { get { return m_Proj ?? (orthographic ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane) : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane)); } set { m_Proj = value; } }
        public void ResetProjectionMatrix() { m_Proj = null; }
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 GetStereoProjectionMatrix(StereoscopicEye eye) => projectionMatrix;
        public Matrix4x4 GetStereoViewMatrix(StereoscopicEye eye) => worldToCameraMatrix;
        public void SetStereoProjectionMatrix(StereoscopicEye eye, Matrix4x4 m) { }
        public void ResetStereoProjectionMatrices() { }
        public void Render() { }
        public void RenderWithShader(Shader shader, string tag) { }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = worldToCameraMatrix.MultiplyPoint(p);
            var v = projectionMatrix * new Vector4(c.x, c.y, c.z, 1);
            if (v.w == 0) return new Vector3(0.5f, 0.5f, -c.z);
            return new Vector3((v.x / v.w + 1) / 2, (v.y / v.w + 1) / 2, -c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var n = inv.MultiplyPoint(new Vector3(v.x * 2 - 1, v.y * 2 - 1, -1)); var f = inv.MultiplyPoint(new Vector3(v.x * 2 - 1, v.y * 2 - 1, 1));
            var dir = (f - n).normalized; var fwd = transform.forward;
            float t = Vector3.Dot(dir, fwd); return transform.position + dir * (t == 0 ? v.z : v.z / t);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Ray ViewportPointToRay(Vector3 v)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var n = inv.MultiplyPoint(new Vector3(v.x * 2 - 1, v.y * 2 - 1, -1)); var f = inv.MultiplyPoint(new Vector3(v.x * 2 - 1, v.y * 2 - 1, 1));
            return new Ray(transform.position, f - n);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public enum TextAlignment { Left, Center, Right }
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
    }

    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float fieldOfView { get; set; } = 60f;
        public float aspectRatio { get; set; } = 1f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public int ignoreLayers { get; set; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused, m_Started;
        public bool isPlaying => m_Playing;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused;
        public bool isEmitting => m_Playing;
        public float time { get; set; }
        public int particleCount => 0;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        internal bool m_PlayOnAwake = true, m_Loop = true, m_EmissionEnabled = true;
        internal float m_Duration = 5f, m_SimSpeed = 1f;
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        internal MinMaxCurve m_StartSize = new MinMaxCurve(1f), m_StartLifetime = new MinMaxCurve(5f), m_StartSpeed = new MinMaxCurve(5f), m_Rate = new MinMaxCurve(10f);
        void Awake() { }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; m_Started = true; if (withChildren) foreach (var p in Kids()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { m_Playing = false; m_Paused = false; time = 0; if (withChildren) foreach (var p in Kids()) p.Stop(false, stopBehavior); }
        public void Pause(bool withChildren = true) { if (m_Playing) { m_Playing = false; m_Paused = true; } if (withChildren) foreach (var p in Kids()) p.Pause(false); }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { time = t; }
        public bool IsAlive(bool withChildren = true) => m_Playing;
        IEnumerable<ParticleSystem> Kids() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);

        public struct MainModule
        {
            readonly ParticleSystem p;
            internal MainModule(ParticleSystem ps) { p = ps; }
            public bool playOnAwake { get { return p.m_PlayOnAwake; } set { p.m_PlayOnAwake = value; } }
            public bool loop { get { return p.m_Loop; } set { p.m_Loop = value; } }
            public float duration { get { return p.m_Duration; } set { p.m_Duration = value; } }
            public float simulationSpeed { get { return p.m_SimSpeed; } set { p.m_SimSpeed = value; } }
            public MinMaxGradient startColor { get { return p.m_StartColor; } set { p.m_StartColor = value; } }
            public MinMaxCurve startSize { get { return p.m_StartSize; } set { p.m_StartSize = value; } }
            public MinMaxCurve startLifetime { get { return p.m_StartLifetime; } set { p.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return p.m_StartSpeed; } set { p.m_StartSpeed = value; } }
            public int maxParticles { get; set; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem p;
            internal EmissionModule(ParticleSystem ps) { p = ps; }
            public bool enabled { get { return p.m_EmissionEnabled; } set { p.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return p.m_Rate; } set { p.m_Rate = value; } }
        }
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax, curveMultiplier;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; curveMultiplier = 1; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
    public sealed class ParticleSystemRenderer : Renderer { }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
        public static void DrawMesh(Mesh mesh, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Vector3 scale = default(Vector3)) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void Blit(Texture source, Material mat, int pass = -1) { }
        public static void CopyTexture(Texture src, Texture dst) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    public static class GL
    {
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
        public static bool sRGBWrite { get; set; }
        public static void InvalidateState() { }
        public static void Flush() { }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public int fontSize { get; set; } = 14;
        public bool dynamic => true;
        public string[] fontNames { get; set; } = new string[0];
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
        public static string[] GetOSInstalledFontNames() => new string[0];
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum IndexFormat { UInt16, UInt32 }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum CullMode { Off, Front, Back }
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Vulkan = 21 }
}
