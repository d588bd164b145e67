/*
 * Holds serialized references to a key input device and an XR node, plus debug display options;
 * the class declares no methods.
 */
namespace PanoramaVideoDemo.UserRig.VRInput.OculusVRInput
{
    using GalvaRio.CustomInput;
    using UnityEngine;
    using UnityEngine.XR;

    public class OculusTouchConnector : MonoBehaviour
    {
        [SerializeField]
        private KeyInputDevice inputDevice;
        [SerializeField]
        private XRNode sourceNode;

        [Header("Debug")]
        [SerializeField]
        private bool debugController;
        [SerializeField]
        private TextMesh debugText;
    }
}
