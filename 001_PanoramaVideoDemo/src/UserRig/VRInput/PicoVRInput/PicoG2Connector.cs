/*
 * Holds inspector references for linking a controller to a key input device: the device, the XR
 * node it reads, and a debug flag with a text mesh.
 */
using GalvaRio.CustomInput;
using UnityEngine;
using UnityEngine.XR;



        namespace PanoramaVideoDemo.UserRig.VRInput.PicoVRInput {
    public class PicoG2Connector : MonoBehaviour {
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
