/*
 * Switch animation whose default status is on. Its value update does nothing, so the referenced
 * render model object is never changed.
 */
using GalvaRio.ExComponent;
using UnityEngine;



        namespace PanoramaVideoDemo.UserRig.VRInput.SteamVRInput {
    public class SteamVRControllerOnOffAnim : SimpleSwitchAnimationBase {
        [SerializeField]
        private GameObject renderModelGO;

        protected override bool defaultStatus { get { return true; } }

        protected override void UpdateValue(float value) {
        }
    }
}
