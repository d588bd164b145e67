// Stand-in for the Unity engine: Scene, SceneManager (scenes built by the Host's registered builders).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity also defines Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene : IEquatable<Scene>
    {
        readonly Runtime.SceneData m_Data;
        internal Scene(Runtime.SceneData d) { m_Data = d; }
        public string name => m_Data?.name;
        public int handle => m_Data == null ? 0 : m_Data.GetHashCode();
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly List<Runtime.SceneData> s_Loaded = new List<Runtime.SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        internal static void ResetState() { s_Loaded.Clear(); s_Pending.Clear(); sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static Scene GetActiveScene() => Runtime.CurrentScene.handle;

        static bool Check(string name)
        {
            if (name != null && Host.s_Scenes.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { if (Check(sceneName)) s_Pending.Add((sceneName, mode, null)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Check(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, op));
            return op;
        }

        static void Unload(Runtime.SceneData d)
        {
            foreach (var g in Runtime.SceneRoots(d)) Runtime.DestroyNow(g);
            s_Loaded.Remove(d);
            sceneUnloaded?.Invoke(d.handle);
        }

        /// <summary>Runs requested loads: at frame start the async ones (a frame after the request), at frame end the plain ones.</summary>
        internal static void ProcessPending(bool frameStart)
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (frameStart != (p.op != null)) continue;
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                s_Pending.Remove(p);
                Load(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var d = Runtime.NewScene(name, Host.s_SceneOrder.IndexOf(name));
            var old = Runtime.CurrentScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToArray()) Unload(s);
                foreach (var g in Runtime.SceneRoots(old)) Runtime.DestroyNow(g);
                Runtime.CurrentScene = d;
            }
            s_Loaded.Add(d);
            var prev = Runtime.CurrentScene;
            Runtime.CurrentScene = d;
            try { Host.s_Scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Runtime.CurrentScene = mode == LoadSceneMode.Single ? d : prev; }
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old.handle, d.handle);
            var h = sceneLoaded;
            if (h != null) foreach (UnityEngine.Events.UnityAction<Scene, LoadSceneMode> a in h.GetInvocationList())
                    try { a(d.handle, mode); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
