/*
 * Holds inspector references for a controller connector: a render model object, the XR node to
 * read, a key input device, and a debug flag with a text mesh.
 */
using GalvaRio.CustomInput;
using UnityEngine;
using UnityEngine.XR;



        namespace PanoramaVideoDemo.UserRig.VRInput.SteamVRInput {
    public class SteamVRControllerConnector : MonoBehaviour {
        [SerializeField]
        private GameObject renderModelGO;
        [SerializeField]
        private XRNode sourceNode;
        [SerializeField]
        private KeyInputDevice keyInputDevice;

        [Header("Debug")]
        [SerializeField]
        private bool debugController;
        [SerializeField]
        private TextMesh debugText;
    }
}
