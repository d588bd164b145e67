/*
 * Implements the key input processor interface and declares three key-name constants. GetKeyDown,
 * GetKeyHold and GetKeyUp each return false for any key name, so no key state is ever reported.
 */
using UnityEngine;
using GalvaRio.CustomInput;
using UnityEngine.XR;



        namespace PanoramaVideoDemo.UserRig.VRInput.SteamVRInput {
    public class SteamVRInputProcessor : IKeyInputProcessor {
        private const string Key_InteractUI = "InteractUI";
        private const string Key_Teleport = "Teleport";
        private const string Key_GrabGrip = "GrabGrip";


        public bool GetKeyDown(string keyName) {
            return false;
        }


        public bool GetKeyHold(string keyName) {
            return false;
        }


        public bool GetKeyUp(string keyName) {
            return false;
        }
    }
}
