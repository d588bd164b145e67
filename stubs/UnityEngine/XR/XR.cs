// Stand-in for the Unity engine: legacy built-in XR (XRSettings as state, XRDevice absent, InputTracking with no nodes).
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }
    public enum TrackingSpaceType { Stationary, RoomScale }
    public enum UserPresenceState { Unsupported = -1, NotPresent = 0, Present = 1, Unknown = 2 }
    public enum GameViewRenderMode { None, LeftEye, RightEye, BothEyes, OcclusionMesh }
    public enum TrackingOriginModeFlags { Unknown = 0, Device = 1, Floor = 2, TrackingReference = 4 }

    public struct XRNodeState
    {
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }
        public ulong uniqueID { get; set; }
        public Vector3 position { set { } }
        public Quaternion rotation { set { } }
        public bool TryGetPosition(out Vector3 position) { position = Vector3.zero; return false; }
        public bool TryGetRotation(out Quaternion rotation) { rotation = Quaternion.identity; return false; }
    }

    public static class XRSettings
    {
        static bool s_Enabled;
        static string s_Loaded = "";
        public static bool enabled { get { return s_Enabled; } set { s_Enabled = value && s_Loaded != ""; } }
        public static string loadedDeviceName => s_Loaded;
        public static bool isDeviceActive => s_Enabled && s_Loaded != "";
        public static string[] supportedDevices { get; } = { "None", "cardboard", "daydream", "Oculus", "OpenVR", "MockHMD" };
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;
        public static int eyeTextureWidth => s_Enabled ? Screen.width / 2 : 0;
        public static int eyeTextureHeight => s_Enabled ? Screen.height : 0;
        public static RenderTextureDescriptor eyeTextureDesc => new RenderTextureDescriptor(eyeTextureWidth, eyeTextureHeight);
        public static bool showDeviceView { get; set; } = true;
        public static GameViewRenderMode gameViewRenderMode { get; set; } = GameViewRenderMode.LeftEye;
        public static bool useOcclusionMesh { get; set; } = true;
        public static float occlusionMaskScale { get; set; } = 1f;
        /// <summary>Loads at the end of the frame, as Unity does; "" or "None" unloads.</summary>
        public static void LoadDeviceByName(string deviceName) { LoadDeviceByName(new[] { deviceName }); }
        public static void LoadDeviceByName(string[] prioritizedDeviceNameList)
        {
            string pick = "";
            foreach (var n in prioritizedDeviceNameList ?? new string[0])
            {
                if (string.IsNullOrEmpty(n) || n.Equals("None", StringComparison.OrdinalIgnoreCase)) { pick = ""; break; }
                if (Array.Exists(supportedDevices, d => d.Equals(n, StringComparison.OrdinalIgnoreCase))) { pick = n; break; }
            }
            s_Loaded = pick;
            if (pick == "") s_Enabled = false;
        }
        internal static void ResetState() { s_Enabled = false; s_Loaded = ""; eyeTextureResolutionScale = 1; renderViewportScale = 1; }
    }

    public static class XRDevice
    {
        public static bool isPresent => false;
        public static string model => "";
        public static float refreshRate => 0f;
        public static UserPresenceState userPresence => UserPresenceState.Unsupported;
        public static float fovZoomFactor { get; set; } = 1f;
        static TrackingSpaceType s_Space = TrackingSpaceType.Stationary;
        public static bool SetTrackingSpaceType(TrackingSpaceType type) { s_Space = type; return true; }
        public static TrackingSpaceType GetTrackingSpaceType() => s_Space;
        public static IntPtr GetNativePtr() => IntPtr.Zero;
        public static event Action<string> deviceLoaded;
    }

    public static class InputTracking
    {
        public static event Action<XRNodeState> trackingAcquired;
        public static event Action<XRNodeState> trackingLost;
        public static event Action<XRNodeState> nodeAdded;
        public static event Action<XRNodeState> nodeRemoved;
        public static bool disablePositionalTracking { get; set; }
        public static void GetNodeStates(List<XRNodeState> nodeStates) { nodeStates.Clear(); }
        public static Vector3 GetLocalPosition(XRNode node) => Vector3.zero;
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static void Recenter() { }
        public static string GetNodeName(ulong uniqueID) => "";
    }

    public struct InputFeatureUsage<T> { public string name { get; } public InputFeatureUsage(string name) { this.name = name; } }
}

namespace UnityEngine
{
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) { this.width = width; this.height = height; }
        public int width { get; set; }
        public int height { get; set; }
    }
}
