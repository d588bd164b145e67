// Stand-in for the Unity engine: legacy built-in XR (XRSettings as state, XRDevice absent, InputTracking with no nodes).
using System;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5 }
    public enum TrackingSpaceType { Stationary }

    public struct XRNodeState
    {
        public XRNode nodeType { get; set; }
        public bool tracked { get; set; }
        public ulong uniqueID { get; set; }
    }

    public static class XRSettings
    {
        static bool s_Enabled;
        static string s_Loaded = "";
        public static bool enabled { get { return s_Enabled; } set { s_Enabled = value && s_Loaded != ""; } }
        public static string loadedDeviceName => s_Loaded;
        public static string[] supportedDevices { get; } = { "None", "cardboard", "daydream", "Oculus", "OpenVR", "MockHMD" };
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;
        /// <summary>Loads at the end of the frame, as Unity does; "" or "None" unloads.</summary>
        public static void LoadDeviceByName(string deviceName) { LoadDeviceByName(new[] { deviceName }); }
        /// <summary>
        /// This stub changes loadedDeviceName within the call. Unity does not apply a device load
        /// within the call itself.
        /// </summary>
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
        public static string model => "";
        static TrackingSpaceType s_Space = TrackingSpaceType.Stationary;
        public static bool SetTrackingSpaceType(TrackingSpaceType type) { s_Space = type; return true; }
    }

    public static class InputTracking
    {
        public static event Action<XRNodeState> trackingAcquired;
        public static event Action<XRNodeState> trackingLost;
        public static event Action<XRNodeState> nodeAdded;
        public static event Action<XRNodeState> nodeRemoved;
        public static bool disablePositionalTracking { get; set; }
        /// <summary>
        /// Always identity in this stub. Unity returns the node's tracked rotation.
        /// </summary>
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static void Recenter() { }
    }
}
