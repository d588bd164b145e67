/*
 * Gaze-driven camera. After base setup, Awake enables the gaze cursor and, when a prefab is set,
 * instantiates it under the gaze input and installs it. App focus enables or disables the gaze
 * input component. Switching stereo mode sets cursor auto-hide when the feature option allows it.
 * Copying eye properties does nothing.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using GalvaRio.CustomInput;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;
    using UnityEngine.XR;

    public class PicoCameraBehaviour : CustomMainCameraBehaviour
    {
        [Header("PicoCameraBehaviour", order = 2)]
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
                // worldPositionStays is false, so the prefab keeps its local pose relative to the
                // gaze input.
                var eyeCursor = Instantiate(this.eyeCursorPrefab, this.gazeInput.transform, false);
                this.gazeInput.SetNewCursor(eyeCursor);
            }
        }

        protected override void ToggleVRFocus(bool enable)
        {
            this.gazeInput.enabled = enable;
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
        }
    }
}
