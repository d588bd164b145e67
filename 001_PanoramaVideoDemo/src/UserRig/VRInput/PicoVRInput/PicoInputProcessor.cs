/*
 * Implements the key input processor interface with two key-name constants. Every query (down,
 * hold or up) returns false for any key name, so it never reports a press.
 */
using UnityEngine;
using UnityEngine.XR;
using GalvaRio.CustomInput;

namespace PanoramaVideoDemo.UserRig.VRInput.PicoVRInput {
    public class PicoInputProcessor : IKeyInputProcessor {
        private const string Key_Trigger = "TRIGGER";
        private const string Key_TouchPad = "TOUCHPAD";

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
