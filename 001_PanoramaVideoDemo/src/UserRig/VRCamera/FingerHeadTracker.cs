/*
 * Rotates fingerPose from touch drags. Horizontal movement yaws it about world up. Vertical
 * movement pitches it about its own right axis, limited so its up vector stays at least 5° from
 * straight down.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using UnityEngine;

    public class FingerHeadTracker : MonoBehaviour
    {
        [SerializeField]
        private Transform fingerPose;

        private void Start()
        {
        }

        public void OnRawTouchMoveV2(Vector2 deltaPos)
        {
            // 20 degrees per inch of drag: 160 px on a 320 dpi screen gives 10°.
            Vector2 angleChange = 20f * deltaPos / Screen.dpi;

            fingerPose.RotateAround(fingerPose.position, Vector3.up, -angleChange.x);


            float yAngle = angleChange.y;
            // 向下限制偏移角5.0指到了上方
            // 反向就不限制了
            // fingerPose.up 是自己的向上dir
            if (Vector3.Angle(fingerPose.up, Vector3.down) > 5f)
            {
                // Remaining margin before up comes within 5° of down. The clamp applies only when
                // pitch and forward.y have opposite signs.
                float leftAngle = Vector3.Angle(fingerPose.up, Vector3.down) - 5f;
                if (Mathf.Abs(yAngle) > leftAngle)
                {
                    if (fingerPose.forward.y > 0 && yAngle < 0)
                    {
                        yAngle = yAngle > 0 ? leftAngle : -leftAngle;
                    }
                    else if (fingerPose.forward.y < 0 && yAngle > 0)
                    {
                        yAngle = yAngle > 0 ? leftAngle : -leftAngle;
                    }
                }
            }
            else//现在的up基本指向了下方。
            {
                // Already inside the 5° band: motion in that direction is zeroed, and the other
                // direction is still allowed.
                if (fingerPose.forward.y > 0 && yAngle < 0 || fingerPose.forward.y < 0 && yAngle > 0)
                {
                    yAngle = 0;
                }
            }


            fingerPose.RotateAround(fingerPose.position, fingerPose.right, yAngle);
            if (fingerPose.localEulerAngles.z != 0)
            {
            }
        }
    }
}
