// Stand-in for the Unity engine: Application, Time, Screen, SystemInfo, QualitySettings, PlayerPrefs and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Lumin = 33, Stadia = 34
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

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
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), "StandInCache"); Directory.CreateDirectory(p); return p; } }
        public static string consoleLogPath => "";
        /// <summary>The device this app is built for: its Google VR backend is the Cardboard one, on Android.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool isBatchMode => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Unknown;
        public static string installerName => "";
        public static string productName => "PanoramaVideoDemo";
        public static string companyName => "";
        public static string identifier => "com.standin.panoramavideodemo";
        public static string unityVersion => "2019.4.0f1";
        public static string buildGUID => "";
        public static bool genuine => true;
        public static SystemLanguage systemLanguage => Host.systemLanguage;
        public static void Quit() { if (Host.quitRequested) return; quitting?.Invoke(); Host.Quit(); }
        public static void Quit(int exitCode) { Quit(); }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static bool CanStreamedLevelBeLoaded(string levelName) => Host.s_Scenes.ContainsKey(levelName);
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0 && levelIndex < Host.s_SceneOrder.Count;
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { var op = new AsyncOperation(); op.Complete(); return op; }
        internal static void RaiseFocus(bool f) { focusChanged?.Invoke(f); }
    }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Time
    {
        public const float kStep = 1f / 60f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad => time - s_LevelLoadTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static double timeAsDouble => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => time;
        public static float fixedUnscaledTime => unscaledTime;
        public static float smoothDeltaTime => deltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
        static float s_LevelLoadTime;
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = kStep; unscaledTime += kStep;
            deltaTime = kStep * timeScale; time += deltaTime;
        }
        internal static void MarkLevelLoad() { s_LevelLoadTime = time; }
        internal static void ResetState() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; frameCount = 0; timeScale = 1; s_LevelLoadTime = 0; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceModel => "StandIn PC";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceUniqueIdentifier => "standin-0000000000000000";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily => RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? OperatingSystemFamily.Windows : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Linux;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2400;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 2048;
        public static string graphicsDeviceName => "StandIn GPU";
        public static string graphicsDeviceVendor => "StandIn";
        public static string graphicsDeviceVersion => "OpenGL 4.5";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.OpenGLCore;
        public static int graphicsShaderLevel => 50;
        public static bool graphicsUVStartsAtTop => false;
        public static int maxTextureSize => 8192;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsAudio => true;
        public static bool supportsVibration => false;
        public static int batteryLevel => -1;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 3;
        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int pixelLightCount { get; set; } = 4;
        public static float shadowDistance { get; set; } = 40;
        public static ColorSpace activeColorSpace => ColorSpace.Gamma;
        internal static void ResetState() { s_Level = 3; vSyncCount = 1; antiAliasing = 0; }
    }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    /// <summary>PlayerPrefs kept in memory (the stand-in keeps no registry).</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => s_Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        public static void Save() { }
    }
}
