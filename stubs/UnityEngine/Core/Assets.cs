// Stand-in for the Unity engine: Resources, TextAsset, AssetBundle.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            if (!Host.s_Loaded.TryGetValue(path, out var o) || o == null)
            {
                if (!Host.s_Resources.TryGetValue(path, out var f)) return null;
                o = f();
                if (o is GameObject go && !go.m_IsPrefab) Host.MarkAsPrefab(go);
                Host.s_Loaded[path] = o;
            }
            return systemTypeInstance.IsInstanceOfType(o) ? o : (o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : null);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    /// <summary>
    /// Stand-in: a bundle file heads itself "UnityFS"; its header text names its prefabs ("prefab NAME").
    /// Any other file is refused with null, and an asset the header does not name loads as null.
    /// </summary>
    public class AssetBundle : Object
    {
        string[] m_Names;
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var header = Encoding.ASCII.GetString(File.ReadAllBytes(path).Take(4096).ToArray());
            if (!header.StartsWith("UnityFS\0")) return null;
            var names = Regex.Matches(header, @"prefab ([^,\0]+)").Select(m => m.Groups[1].Value).ToArray();
            return new AssetBundle { m_Names = names, name = Path.GetFileName(path) };
        }
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            // Unity returns the object stored in the bundle, but here each matching call builds a
            // new empty GameObject that only carries the asset's name.
            if ((type == typeof(GameObject) || type == typeof(Object)) && m_Names.Contains(Path.GetFileNameWithoutExtension(name)))
            {
                var go = new GameObject(Path.GetFileNameWithoutExtension(name));
                Host.MarkAsPrefab(go);
                return go;
            }
            return null;
        }
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so objects already loaded from the bundle stay alive,
        /// unlike Unity, which destroys them when the argument is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }
}
