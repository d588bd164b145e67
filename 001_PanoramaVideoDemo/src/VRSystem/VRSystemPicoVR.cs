/*
 * Pico backend: a fixed Pico head and controller, VR on and not togglable, and the high mobile
 * graphics quality level.
 */
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemPicoVR : VRSystemBase
    {
        public VRSystemPicoVR() { }

        protected override void Initialize_RuntimeInfo()
        {
            this.vrRuntimeInfo = new AppVRRuntimeInfo(
                XRSystemType.PicoVR,
                false,
                true,
                true,
                AppConstant.QUALITY_LEVEL_VR_MOBILE_HIGH,
                false);

            vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.PicoHead;
            vrRuntimeInfo.xrController = XRControllerDeviceType.PicoController;
            // Clears the unityVRSystem flag, which the base constructor sets to true for every
            // other backend.
            vrRuntimeInfo.unityVRSystem = false;
        }
    }
}
