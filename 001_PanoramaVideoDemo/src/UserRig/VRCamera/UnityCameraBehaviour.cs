/*
 * Camera driven by Unity's XR tracking. Awake enables the gaze cursor and installs the cursor
 * prefab. Start turns on the gaze-click default confirm button for GearVR. Stereo switching
 * toggles cursor auto-hide and the left and right cameras. Reorientation recenters tracking, so
 * the base class's reorientation event subscription recenters the headset. Focus enables the gaze
 * input component, while SetGazeActive toggles its whole GameObject.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using GalvaRio.CustomInput;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;
    using UnityEngine.XR;

    /// <summary>
    /// 使用unity自带对VR设备的跟踪，一般适用于：pico、oculus
    /// </summary>
    public class UnityCameraBehaviour : CustomMainCameraBehaviour
    {
        [Header("UnityCameraBehaviour", order = 2)]
        [SerializeField]
        protected RayInputDevice gazeInput;
        [SerializeField]
        protected RayCursorBase eyeCursorPrefab;

        protected override void Awake()
        {
            base.Awake();

            this.gazeInput.SetEnableCursor(true);

            if (this.eyeCursorPrefab != null)
            {
                var eyeCursor = Instantiate(this.eyeCursorPrefab, this.gazeInput.transform, false);
                this.gazeInput.SetNewCursor(eyeCursor);
            }

            Debug.Log("UnityCameraBehaviour: created");
        }

        protected override void Start()
        {
            base.Start();

            // Runs in Start rather than Awake, after base.Start.
            if (VRSystemManager.xrHeadDevice == XRHeadDeviceType.GearVR)
            {
                this.gazeInput.SetEnableGazeClickDefaultConfirmButton(true);
            }
        }

        public virtual void SetGazeActive(bool shouldActive)
        {
            Debug.Log("UnityCameraBehaviour.SetGazeActive() set gaze active=" + shouldActive);
            this.gazeInput.gameObject.SetActive(shouldActive);
        }

        public override void SetEyePropertyToTargetCam(Camera targetCam, XRNode node)
        {
        }

        public override void SwitchStereoContentMode(bool isStereoContent)
        {
            if (AppFeatureOption.DefaultBehaviourOptions.AUTOHIDE_CAMERA_POINTER_IN_STEREO_CONTENT)
            {
                this.gazeInput.SetAutoHideCursor(isStereoContent);
            }

            // Both eye cameras must be assigned; with either missing, neither is toggled.
            if (this.leftCam != null && this.rightCam != null)
            {
                this.leftCam.gameObject.SetActive(isStereoContent);
                this.rightCam.gameObject.SetActive(isStereoContent);
                if (isStereoContent)
                {
                    // FOV is copied only when entering stereo mode.
                    this.leftCam.fieldOfView = this.mainCam.fieldOfView;
                    this.rightCam.fieldOfView = this.mainCam.fieldOfView;
                }
            }
        }

        public override void Reorientation()
        {
            InputTracking.Recenter();
        }

        public override void SetVisualElementVisible(bool shouldVisible)
        {
            // Hides or shows only the cursor; gaze input stays enabled.
            this.gazeInput.SetEnableCursor(shouldVisible);
        }

        protected override void ToggleVRFocus(bool enable)
        {
            this.gazeInput.enabled = enable;
        }
    }
}
