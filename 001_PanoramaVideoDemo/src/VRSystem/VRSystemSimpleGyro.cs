/*
 * Mono gyro-camera backend with no controller and no stereo. VR is off and not togglable, and it
 * uses the low mobile quality level.
 */
namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemSimpleGyro : VRSystemBase
    {
        public VRSystemSimpleGyro()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Runs after base.Initialize and empties the node set, so no XR node changes are
            // tracked for this backend.
            m_DetectNodeChange.Clear();
        }

        protected override void Initialize_RuntimeInfo()
        {
            this.vrRuntimeInfo = new AppVRRuntimeInfo(XRSystemType.SimpleGyroMono, false, false,
                false, AppConstant.QUALITY_LEVEL_VR_MOBILE_LOW, false);
            vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.SimpleGyroCam;
            vrRuntimeInfo.xrController = XRControllerDeviceType.None;
        }
    }
}
