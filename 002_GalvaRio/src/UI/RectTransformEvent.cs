/*
 * Passes RectTransform size changes to a UnityEvent that can be wired in the Inspector. Unity
 * calls OnRectTransformDimensionsChange when the rect's dimensions change. That callback, or the
 * "TriggerEvent" context-menu entry, invokes the event with this object's RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace GalvaRio.UI
{
    public class RectTransformEvent : UIBehaviour
    {
        [SerializeField]
        private RectTransformChangedEvent rectTransformChangedEvent = null;

        private RectTransform rectTransform = null;


        [System.Serializable]
        public class RectTransformChangedEvent : UnityEvent<RectTransform>
        {
        }

        protected override void Awake()
        {
            base.Awake();

            rectTransform = GetComponent<RectTransform>();
        }

        #region Event Trigger
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            TriggerTransformEvent();
        }

        [ContextMenu("TriggerEvent")]
        private void TriggerTransformEvent()
        {
            // Looks the RectTransform up again if it is not cached, for example when the context
            // menu is used in edit mode before Awake has run.
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            // The checks make the call do nothing when no event is serialized or no RectTransform
            // is found.
            if (rectTransformChangedEvent != null && rectTransform != null)
            {
                rectTransformChangedEvent.Invoke(rectTransform);
            }
        }
        #endregion
    }
}
