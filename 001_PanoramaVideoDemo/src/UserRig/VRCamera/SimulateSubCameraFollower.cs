/*
 * Editor-only debug follower that sets its local rotation to the source's world rotation every
 * LateUpdate. It removes itself outside the editor, or when XR is enabled.
 */
namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using UnityEngine;

    /// <summary>
    /// 编辑器下调试左右相机随从
    /// </summary>
    public class SimulateSubCameraFollower : MonoBehaviour
    {
        [SerializeField]
        private Transform sourceTransform;

        private void Start()
        {
            if (!Application.isEditor
                || (Application.isEditor && UnityEngine.XR.XRSettings.enabled))
            {
                Destroy(this);
            }
        }

        private void LateUpdate()
        {
            this.transform.localRotation = this.sourceTransform.rotation;
        }

    }
}
