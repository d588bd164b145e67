namespace PanoramaVideoDemo.UserRig.VRCamera.GyroCamera
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// 用于vrbox、vrone的相机Y轴适配
    /// </summary>
    public class CameraProcessor_VROrbit : CameraProcessorBase
    {
        private float _initialYAngle = 0f;
        private float _appliedGyroYAngle = 0f;
        private float _calibrationYAngle = 0f;

        public override IEnumerator Initialize(Transform _refTransform)
        {
            Debug.Log($"Start Initializing CameraProcessor_VROrbit");
            _initialYAngle = _refTransform.eulerAngles.y;

            rawGyroRefTransform = _refTransform;

            // Wait and make sure we have gyro
            yield return new WaitForSeconds(1f);

            // Calculate calibration angle
            _calibrationYAngle = _appliedGyroYAngle - _initialYAngle;
        }

        public override Quaternion Update()
        {
            ApplyGyroRotation();
            ApplyCalibration();
            return RemapQuaternion(rawGyroRefTransform);
        }

        // Fetch quaternion (gyro) and apply to camTransform. Gyro is the raw quaternion
        // so additional Euler calculations to determine y angle are ok.
        private void ApplyGyroRotation()
        {
            rawGyroRefTransform.rotation = Input.gyro.attitude;
            rawGyroRefTransform.Rotate(0f, 0f, 180f, Space.Self);
            rawGyroRefTransform.Rotate(90f, 180f, 0f, Space.World);
            _appliedGyroYAngle = rawGyroRefTransform.eulerAngles.y;
        }

        // Rotate around y axis by calibration amount
        private void ApplyCalibration()
        {
            rawGyroRefTransform.Rotate(0f, -_calibrationYAngle, 0f, Space.World);
        }

        private Quaternion RemapQuaternion(Transform t)
        {
            return Quaternion.identity * Quaternion.AngleAxis(-t.eulerAngles.y, Vector3.right) * Quaternion.AngleAxis(t.eulerAngles.x, Vector3.up) * Quaternion.AngleAxis(t.eulerAngles.z, Vector3.forward);
        }
    }
}
