/*
 * Main camera for plain screen use without VR. It sets screen input edge limits in Awake and again
 * whenever Update sees the window size change. In Start it sets a vertical FOV derived from the
 * default horizontal FOV and the aspect ratio. VR focus and stereo switching do nothing here.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using GalvaRio.CustomInput;
    using PanoramaVideoDemo.VRSystem;
    using UnityEngine;
    using UnityEngine.XR;

    public class NoVRMainCameraBehaviour : CustomMainCameraBehaviour
    {
        [Header("NoVRMainCameraBehaviour")]
        [SerializeField]
        private ScreenInputDevice screenInput;

        private int currentScreenWidth;
        private int currentScreenHeight;

        protected override void Awake()
        {
            base.Awake();
            // 屏幕操控范围略过上下边缘的0.2主要由于存在Unity编辑器下存在带有标题栏的游戏窗口
            screenInput.SetScreenEdge(AppConstant.INPUT_SCREEN_LIMIT_HORIZONTAL, AppConstant.INPUT_SCREEN_LIMIT_VERTICAL);

            currentScreenWidth = Screen.width;
            currentScreenHeight = Screen.height;
            Debug.Log("NoVRMainCameraBehaviour: created");
        }

        protected override void Start()
        {
            base.Start();
            // Runs after base.Start, using the aspect ratio at start time. The FOV is not
            // recomputed on resize.
            SetCameraFOV(AppUtility.CalculateVerticalFOV(
                AppFeatureOption.DefaultBehaviourOptions.DEFAULT_CAMERA_FOV_HORIZONTAL, mainCam.aspect));
        }

        public override void SetEyePropertyToTargetCam(Camera targetCam, XRNode node)
        {
            targetCam.transform.localPosition = mainCam.transform.localPosition;
            targetCam.fieldOfView = mainCam.fieldOfView;
            // Assigning projectionMatrix gives targetCam a custom projection. Later FOV changes on
            // targetCam have no effect until ResetProjectionMatrix is called.
            targetCam.projectionMatrix = mainCam.projectionMatrix;
        }

        protected override void ToggleVRFocus(bool enable)
        {
        }

        public override void SwitchStereoContentMode(bool isStereoContent)
        {
        }

        private void Update()
        {
            // Size is polled every frame, and the edges are reapplied only when width or height
            // differ from the stored values.
            if (currentScreenWidth != Screen.width
                || currentScreenHeight != Screen.height)
            {
                Debug.Log($"NoVRMainCameraBehaviour.Update(): screen window size changed, current size={Screen.width}*{Screen.height}");
                screenInput.SetScreenEdge(AppConstant.INPUT_SCREEN_LIMIT_HORIZONTAL, AppConstant.INPUT_SCREEN_LIMIT_VERTICAL);
                currentScreenWidth = Screen.width;
                currentScreenHeight = Screen.height;
            }
        }
    }
}
