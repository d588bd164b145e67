/*
 * Fallback backend for running without any VR: no head or controller device, not togglable, and
 * the high non-VR graphics quality level.
 */
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemNone : VRSystemBase
    {
        public VRSystemNone()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Keeps the app running while it is not focused. This is set after base.Initialize has
            // built the runtime info.
            Application.runInBackground = true;
        }

        protected override void Initialize_RuntimeInfo()
        {
            this.vrRuntimeInfo = new AppVRRuntimeInfo(XRSystemType.NoneVR, false, false, false,
                AppConstant.QUALITY_LEVEL_NOVR_HIGH, false);
            vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.None;
            vrRuntimeInfo.xrController = XRControllerDeviceType.None;
        }
    }
}
