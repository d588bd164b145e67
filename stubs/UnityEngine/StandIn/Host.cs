// Stand-in for the Unity engine: the host API the Player and the tests drive the engine with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly List<string> s_SceneOrder = new List<string>();
        internal static readonly Dictionary<string, Func<Object>> s_Resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised at the start of each Step, before Start/Update (main-thread dispatch hook).</summary>
        public static event Action onFrame;
        /// <summary>Raised by Reset after the engine state is cleared (for other stand-in parts holding static state).</summary>
        public static event Action onReset;
        internal static void RaiseFrame()
        {
            var f = onFrame;
            if (f != null) foreach (Action a in f.GetInvocationList()) try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void Reset()
        {
            Runtime.ResetAll();
            s_Scenes.Clear(); s_SceneOrder.Clear(); s_Resources.Clear(); s_Loaded.Clear();
            Input.ResetState(); Time.ResetState(); SceneManager.ResetState(); Application.ResetState(); Debug.ResetState();
            XR.XRSettings.ResetState(); QualitySettings.ResetState();
            gazeTarget = null; quitRequested = false; systemLanguage = SystemLanguage.English;
            onReset?.Invoke();
        }

        public static void Step() { Runtime.Step(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 20000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) { Step(); Thread.Sleep(1); }
            return condition();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }
        public static void RegisterResource(string path, Func<Object> load) { s_Resources[path] = load; s_Loaded.Remove(path); }

        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "PersistentData");
        public static string version { get; set; } = "1.0";
        public static bool quitRequested { get; internal set; }
        /// <summary>Application.systemLanguage (English unless set; Reset restores English).</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void MarkAsPrefab(GameObject go)
        {
            if (go.activeInHierarchy) Runtime.ChangeHierarchy(go, () => go.m_IsPrefab = true);
            else go.m_IsPrefab = true;
            if (go.transform.parent == null) go.m_Scene = null;
        }

        public static void PressKey(KeyCode key) { Input.s_PendingKeys.Enqueue(key); }
        public static void SetMouseButton(int button, bool down) { Input.s_PendingMouse.Enqueue((button, down)); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static Collider gazeTarget { get; set; }

        public static void SendApplicationFocus(bool focus) { Application.isFocused = focus; Application.RaiseFocus(focus); Runtime.Broadcast("OnApplicationFocus", focus); }
        public static void Quit()
        {
            Runtime.Broadcast("OnApplicationQuit", null);
            quitRequested = true;
        }
    }
}
