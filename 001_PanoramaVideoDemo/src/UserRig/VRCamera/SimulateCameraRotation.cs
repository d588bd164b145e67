/*
 * Editor-only mouse look. Holding Alt turns mouse movement into pitch and yaw. Holding Ctrl rolls
 * with mouse X when head tilt is enabled. LateUpdate copies the camera's local rotation onto extra
 * transforms. The component removes itself outside the editor, or when XR is enabled.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using GalvaRio;
    using UnityEngine;
    using UnityEngine.XR;

    /// <summary>
    /// 模拟模式下相机转动
    /// </summary>
    public class SimulateCameraRotation : MonoBehaviour
    {
        [SerializeField]
        private bool enableHeadTiltInEditor;
        [SerializeField]
        private Transform cameraTransform;

        /// <summary>
        /// 调整Forward后需要同步旋转的对象
        /// </summary>
        [SerializeField]
        private Transform[] extraTransforms;

        private void Start()
        {
            if (!Application.isEditor
                || (Application.isEditor && XRSettings.enabled))
            {
                Destroy(this);
            }
        }

        private void Update()
        {
            UpdateAltKey();
            if (enableHeadTiltInEditor)
            {
                UpdateCtrlKey();
            }
        }

        private void UpdateAltKey()
        {
            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                float xAngle = cameraTransform.eulerAngles.x - Input.GetAxis("Mouse Y");
                // The Euler x read back is in 0–360. Only values below 90 or above 270, that is
                // within ±90° of level, are accepted. Example: 275 with mouse Y 10 gives 265,
                // which is rejected, so pitch stays put.
                if (xAngle < 90 || xAngle > 270)
                {
                    cameraTransform.eulerAngles = cameraTransform.eulerAngles.SetOneValue(MethodExtend.CoordinateAxis.x, xAngle);
                }

                float yAngle = cameraTransform.eulerAngles.y + Input.GetAxis("Mouse X");
                // Keeps yaw within ±360 after adding mouse X. Euler y reads back as 0–360 anyway.
                if (yAngle > 360)
                {
                    yAngle -= 360;
                }
                else if (yAngle < -360)
                {
                    yAngle += 360;
                }
                cameraTransform.eulerAngles = cameraTransform.eulerAngles.SetOneValue(MethodExtend.CoordinateAxis.y, yAngle);
            }
        }

        private void UpdateCtrlKey()
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                float zAngle = cameraTransform.eulerAngles.z - Input.GetAxis("Mouse X");
                cameraTransform.eulerAngles = cameraTransform.eulerAngles.SetOneValue(MethodExtend.CoordinateAxis.z, zAngle);
            }
        }

        private void LateUpdate()
        {
            if (extraTransforms != null)
            {
                foreach (var addTransform in extraTransforms)
                {
                    // Local rotation is copied, so these transforms match the camera only if they
                    // share its parent's frame.
                    addTransform.localRotation = cameraTransform.localRotation;
                }
            }
        }
    }
}
