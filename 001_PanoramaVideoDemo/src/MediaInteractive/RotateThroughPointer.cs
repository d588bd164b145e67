/*
 * Tilts the object toward a pointer hit. ApplyRotate maps the point's y to rotation about X and
 * its x to negated rotation about Y, each through Mapping from the ±MAX_DISTANCE range onto the
 * ±MAX_ANGLE range. Revert restores the identity rotation.
 */
using UnityEngine;

using GalvaRio;

namespace PanoramaVideoDemo.MediaInteractive
{
    public class RotateThroughPointer : MonoBehaviour
    {
        [SerializeField]
        private float MAX_ANGLE = 10f;
        [SerializeField]
        private float MAX_DISTANCE = 0.4f;

        private void Awake()
        {
        }

        public void Revert()
        {
            transform.localRotation = Quaternion.identity;
        }

        public void ApplyRotate(Vector3 interactPos)
        {
            var interactV2 = interactPos.ToVector2();
            transform.localEulerAngles = new Vector2(DistanceToAngle(interactV2.y), -DistanceToAngle(interactV2.x));
        }

        private float DistanceToAngle(float targetDistance)
        {
            return targetDistance.Mapping(-MAX_DISTANCE, MAX_DISTANCE, -MAX_ANGLE, MAX_ANGLE);
        }
    }
}
