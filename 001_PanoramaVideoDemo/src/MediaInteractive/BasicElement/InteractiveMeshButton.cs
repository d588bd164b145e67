/*
 * A 3D button driven by the ray events of the inherited featureButtonInputReaction. While the ray
 * stays on it, the button rotates toward the pointer, and it reverts when the ray leaves. Press
 * and release move the top layer along local z, and a confirm plays a particle effect.
 */
using UnityEngine;
using GalvaRio;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class InteractiveMeshButton : InteractiveTriggerBase
    {
        [SerializeField]
        protected GameObject visualGroup;
        [SerializeField]
        protected GameObject buttonTopLayer;
        [SerializeField]
        protected TextureSetter topLayerTextureSetter;

        [SerializeField]
        protected RotateThroughPointer rotater;
        [SerializeField]
        protected ParticleSystem clickEffect;

        [SerializeField]
        protected float buttonHeight = 0.15f;
        [SerializeField]
        protected float buttonDownHeight = 0.05f;

        /// <summary>
        /// base.Awake runs first. rotater and featureButtonInputReaction must be non-null here,
        /// because their handlers are added without checks.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            featureButtonInputReaction.onRayStayEvent.AddListener(rotater.ApplyRotate);
            featureButtonInputReaction.onRayOutEvent.AddListener(rotater.Revert);
            featureButtonInputReaction.onRayDownEvent.AddListener(ButtonDown);
            featureButtonInputReaction.onRayUpEvent.AddListener(ButtonUp);

            featureButtonInputReaction.onConfirmEvent.AddListener(ButtonConfirmed);
        }

        private void Start()
        {
            // Puts the top layer in its raised position before any input arrives.
            ButtonUp();
        }

        public override void SetSize(Vector2 newValue)
        {
            // Scales only x and y; the z scale is kept.
            transform.localScale = new Vector3(newValue.x, newValue.y, transform.localScale.z);
        }

        private void ButtonDown()
        {
            if (buttonTopLayer != null)
            {
                // With the defaults, pressing sets the top layer's z to -0.05.
                buttonTopLayer.transform.localPosition = buttonTopLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, -buttonDownHeight);
            }
        }

        private void ButtonUp()
        {
            if (buttonTopLayer != null)
            {
                // With the defaults, release sets the top layer's z to -0.05 - 0.15 = -0.2.
                buttonTopLayer.transform.localPosition = buttonTopLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, -buttonDownHeight - buttonHeight);
            }
        }

        private void ButtonConfirmed()
        {
            if (clickEffect != null)
                clickEffect.Play();
        }
    }
}
