namespace PanoramaVideoDemo.UserRig.VRCamera
{
    using UnityEngine;

    /// <summary>
    /// Root of a camera rig prefab: the main camera carries one CustomMainCameraBehaviour and is
    /// itself the transform that follows the head.
    /// </summary>
    public class CameraContainer : MonoBehaviour
    {
        public CustomMainCameraBehaviour GetCustomBehaviour()
        {
            return this.GetComponentInChildren<CustomMainCameraBehaviour>(true);
        }

        public Camera GetCamera()
        {
            return this.GetCustomBehaviour().GetComponent<Camera>();
        }

        public Transform GetHeadTrackerTransform()
        {
            return this.GetCustomBehaviour().transform;
        }
    }
}
