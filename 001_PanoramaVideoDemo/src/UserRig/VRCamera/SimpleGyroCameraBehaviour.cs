/*
 * Gyroscope camera. Awake enables the gyro, sets up the gaze cursor and picks a processor from the
 * device model: the VROrbit processor for one model string, and the pass-through processor
 * otherwise. Start launches the processor's Initialize coroutine with referenceTransform. From
 * then on, Update writes the processor's rotation to localRotation each frame.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using System;
    using GalvaRio.CustomInput;
    using PanoramaVideoDemo.UserRig.VRCamera.GyroCamera;
    using UnityEngine;
    using UnityEngine.XR;

    /// <summary>
    /// 简易陀螺仪相机
    /// </summary>
    public class SimpleGyroCameraBehaviour : CustomMainCameraBehaviour
    {
        [Header("SimpleGyroCameraBehaviour")]
        [SerializeField]
        protected Transform referenceTransform;
        [SerializeField]
        protected RayInputDevice gazeInput;
        [SerializeField]
        protected RayCursorBase eyeCursorPrefab;

        private string deviceModel;
        private CameraProcessorBase processor;

        protected override void Awake()
        {
            base.Awake();

            this.gazeInput.SetEnableCursor(true);

            // 启用陀螺仪
            Input.gyro.enabled = true;

            if (this.eyeCursorPrefab != null)
            {
                var eyeCursor = Instantiate(this.eyeCursorPrefab, this.gazeInput.transform, false);
                this.gazeInput.SetNewCursor(eyeCursor);
            }

            deviceModel = SystemInfo.deviceModel;
            // 检测已知问题手机
            if (deviceModel.Contains("rockchip 6360A"))
            {
                processor = new CameraProcessor_VROrbit();
            }
            else// 其他手机
            {
                // 不修订
                this.processor = new CameraProcessor_None();
            }
            Debug.Log("SimpleGyroCameraBehaviour: created");
        }

        protected override void Start()
        {
            // Update starts before the coroutine's one-second wait ends, so VROrbit runs
            // uncalibrated at first, with a calibration angle of 0.
            this.StartCoroutine(this.processor.Initialize(this.referenceTransform));
            base.Start();
        }

        private void Update()
        {
            this.transform.localRotation = this.processor.Update();
        }


        protected override void ToggleVRFocus(bool enable)
        {
        }

        public override void SetEyePropertyToTargetCam(Camera targetCam, XRNode node)
        {
        }

        public override void SwitchStereoContentMode(bool isStereoContent)
        {
        }
    }
}
