/*
 * Oculus backend. It picks the headset and controller from the platform and XRDevice.model, and
 * chooses the quality level and mirror screen by platform. Controller detection matches joystick
 * names against Oculus keywords.
 */
using GalvaRio;
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemOculus : VRSystemBase
    {
        public const string VR_CONTROLLER_OCULUS_TOUCH = "Oculus Touch";
        public const string VR_CONTROLLER_OCULUS_GO = "Oculus Tracked Remote";
        public const string VR_CONTROLLER_OCULUS_REMOTE = "Oculus Remote";

        public VRSystemOculus() { }

        protected override void Initialize_RuntimeInfo()
        {
            // VR starts enabled and cannot be toggled. The mirror screen is on everywhere except
            // Android.
            this.vrRuntimeInfo = new AppVRRuntimeInfo(
                XRSystemType.Oculus,
                false,
                true,
                true,
                PlatformSpec.IsAndroid() ? AppConstant.QUALITY_LEVEL_VR_MOBILE_HIGH : AppConstant.QUALITY_LEVEL_VR_DESKTOP,
                !PlatformSpec.IsAndroid());

            if (PlatformSpec.IsAndroid())
            {
                // Check Oculus VR Device type
                if (XRDevice.model.Equals("Oculus Go"))
                {
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.OculusGo;
                    vrRuntimeInfo.xrController = XRControllerDeviceType.OculusGoController;
                }
                else if (XRDevice.model.Equals("Oculus Quest"))
                {
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.OculusQuest;
                    vrRuntimeInfo.xrController = XRControllerDeviceType.OculusQuestController;
                }
                else
                {
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.GearVR;
                    vrRuntimeInfo.xrController = XRControllerDeviceType.GearVRController;
                }
            }
            else
            {
                vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.OculusRift;
                vrRuntimeInfo.xrController = XRControllerDeviceType.OculusTouch;
            }
        }

        protected override string[] GetControllerNameKeyword(XRNode nodeType)
        {
            if (vrRuntimeInfo.xrController == XRControllerDeviceType.OculusTouch)
            {
                // Touch controllers are told apart by hand: any node other than LeftHand looks for
                // "Right".
                return new string[] { VR_CONTROLLER_OCULUS_TOUCH, (nodeType == XRNode.LeftHand) ? "Left" : "Right" };
            }
            else //OCULUS GO
            {
                // Every controller type other than OculusTouch uses the single tracked-remote
                // keyword, which includes Quest and Gear VR controllers.
                return new string[] { VR_CONTROLLER_OCULUS_GO };
            }
        }
    }
}
