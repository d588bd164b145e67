/*
 * Icon button with a label, built on a uGUI Button and a RawImage whose texture can be streamed
 * from a URL. Confirmation reaches interactiveConfirmedEvent through the Button click and, in
 * instant mode, when the ray enters. SetLabelShow and SetFeatureTrigger rewire ray events to
 * switch label visibility and trigger mode. SetSize stores the width, and SetIconSize derives the
 * height from the texture's aspect ratio, applying it again after each streamed image arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalvaRio;
using GalvaRio.Network;
using System;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class InteractiveTriggerUIView : InteractiveTriggerBase
    {
        public enum InteractiveTriggerType
        {
            instant,
            gazeDelay
        }

        public enum LabelShowType
        {
            show,
            notShow,
            onHover
        }

        [SerializeField] protected Text labelText = null;
        [SerializeField] protected Texture2D defaultTexture = null;
        [SerializeField] protected Button featureButton = null;
        [SerializeField] protected Graphic featureButtonGraphic = null;
        [SerializeField] protected StreamerUIRawImage featureButtonImageStreamer = null;

        /// <summary>
        /// Last width given to SetSize, kept so SetIconSize can resize again once a new texture
        /// changes the aspect ratio.
        /// </summary>
        private float iconWidth = 0f;

        /// <summary>
        /// Replaces the base wiring without calling it, so here confirmation comes from the
        /// Button's onClick rather than from the reaction's confirm event.
        /// </summary>
        protected override void Awake()
        {
            featureButton.onClick.AddListener(OnInteractConfirmed);
        }

        private void Start()
        {
        }

        /// <summary>
        /// Clears the label and restores the default texture, but only when the graphic is a
        /// RawImage. It then lets the base drop all confirm subscribers.
        /// </summary>
        public override void ResetValue()
        {
            SetLabelText(string.Empty);

            if (defaultTexture != null && featureButtonGraphic is RawImage)
            {
                ((RawImage)featureButtonGraphic).texture = defaultTexture;
            }

            base.ResetValue();
        }

        public override void SetSize(Vector2 newValue)
        {
            iconWidth = newValue.x;
            SetIconSize();
        }

        public void SetLabelColor(Color newColor)
        {
            labelText.color = newColor;
        }

        public void SetLabelText(string newText)
        {
            labelText.text = newText;
        }

        /// <summary>
        /// show and notShow detach the hover listeners before fixing the label state, so hover
        /// events cannot toggle it afterwards. onHover hides the label, then lets ray in or down
        /// show it and ray up or out hide it.
        /// </summary>
        public void SetLabelShow(LabelShowType labelType)
        {
            switch (labelType)
            {
                case LabelShowType.show:
                    featureButtonInputReaction.onRayDownEvent.RemoveListener(EnableLabel);
                    featureButtonInputReaction.onRayInEvent.RemoveListener(EnableLabel);
                    featureButtonInputReaction.onRayUpEvent.RemoveListener(DisableLabel);
                    featureButtonInputReaction.onRayOutEvent.RemoveListener(DisableLabel);

                    EnableLabel();
                    break;
                case LabelShowType.notShow:
                    featureButtonInputReaction.onRayDownEvent.RemoveListener(EnableLabel);
                    featureButtonInputReaction.onRayInEvent.RemoveListener(EnableLabel);
                    featureButtonInputReaction.onRayUpEvent.RemoveListener(DisableLabel);
                    featureButtonInputReaction.onRayOutEvent.RemoveListener(DisableLabel);

                    DisableLabel();
                    break;
                case LabelShowType.onHover:
                    DisableLabel();

                    if (featureButtonInputReaction != null)
                    {
                        featureButtonInputReaction.onRayDownEvent.AddListener(EnableLabel);
                        featureButtonInputReaction.onRayInEvent.AddListener(EnableLabel);
                        featureButtonInputReaction.onRayUpEvent.AddListener(DisableLabel);
                        featureButtonInputReaction.onRayOutEvent.AddListener(DisableLabel);
                    }
                    break;
            }
        }

        /// <summary>
        /// thiis methods should wire on ray events 
        /// please act on RayInputReaction
        /// </summary>
        public void SetFeatureTrigger(InteractiveTriggerType triggerType)
        {
            switch (triggerType)
            {
                // Instant: the Button's click is turned off and the ray merely entering confirms.
                case InteractiveTriggerType.instant:
                    featureButton.interactable = false;
                    featureButtonInputReaction.gazeDelayClickConfirm = false;
                    featureButtonInputReaction.onRayInEvent.AddListener(OnInteractConfirmed);
                    break;
                // Gaze delay: the Button is clickable again, the reaction's gazeDelayClickConfirm
                // flag is set, and the instant ray-in listener is removed.
                case InteractiveTriggerType.gazeDelay:
                    featureButton.interactable = true;
                    featureButtonInputReaction.gazeDelayClickConfirm = true;
                    featureButtonInputReaction.onRayInEvent.RemoveListener(OnInteractConfirmed);
                    break;
                default:
                    featureButtonInputReaction.onRayInEvent.RemoveListener(OnInteractConfirmed);
                    break;
            }
        }

        /// <summary>
        /// Starts retrieving the icon; on success the icon is resized to the new texture before the
        /// caller's callback runs. Null callbacks are skipped, and a null context leaves the
        /// streamer's current one in place.
        /// </summary>
        public void StreamImageFromUrl(string markerIconUrl, string fileName, Action successCallback, Action<string> failCallback, MonoBehaviour context)
        {
            if (context != null)
            {
                featureButtonImageStreamer.SetContext(context);
            }

            featureButtonImageStreamer.StartRetrieveImage(
                markerIconUrl,
                fileName,
            () =>
            {
                SetIconSize();

                if (successCallback != null)
                {
                    successCallback();
                }
            },
            (string errorStr) =>
            {
                if (failCallback != null)
                {
                    failCallback(errorStr);
                }
            });
        }

        private void EnableLabel()
        {
            labelText.enabled = true;
        }

        private void DisableLabel()
        {
            labelText.enabled = false;
        }

        /// <summary>
        /// Width drives everything. The Button's RectTransform gets iconWidth horizontally.
        /// Vertically it gets iconWidth times the texture's height/width ratio, or iconWidth itself
        /// when there is no RawImage texture. Example: width 0.5 with a 200x100 texture gives a
        /// ratio of 0.5 and a height of 0.25. The collider is sized from the same width and height.
        /// </summary>
        private void SetIconSize()
        {
            var newWidth = iconWidth;
            var newRefLocalScale = new Vector2(newWidth, newWidth);

            var buttonRectTransform = featureButton.GetComponent<RectTransform>();

            if (buttonRectTransform != null)
            {
                buttonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
            }

            var buttonRawImage = featureButtonGraphic as RawImage;

            if (buttonRawImage != null && buttonRawImage.texture != null)
            {
                // The 1f * forces float division; integer texture sizes would otherwise truncate
                // the ratio, turning 100/200 into 0.
                var heightPerWidth = 1f * buttonRawImage.texture.height / buttonRawImage.texture.width;

                newRefLocalScale.y = newWidth * heightPerWidth;
                buttonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newWidth * heightPerWidth);
            }
            else
            {
                buttonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newWidth);
            }

            if (featureButtonCollider != null && featureButtonCollider != null)
            {
                featureButtonCollider.size = newRefLocalScale.ToVector3(1);
            }
        }
    }
}
