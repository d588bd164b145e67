/*
 * Button that moves its top layer along local Z. ButtonUp sets the layer to baseZPos minus
 * upHeight; ButtonDown returns it to baseZPos and plays the click effect if one is set. The button
 * starts in the up position.
 */
using UnityEngine;

using GalvaRio;

namespace PanoramaVideoDemo.AScriptDraft
{
    public class NewTestButton : MonoBehaviour
    {
        public GameObject visualGroup;
        public GameObject topLayer;
        public ParticleSystem clickEffect;
        public float baseZPos = -0.05f;
        public float upHeight = 0.15f;

        // Use this for initialization
        void Start()
        {
            ButtonUp();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void ButtonDown()
        {
            topLayer.transform.localPosition = topLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, baseZPos);

            if (clickEffect != null)
            {
                clickEffect.Play();
            }
        }

        public void ButtonUp()
        {
            // With the defaults, up is -0.05 - 0.15 = -0.2 and down is -0.05.
            topLayer.transform.localPosition = topLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, baseZPos - upHeight);
        }
    }
}
