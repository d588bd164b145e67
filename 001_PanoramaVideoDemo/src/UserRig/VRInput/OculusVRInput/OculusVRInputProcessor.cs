/*
 * Implements IKeyInputProcessor so that GetKeyDown, GetKeyHold and GetKeyUp each return false for
 * any key name. Callers using this processor never see a key pressed, held or released.
 */
namespace PanoramaVideoDemo.UserRig.VRInput.OculusVRInput
{
    using GalvaRio.CustomInput;
    using UnityEngine;
    using UnityEngine.XR;

    public class OculusVRInputProcessor : IKeyInputProcessor
    {
        // 按键名称定义
        private const string Key_IndexTrigger = "PrimaryIndexTrigger";
        private const string Key_One = "One";
        private const string Key_Two = "Two";

        public bool GetKeyDown(string keyName)
        {
            return false;
        }

        public bool GetKeyHold(string keyName)
        {
            return false;
        }

        public bool GetKeyUp(string keyName)
        {
            return false;
        }
    }
}
