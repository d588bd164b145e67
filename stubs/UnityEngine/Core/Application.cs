// Stand-in for the Unity engine: Application, Time, Screen, SystemInfo, QualitySettings and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Unknown, Store }
    public enum SystemLanguage { English = 10, German = 15 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        static readonly System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)> s_OffThread = new System.Collections.Concurrent.ConcurrentQueue<(string, string, LogType)>();
        /// <summary>Messages logged off the main thread reach logMessageReceived at the next frame start, on the main thread.</summary>
        internal static void RaiseLog(string c, string s, LogType t)
        {
            logMessageReceivedThreaded?.Invoke(c, s, t);
            if (!Runtime.IsMainThread) { s_OffThread.Enqueue((c, s, t)); return; }
            Deliver(c, s, t);
        }
        internal static void DrainLogs() { while (s_OffThread.TryDequeue(out var m)) Deliver(m.Item1, m.Item2, m.Item3); }
        static void Deliver(string c, string s, LogType t)
        {
            var h = logMessageReceived;
            if (h != null) foreach (LogCallback d in h.GetInvocationList()) try { d(c, s, t); } catch (Exception) { }
        }
        internal static void ResetState()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; focusChanged = null; s_OffThread.Clear();
            isFocused = true; runInBackground = false; targetFrameRate = -1;
        }

        public static string persistentDataPath { get { Directory.CreateDirectory(Host.persistentDataPath); return Host.persistentDataPath; } }
        public static string version => Host.version;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>The device this app is built for: its Google VR backend is the Cardboard one, on Android.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is fixed at local-network reachability, where Unity reports the device's actual
        /// network state.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Unknown;
        public static string installerName => "";
        public static SystemLanguage systemLanguage => Host.systemLanguage;
        /// <summary>
        /// Unlike Unity's Application.Quit, which ends the player, this only raises quitting and
        /// then Host.Quit, which broadcasts OnApplicationQuit and sets a flag while the process
        /// keeps running; any call after the first does nothing.
        /// </summary>
        public static void Quit() { if (Host.quitRequested) return; quitting?.Invoke(); Host.Quit(); }
        /// <summary>
        /// Unity opens the URL in the system browser, but this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static bool CanStreamedLevelBeLoaded(string levelName) => Host.s_Scenes.ContainsKey(levelName);
        internal static void RaiseFocus(bool f) { focusChanged?.Invoke(f); }
    }

    public static class Time
    {
        public const float kStep = 1f / 60f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the stepped clock, not wall-clock time as in Unity, so it advances exactly as
        /// unscaledTime does.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Each call counts as one frame of exactly kStep seconds, unlike Unity's measured frame
        /// time, so 60 calls add one second of unscaled time.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = kStep; unscaledTime += kStep;
            deltaTime = kStep * timeScale; time += deltaTime;
        }
        internal static void ResetState() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; timeScale = 1; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920×1080 and the dpi at 96, where Unity reports the actual
        /// display.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The device model and memory and texture sizes are fixed values, unlike Unity, which
        /// reads them from the hardware.
        /// </summary>
        public static string deviceModel => "StandIn PC";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        public static bool graphicsUVStartsAtTop => false;
        public static int maxTextureSize => 8192;
    }

    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 3;
        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        /// <summary>
        /// applyExpensiveChanges is ignored, and the index only selects one of the six names.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        internal static void ResetState() { s_Level = 3; vSyncCount = 1; antiAliasing = 0; }
    }
}
