/*
 * Google VR (Cardboard) backend. The runtime info it builds is always Cardboard with no
 * controller, and stereo is off by default. SwitchStereoView starts coroutines on
 * AppManager.instance, since this class is not a MonoBehaviour. Those coroutines load the matching
 * XR device by name, turn XR on or off across several frames, and finally raise nodeChangedEvent.
 * When the experimental profile option is on, enabling also sets a Cardboard viewer profile
 * through the native gvr library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.XR;

namespace PanoramaVideoDemo.VRSystem
{
    public class VRSystemGoogleVR : VRSystemBase
    {
        public const string VR_CONTROLLER_DAYDREAM = "Daydream";

        //部分手机不支持VR，但可以强制开启VR模式
        static readonly string[] FORCE_VR_DEVICE_NAME_MODEL = new string[]
        {
        };

        /// <summary>
        /// Set by Initialize so the first SwitchStreoView call runs a coroutine even if
        /// XRSettings.enabled already matches the request.
        /// </summary>
        bool firstTimeLoad = false;

        public VRSystemGoogleVR()
        {
        }

        /// <summary>
        /// Native entry points in the gvr plugin. Both take the GVR context pointer obtained from
        /// GvrSettings.
        /// </summary>
        [DllImport("gvr")]
        private static extern bool gvr_set_default_viewer_profile(IntPtr gvr_context, [MarshalAs(UnmanagedType.LPStr)] string viewer_profile_uri);

        [DllImport("gvr")]
        private static extern void gvr_refresh_viewer_profile(IntPtr gvr_context);

        // Helper function to get GVR device name
        private string GetVRDeviceName()
        {
            // GVR SDK does not support VR on Unity Editor.
            if (Application.isEditor)
            {
                // The GVR SDK does not support VR in the Unity Editor, so the editor is always
                // given the name "None".
                return "None";
            }

            // Initialize_RuntimeInfo always sets the head to Cardboard, so on a device this
            // returns "cardboard".
            if (vrRuntimeInfo.xrHeadDevice == XRHeadDeviceType.Cardboard)
            {
                return "cardboard";
            }
            else
            {
                // Daydream supports both Cardboard and Daydream at runtim.
                return "daydream";
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Set after base.Initialize.
            firstTimeLoad = true;
        }

        protected override void Initialize_RuntimeInfo()
        {
            // If the device model contains a listed substring, VR starts on and cannot be toggled.
            // Otherwise it is togglable and starts off.
            bool forceVR = FORCE_VR_DEVICE_NAME_MODEL.Length > 0 && Array.FindIndex(FORCE_VR_DEVICE_NAME_MODEL, x => SystemInfo.deviceModel.Contains(x)) > -1;
            if (forceVR)
            {
                Debug.Log("VRSystemGoogleVR.Initialize_RuntimeInfo() device is recognized as a valid VR Device!");
            }

            this.vrRuntimeInfo = new AppVRRuntimeInfo(XRSystemType.GoogleVR, !forceVR, forceVR, false, AppConstant.QUALITY_LEVEL_VR_MOBILE_LOW, false);
            vrRuntimeInfo.xrHeadDevice = XRHeadDeviceType.Cardboard;
            vrRuntimeInfo.xrController = XRControllerDeviceType.None;
        }

        public override bool IsControllerConnected(XRNode nodeType)
        {
            return false;
        }

        protected override string[] GetControllerNameKeyword(XRNode nodeType)
        {
            return new string[] { VR_CONTROLLER_DAYDREAM };
        }

        /// <summary>
        /// If there is no AppManager, this returns before firstTimeLoad is cleared, so the
        /// first-call override still applies on the next call.
        /// </summary>
        public override void SwitchStereoView(bool enableStereo)
        {
            if (AppManager.instance == null)
            {
                return;
            }

            if (enableStereo)
            {
                if (!XRSettings.enabled || firstTimeLoad)
                {
                    AppManager.instance.StartCoroutine(EnableCardboardVR());
                }
            }
            else
            {
                if (XRSettings.enabled || firstTimeLoad)
                {
                    AppManager.instance.StartCoroutine(DisableCardboardVR());
                }
            }

            // Cleared after every call that gets past the AppManager check. From then on, a
            // coroutine starts only when the request differs from XRSettings.enabled.
            firstTimeLoad = false;
        }

        // Disable cardboard view. Load 3D eye textures.
        private IEnumerator DisableCardboardVR()
        {
            // Each yield return null waits one frame. The device switch and the enable flag need
            // frames to settle between them.
            yield return null;

            // Handle for Daydream case (GVR SDK does not detect Daydream support at runtime.)
            if (!XRSettings.loadedDeviceName.Equals(GetVRDeviceName()))
            {
                // Reloads the device only when a different one is loaded, which covers Daydream,
                // since the GVR SDK does not detect Daydream support at runtime.
                XRSettings.LoadDeviceByName(GetVRDeviceName());
            }

            yield return null;
            yield return null;
            XRSettings.enabled = false;

            // Wait end of frame, otherwise it's too early to refresh 3D controllers.
            yield return null;
            yield return null;
            yield return null;

            // Raised only after XR is off and the frames have passed, so listeners see the final
            // state.
            TriggerNodeChangedEvent();
        }

        // Enable cardboard view. Load 2D eye textures.
        private IEnumerator EnableCardboardVR()
        {
            yield return null;

            // Handle for Daydream case (GVR SDK does not detect Daydream support at runtime.)
            if (!XRSettings.loadedDeviceName.Equals(GetVRDeviceName()))
            {
                XRSettings.LoadDeviceByName(GetVRDeviceName());
            }

            yield return null;
            XRSettings.enabled = true;
            yield return null;
            yield return null;

            // Reset recenter state to default
            InputTracking.Recenter();
            yield return null;

            if (AppFeatureOption.ExperimentFeatureOptions.ENABLE_CARDBOARD_PROFILE)
            {
                // Set default viewer profile.
                IntPtr gvrContextPtr = GvrSettings.GetValidGvrNativePtrOrLogError();
                // Sets the default viewer profile through the native gvr plugin.
                gvr_set_default_viewer_profile(gvrContextPtr,
                    "http://google.com/cardboard/cfg?p=" +
                    "CgVWUm93bBINQ2FyZGJvYXJkIE93bB1YOTQ9Ja5HYT0qE" +
                    "AAAcEIAAHBCAABwQgAAcEJYADXjpRs9Ogh7FK4-YrENP1AAYAI");
                gvr_refresh_viewer_profile(gvrContextPtr);
                // The device is unloaded by loading an empty name, then reloaded under the saved
                // name one frame later, so the refreshed profile takes effect. XR is switched off
                // around the reload and back on afterwards.
                string deviceName = XRSettings.loadedDeviceName;
                XRSettings.enabled = false;
                XRSettings.LoadDeviceByName(String.Empty);
                yield return null;
                XRSettings.LoadDeviceByName(deviceName);
                yield return null;
                XRSettings.enabled = true;
                yield return null;
                yield return null;
            }

            TriggerNodeChangedEvent();
        }
    }
}
