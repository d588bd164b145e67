/*
 * OpenVR backend for desktop. VR starts on and cannot be toggled, with a mirror screen. It guesses
 * the headset from a substring of XRDevice.model and always reports a generic SteamVR controller.
 */
using System;
using System.Linq;
using GalvaRio;
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemOpenVR : VRSystemBase
    {
        public const string VR_CONTROLLER_OPENVR_CONTROLLER = "OpenVR Controller";

        public VRSystemOpenVR()
        {
        }

        protected override void Initialize_RuntimeInfo()
        {
            this.vrRuntimeInfo = new AppVRRuntimeInfo(
                XRSystemType.OpenVR,
                false,
                true, 
                true,
                AppConstant.QUALITY_LEVEL_VR_DESKTOP, 
                true);

            if (XRDevice.model != null)
            {
                // "Oculus" is tested before "Vive", and the match is case-sensitive. A model
                // matching neither, or a null model, gives Unknown.
                if (XRDevice.model.Contains("Oculus"))
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.OculusRift;
                else if (XRDevice.model.Contains("Vive"))
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.HTCVive;
                else
                    vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.Unknown;
            }
            else
            {
                Debug.LogError("VRSystemOpenVR.Initialize_RuntimeInfo(), XRDevice.model is null");
                vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.Unknown;
            }

            vrRuntimeInfo.xrController = XRControllerDeviceType.SteamVRGenericController;
        }

        protected override string[] GetControllerNameKeyword(XRNode nodeType)
        {
            // A joystick must contain both "OpenVR Controller" and a side word. Every node except
            // LeftHand, including the head, looks for "Right".
            return new string[] { VR_CONTROLLER_OPENVR_CONTROLLER, (nodeType == XRNode.LeftHand) ? "Left" : "Right" };
        }
    }
}
