/*
 * Copies the XR head node's local rotation onto this transform in Update, LateUpdate and
 * FixedUpdate. Start waits three frames and then recenters XR tracking. In the editor the
 * component removes itself in Awake.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.XR;

    public class DeviceHeadTracker : MonoBehaviour
    {

        private void Awake()
        {
            if (Application.isEditor)
            {
                // Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
                return;
            }
        }

        private IEnumerator Start()
        {
            // Three frame yields come before Recenter is called.
            yield return null;
            yield return null;
            yield return null;
            Recenter();
        }

        private void Update()
        {
            UpdateApplyTrack();
        }

        private void LateUpdate()
        {
            UpdateApplyTrack();
        }

        private void FixedUpdate()
        {
            UpdateApplyTrack();
        }

        public void UpdateApplyTrack()
        {
            UpdateVRCamTrack();
        }

        private void UpdateVRCamTrack()
        {
            // Local rotation is relative to the tracking origin, which Recenter resets.
            var targetRotation = InputTracking.GetLocalRotation(XRNode.Head);

            // 追踪头部节点
            transform.localRotation = targetRotation;
        }

        public void Recenter()
        {
            InputTracking.Recenter();
        }
    }
}
