/*
 * Holds what a VR system detected at startup: the XR system, head device and controller, plus
 * flags for toggling, default enable, high quality, a mirror screen and a graphics quality level.
 * Each VRSystemBase subclass builds one in Initialize_RuntimeInfo and then sets the head and
 * controller fields itself.
 */
namespace PanoramaVideoDemo.VRSystem
{
    public class AppVRRuntimeInfo
    {
        internal bool unityVRSystem;

        internal XRSystemType xrSystem;
        internal XRHeadDeviceType xrHeadDevice;
        internal XRControllerDeviceType xrController;

        internal bool xrTogglable;
        internal bool xrDefaultEnable;
        internal bool xrHighQuality;
        internal bool extraScreen;
        internal int graphicQualityLevel;

        /// <summary>
        /// Starts with no head or controller and unityVRSystem true. Subclasses overwrite these
        /// right after construction.
        /// </summary>
        public AppVRRuntimeInfo(XRSystemType initXRSystem)
        {
            xrSystem = initXRSystem;
            xrHeadDevice = XRHeadDeviceType.None;
            xrController = XRControllerDeviceType.None;
            unityVRSystem = true;
        }

        /// <summary>
        /// Chains to the first constructor first, so the device defaults are set before the five
        /// flags are copied.
        /// </summary>
        public AppVRRuntimeInfo(XRSystemType initXRSystem, bool togglable, bool defaultEnable, bool highQuality, int qualityLevel, bool mirrorScreen) :
        this(initXRSystem)
        {
            xrTogglable = togglable;
            xrDefaultEnable = defaultEnable;
            xrHighQuality = highQuality;
            graphicQualityLevel = qualityLevel;
            extraScreen = mirrorScreen;
        }

        public override string ToString()
        {
            // Lists only the system and devices, not the flags. VRSystemBase.Initialize logs this
            // text.
            return string.Format("System={0}, Head={1}, Controller={2}", xrSystem, xrHeadDevice, xrController);
        }
    }
}
