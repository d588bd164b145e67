/*
 * Common base for content boxes. It holds the close-request view and a CloseRequestEvent that
 * subclasses raise through OnCloseRequestTriggered, and it declares the size contract that every
 * box implements.
 */
using System;
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public abstract class ContentBoxBase : MonoBehaviour
    {
        [Header("ContentBoxBase")]
        [SerializeField]
        protected GameObject closeGameObject; // close request view

        protected virtual void Awake() { }

        protected virtual void Start() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        /// <summary>
        /// Drops every CloseRequestEvent subscriber, so a reused box needs its listeners added
        /// again.
        /// </summary>
        public virtual void ResetValue()
        {
            CloseRequestEvent = null;
        }

        public abstract void SetBoxSize(int sizeX, int sizeY);

        /// <summary>
        /// closeGameObject must be set, either in the inspector or by a subclass's Awake.
        /// </summary>
        public void SetShowCloseButton(bool shouldShowClose)
        {
            closeGameObject.SetActive(shouldShowClose);
        }

        #region Event Function

        public event Action CloseRequestEvent;

        protected void OnCloseRequestTriggered()
        {
            if (CloseRequestEvent != null)
                CloseRequestEvent();
        }
        #endregion

    }
}
