/*
 * Turns a raw device pose into a corrected orientation for this transform. It first picks a
 * heading on the horizontal plane and points forward along it, then pitches about its own right
 * axis by the device's elevation. The heading blends the horizontal projection of the device's
 * forward with that of a reference vector derived from its up. Which one wins depends on how far
 * the gaze is tilted from level. When Unity's axes flip while looking up or down, the reference
 * vector's y sign is forced back and the blend is measured the other way round.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using GalvaRio;
    using UnityEngine;

    public class DeviceHeadAdjust : MonoBehaviour
    {
        public void AdjustUpdate(Transform rawDevicePose)
        {
            var rawDeviceForward = rawDevicePose.forward.normalized;
            Vector3 unityOriginalTiltUp;    // Unity原始相机数据中，“向上矢量”垂直的参考方向
            Vector3 rawDeviceTiltUp;        // 设备给出的原始数据中，“向上矢量”垂直的参考方向
            bool isAxisInverted = false;    // 坐标系是否出现反转
            // Looking level or up uses world up as the reference and the negated device up.
            // Looking down uses world down and the device up as is.
            if (rawDeviceForward.y >= 0)
            {
                unityOriginalTiltUp = Vector3.up;
                rawDeviceTiltUp = -rawDevicePose.up.normalized;

                // 对于仰头时，Unity的坐标系会反转。在这种情况下强制使其与原符号一致
                if (rawDeviceTiltUp.y > 0)
                {
                    isAxisInverted = true;
                    rawDeviceTiltUp = rawDeviceTiltUp.SetOneValue(MethodExtend.CoordinateAxis.y, -rawDeviceTiltUp.y);
                }
            }
            else // 低头时
            {
                unityOriginalTiltUp = Vector3.down;
                rawDeviceTiltUp = rawDevicePose.up.normalized;

                // 对于低头时，Unity的坐标系会反转。在这种情况下强制使其与原符号一致
                if (rawDeviceTiltUp.y < 0)
                {
                    isAxisInverted = true;
                    rawDeviceTiltUp = rawDeviceTiltUp.SetOneValue(MethodExtend.CoordinateAxis.y, -rawDeviceTiltUp.y);
                }
            }


            // Elevation of the gaze from the horizon: 0 when level, 90 when straight up or down.
            // Forward and the chosen reference point into the same half-space, so the angle
            // between them is at most 90.
            float unityOriginalCosTiltAngle = 90f - Vector3.Angle(rawDeviceForward, unityOriginalTiltUp);    // 偏离水平面的角度
            // Mapping is asked to rescale the 0–90 range to 0–1. Here 0 means keep the forward
            // heading and 1 means take the reference heading.
            float trackedInfluenceScale = unityOriginalCosTiltAngle.Mapping(0f, 90f, 0f, 1f);

            Vector3 lastForwardHorizonVector = GetHorizontalVector(rawDeviceForward, false);
            Vector3 trackedHorizonVector = GetHorizontalVector(rawDeviceTiltUp, false);
            Vector3 adjustedHorizonVector;

            // 对水平向量的数值调整：忽略水平上的投影为零（代表在水平方向没有分量）的情况
            if (trackedHorizonVector.sqrMagnitude == 0)
            {
                adjustedHorizonVector = lastForwardHorizonVector;
            }
            else if (lastForwardHorizonVector.sqrMagnitude == 0)
            {
                adjustedHorizonVector = trackedHorizonVector;
            }
            else if (!isAxisInverted)
            {
                float forwardOffsetAngle = Vector3.Angle(lastForwardHorizonVector, trackedHorizonVector);
                float yOffsetAngle = forwardOffsetAngle * trackedInfluenceScale;

                // Rotates at most yOffsetAngle degrees from the forward heading toward the
                // reference heading. The inputs are unit vectors, so the result stays unit length.
                adjustedHorizonVector = Vector3.RotateTowards(lastForwardHorizonVector, trackedHorizonVector, Mathf.Deg2Rad * yOffsetAngle, 1f);
            }
            else
            {
                // 坐标系反转时，按反向夹角计算
                float forwardOffsetAngle = 180f - Vector3.Angle(lastForwardHorizonVector, trackedHorizonVector);
                // When the axes are inverted, the angle is measured from the opposite direction
                // and the weight is reversed. The rotation then starts from the reference heading
                // toward the forward heading.
                float yOffsetAngle = forwardOffsetAngle * (1 - trackedInfluenceScale);

                adjustedHorizonVector = Vector3.RotateTowards(trackedHorizonVector, lastForwardHorizonVector, Mathf.Deg2Rad * yOffsetAngle, 1f);
            }

            // The vector is horizontal, so this sets heading only, with no pitch.
            transform.forward = adjustedHorizonVector;


            // 竖直方向，对此自定义相机的X轴做相同角度调整
            float verticalAngle = 90f - Vector3.Angle(rawDeviceForward, Vector3.up);
            // verticalAngle is positive when looking up. A negative rotation about right tilts
            // forward upward in Unity. Example: gaze 30° above the horizon gives verticalAngle 30
            // and a rotation of -30, so forward ends 30° up.
            transform.RotateAround(transform.position, transform.right, -verticalAngle);
        }

        /// <summary>
        /// 返回水平面上的矢量。当目标矢量为竖直方向时返回零向量。
        /// <seealso cref="Vector3.ProjectOnPlane(Vector3,Vector3)"/>
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="isInverted">是否取反</param>
        /// <returns></returns>
        private Vector3 GetHorizontalVector(Vector3 sourceVector, bool isInverted)
        {
            // Only an exactly zero x and z counts as vertical, so near-vertical vectors still
            // return a unit heading.
            if (sourceVector.x == 0 && sourceVector.z == 0)
            {
                return Vector3.zero;
            }

            if (!isInverted)
            {
                // Cross(up, v) is horizontal and perpendicular to v. Rotating it -90° about Y
                // brings it onto v's horizontal direction. Example: v=(3,5,4) gives the cross
                // (4,0,-3), normalized to (0.8,0,-0.6), which rotates to (0.6,0,0.8).
                var axisVector = Vector3.Cross(Vector3.up, sourceVector).normalized;
                return Quaternion.Euler(0, -90, 0) * axisVector;
            }
            else
            {
                // Reversing the cross product order yields the opposite heading, -(0.6,0,0.8) in
                // the same example.
                var axisVector = Vector3.Cross(sourceVector, Vector3.up).normalized;
                return Quaternion.Euler(0, -90, 0) * axisVector;
            }

        }
    }
}
