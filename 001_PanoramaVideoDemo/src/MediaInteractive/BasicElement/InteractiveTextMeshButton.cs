/*
 * Turns a TextMesh button into a pressable 3D control driven by ray events. Awake keeps the base
 * confirm forwarding and adds feedback on top of it. While the ray stays, the rotater tilts the
 * button toward the hit point, and leaving reverts it. Ray down and up sink and raise the top
 * layer, and confirm plays the click particles. Start raises the layer so the button begins in the
 * released pose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalvaRio;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class InteractiveTextMeshButton : InteractiveTriggerBase
    {
        [SerializeField] protected GameObject visualGroup = null;
        [SerializeField] protected RoundCornerQuad bottomQuad = null;
        [SerializeField] protected TextMesh buttonText = null;
        [SerializeField] protected GameObject buttonTopLayer;
        [SerializeField] protected RotateThroughPointer rotater = null;
        [SerializeField] protected ParticleSystem clickEffect = null;

        [SerializeField] protected float buttonHeight = .15f;
        [SerializeField] protected float buttonDownHeight = .05f;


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
            ButtonUp();
        }

        public void SetText(string text)
        {
            buttonText.text = text;
        }

        /// <summary>
        /// Rebuilds the rounded quad at the new size and matches the collider's width and height,
        /// keeping its depth.
        /// </summary>
        public override void SetSize(Vector2 newValue)
        {
            bottomQuad.quadSize = newValue;
            bottomQuad.UpdateMesh();

            featureButtonCollider.size = new Vector3(newValue.x, newValue.y, featureButtonCollider.size.z);
        }

        private void ButtonDown()
        {
            if (buttonTopLayer != null)
            {
                // Pressed pose: local z goes to -buttonDownHeight, which is -0.05 with the
                // defaults.
                buttonTopLayer.transform.localPosition = buttonTopLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, -buttonDownHeight);
            }
        }

        private void ButtonUp()
        {
            if (buttonTopLayer != null)
            {
                // Released pose sits buttonHeight further along -z: -(0.05 + 0.15) = -0.2 with the
                // defaults.
                buttonTopLayer.transform.localPosition = buttonTopLayer.transform.localPosition.SetOneValue(MethodExtend.CoordinateAxis.z, -(buttonDownHeight + buttonHeight));
            }
        }

        private void ButtonConfirmed()
        {
            if (clickEffect != null)
            {
                clickEffect.Play();
            }
        }
    }
}
