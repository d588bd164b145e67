/*
 * An abstract UI-canvas content box built on ContentBoxBase. It wires the close Button's click to
 * the CloseRequestEvent of the base, and it sizes the box by setting the width and height of its
 * RectTransform.
 */
using GalvaRio.Network;
using PanoramaVideoDemo.Model;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public abstract class BaseBoxUIView : ContentBoxBase
    {
        [Header("BaseBoxUIView")]
        [SerializeField]
        protected Button closeButton;
        [SerializeField]
        protected RectTransform boxRectTransform;

        /// <summary>
        /// Does not call base.Awake, since the base version is empty. closeButton must be assigned,
        /// because it supplies closeGameObject when none is set and so becomes the object
        /// SetShowCloseButton toggles.
        /// </summary>
        protected override void Awake()
        {
            // setup close button here
            if (closeGameObject == null)
            {
                // auto set
                closeGameObject = closeButton.gameObject;
            }
            closeButton.onClick.AddListener(OnCloseRequestTriggered);
        }

        /// <summary>
        /// Uses a 16:9 height with integer division: 320 gives 180, and 100 gives 56.
        /// </summary>
        public virtual void SetBoxSize(int sizeX)
        {
            SetBoxSize(sizeX, sizeX * 9 / 16);
        }

        /// <summary>
        /// When boxRectTransform is unassigned, the call does nothing.
        /// </summary>
        public override void SetBoxSize(int sizeX, int sizeY)
        {
            if (boxRectTransform != null)
            {
                boxRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeX);
                boxRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeY);
            }
        }

        public void SetCloseButtonColor(Color newColor)
        {
            closeButton.targetGraphic.color = newColor;
        }
    }
}
