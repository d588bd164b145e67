namespace PanoramaVideoDemo.UserRig.VRInput
{
    using UnityEngine;
    using UnityEngine.XR;

    /// <summary>
    /// Root of a hand controller prefab of NodeControllerDefineAsset: joins the controller's ray and
    /// key input for the hand it is given.
    /// </summary>
    public abstract class VRControllerInputCombinerBase : MonoBehaviour
    {
        protected XRNode controllerNode;

        public virtual void SetControllerNode(XRNode targetNode)
        {
            this.controllerNode = targetNode;
        }

        public abstract void SetShowController(bool shouldShow);
    }
}
