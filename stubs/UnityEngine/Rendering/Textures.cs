// Stand-in for the Unity engine: Texture, Texture2D (PNG/JPEG header sizes), RenderTexture, Sprite, Shader, Material, MaterialPropertyBlock.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, RFloat = 14, RGHalf = 25, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public TextureWrapMode wrapModeU { get { return wrapMode; } set { wrapMode = value; } }
        public TextureWrapMode wrapModeV { get { return wrapMode; } set { wrapMode = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public Vector2 texelSize => new Vector2(m_Width == 0 ? 0 : 1f / m_Width, m_Height == 0 ? 0 : 1f / m_Height);
        public IntPtr GetNativeTexturePtr() => new IntPtr(GetInstanceID());
        public uint updateCount { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;
        bool m_Mip;
        public TextureFormat format { get; private set; }
        public static Texture2D whiteTexture => Solid(Color.white);
        public static Texture2D blackTexture => Solid(Color.black);
        public static Texture2D grayTexture => Solid(Color.gray);
        static Texture2D Solid(Color c) { var t = new Texture2D(4, 4); var p = new Color[16]; for (int i = 0; i < 16; i++) p[i] = c; t.SetPixels(p); t.Apply(); return t; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat; m_Mip = mipChain;
        }
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex) => new Texture2D(width, height, format, mipChain, linear);
        public void UpdateExternalTexture(IntPtr nativeTex) { }
        public override int mipmapCount { get { if (!m_Mip) return 1; int n = 1, s = Math.Max(m_Width, m_Height); while (s > 1) { s >>= 1; n++; } return n; } }
        public bool isReadable => true;

        Color32[] Pixels() { if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)]; return m_Pixels; }
        public Color GetPixel(int x, int y) { var p = Pixels(); if (p.Length == 0) return Color.clear; x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); return p[y * m_Width + x]; }
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * m_Width), (int)(v * m_Height));
        public void SetPixel(int x, int y, Color c) { var p = Pixels(); if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) p[y * m_Width + x] = c; }
        public Color[] GetPixels() { var p = Pixels(); var r = new Color[p.Length]; for (int i = 0; i < p.Length; i++) r[i] = p[i]; return r; }
        public Color32[] GetPixels32() => (Color32[])Pixels().Clone();
        public void SetPixels(Color[] colors) { var p = Pixels(); for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
        public void SetPixels(int x, int y, int w, int h, Color[] colors) { for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]); }
        public void SetPixels32(Color32[] colors) { var p = Pixels(); Array.Copy(colors, p, Math.Min(colors.Length, p.Length)); }
        public void Apply() { updateCount++; }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { updateCount++; }
        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = null; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; m_Mip = hasMipMap; return Resize(width, height); }
        public void Reinitialize(int width, int height) { Resize(width, height); }
        public void Compress(bool highQuality) { }
        public void LoadRawTextureData(byte[] data) { }
        public byte[] GetRawTextureData() { var p = Pixels(); var b = new byte[p.Length * 4]; for (int i = 0; i < p.Length; i++) { b[i * 4] = p[i].r; b[i * 4 + 1] = p[i].g; b[i * 4 + 2] = p[i].b; b[i * 4 + 3] = p[i].a; } return b; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        /// <summary>Reads the size from a PNG (IHDR) or JPEG (SOFn) header; false for other data. Pixels are not decoded.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ReadImageSize(data, out int w, out int h))
            {
                m_Width = m_Height = 8; m_Pixels = null;
                return false;
            }
            m_Width = w; m_Height = h; m_Pixels = null; format = TextureFormat.RGBA32; updateCount++;
            return true;
        }
        public bool LoadRawImage(byte[] data) => LoadImage(data);
        internal static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i++; if (m != 0xFF) i++; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    if (m == 0xD9 || m == 0xDA) return false;
                    i += 2 + len;
                }
            }
            return false;
        }

        /// <summary>A valid PNG of the texture's size and pixels (RGBA, stored deflate).</summary>
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height); var p = Pixels();
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { var c = p.Length == 0 ? new Color32() : p[y * m_Width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var o = new MemoryStream();
            o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13]; BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        public byte[] EncodeToJPG(int quality = 75) => EncodeToPNG();
        static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, data.Length); s.Write(len, 0, 4);
            var td = new byte[4 + data.Length]; for (int i = 0; i < 4; i++) td[i] = (byte)type[i]; Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            var c = new byte[4]; BE(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public static RenderTexture active { get; set; }
        public bool Create() { created = true; return true; }
        bool created;
        public bool IsCreated() => created;
        public void Release() { created = false; }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum SpriteMeshType { FullRect, Tight }
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders) { if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader { name = name }; return s; }
        }
        public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
        internal static string IdToName(int id) { lock (s_Ids) { foreach (var kv in s_Ids) if (kv.Value == id) return kv.Key; } return "#" + id; }
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;
        public static void SetGlobalFloat(string name, float v) { s_Globals[name] = v; }
        public static void SetGlobalColor(string name, Color v) { s_Globals[name] = v; }
        public static void SetGlobalVector(string name, Vector4 v) { s_Globals[name] = v; }
        public static void SetGlobalTexture(string name, Texture v) { s_Globals[name] = v; }
        public static void SetGlobalInt(string name, int v) { s_Globals[name] = v; }
        public static void EnableKeyword(string k) { s_Globals["kw:" + k] = true; }
        public static void DisableKeyword(string k) { s_Globals.Remove("kw:" + k); }
        public static bool IsKeywordEnabled(string k) => s_Globals.ContainsKey("kw:" + k);
    }

    /// <summary>Material as a dictionary of named properties and keywords.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
            foreach (var k in source.m_Keywords) m_Keywords.Add(k);
        }
        public Material(string contents) : this(Shader.Find("Standard")) { }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public int passCount => 1;
        public string[] shaderKeywords { get { var a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; } set { m_Keywords.Clear(); foreach (var k in value ?? new string[0]) m_Keywords.Add(k); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out var v) && v is T t ? t : def;
        static string N(int id) => Shader.IdToName(id);
        public bool HasProperty(string name) => m_Props.ContainsKey(name) || name == "_Color" || name == "_MainTex";
        public bool HasProperty(int id) => HasProperty(N(id));
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public void SetColor(int id, Color v) { SetColor(N(id), v); }
        public Color GetColor(string n) => Get(n, n == "_Color" ? Color.white : Color.clear);
        public Color GetColor(int id) => GetColor(N(id));
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public void SetTexture(int id, Texture v) { SetTexture(N(id), v); }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public Texture GetTexture(int id) => GetTexture(N(id));
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(N(id), v); }
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(N(id));
        public void SetInt(string n, int v) { m_Props[n] = (float)v; }
        public void SetInt(int id, int v) { SetInt(N(id), v); }
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
        public void SetVector(int id, Vector4 v) { SetVector(N(id), v); }
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public Vector4 GetVector(int id) => GetVector(N(id));
        public void SetMatrix(string n, Matrix4x4 v) { m_Props[n] = v; }
        public Matrix4x4 GetMatrix(string n) => Get(n, Matrix4x4.identity);
        public void SetFloatArray(string n, float[] v) { m_Props[n] = v; }
        public void SetTextureScale(string n, Vector2 v) { m_Props[n + "_ST.scale"] = v; }
        public void SetTextureScale(int id, Vector2 v) { SetTextureScale(N(id), v); }
        public Vector2 GetTextureScale(string n) => Get(n + "_ST.scale", Vector2.one);
        public void SetTextureOffset(string n, Vector2 v) { m_Props[n + "_ST.offset"] = v; }
        public void SetTextureOffset(int id, Vector2 v) { SetTextureOffset(N(id), v); }
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
        public void EnableKeyword(string k) { m_Keywords.Add(k); }
        public void DisableKeyword(string k) { m_Keywords.Remove(k); }
        public bool IsKeywordEnabled(string k) => m_Keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value; }
        public bool SetPass(int pass) => true;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public bool isEmpty => m_Props.Count == 0;
        public void Clear() { m_Props.Clear(); }
        static string N(int id) => Shader.IdToName(id);
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public void SetTexture(int id, Texture v) { SetTexture(N(id), v); }
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public void SetColor(int id, Color v) { SetColor(N(id), v); }
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public void SetFloat(int id, float v) { SetFloat(N(id), v); }
        public void SetInt(string n, int v) { m_Props[n] = (float)v; }
        public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
        public void SetVector(int id, Vector4 v) { SetVector(N(id), v); }
        public void SetMatrix(string n, Matrix4x4 v) { m_Props[n] = v; }
        public void SetFloatArray(string n, float[] v) { m_Props[n] = v; }
        public Texture GetTexture(string n) => m_Props.TryGetValue(n, out var v) ? v as Texture : null;
        public Color GetColor(string n) => m_Props.TryGetValue(n, out var v) && v is Color c ? c : Color.clear;
        public float GetFloat(string n) => m_Props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public Vector4 GetVector(string n) => m_Props.TryGetValue(n, out var v) && v is Vector4 f ? f : Vector4.zero;
        internal void CopyFrom(MaterialPropertyBlock o) { m_Props.Clear(); foreach (var kv in o.m_Props) m_Props[kv.Key] = kv.Value; }
    }
}
