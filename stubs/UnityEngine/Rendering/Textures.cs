// Stand-in for the Unity engine: Texture, Texture2D (PNG/JPEG header sizes), RenderTexture, Sprite, Shader, Material, MaterialPropertyBlock.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat }
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public uint updateCount { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color32[] m_Pixels;
        bool m_Mip;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat; m_Mip = mipChain;
        }

        public void Apply() { updateCount++; }

        /// <summary>Reads the size from a PNG (IHDR) or JPEG (SOFn) header; false for other data. Pixels are not decoded.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored here. In Unity, passing true frees the CPU copy after upload,
        /// so scripts can no longer read the pixels.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ReadImageSize(data, out int w, out int h))
            {
                // On failure Unity's texture becomes an 8x8 placeholder image; here only the size
                // becomes 8x8, and no pixels exist either way.
                m_Width = m_Height = 8; m_Pixels = null;
                return false;
            }
            m_Width = w; m_Height = h; m_Pixels = null; format = TextureFormat.RGBA32; updateCount++;
            return true;
        }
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
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
    }

    public enum SpriteMeshType { FullRect, Tight }
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector4 border { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name yields a shader, created and cached on first request. Unity's
            // Shader.Find returns null for a shader it cannot find.
            lock (s_Shaders) { if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader { name = name }; return s; }
        }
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
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords { get { var a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; } set { m_Keywords.Clear(); foreach (var k in value ?? new string[0]) m_Keywords.Add(k); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        T Get<T>(string n, T def) => m_Props.TryGetValue(n, out var v) && v is T t ? t : def;
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public Color GetColor(string n) => Get(n, n == "_Color" ? Color.white : Color.clear);
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureScale(string n, Vector2 v) { m_Props[n + "_ST.scale"] = v; }
        public Vector2 GetTextureScale(string n) => Get(n + "_ST.scale", Vector2.one);
        public void SetTextureOffset(string n, Vector2 v) { m_Props[n + "_ST.offset"] = v; }
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
        public void EnableKeyword(string k) { m_Keywords.Add(k); }
        public void DisableKeyword(string k) { m_Keywords.Remove(k); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public void Clear() { m_Props.Clear(); }
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        internal void CopyFrom(MaterialPropertyBlock o) { m_Props.Clear(); foreach (var kv in o.m_Props) m_Props[kv.Key] = kv.Value; }
    }
}
