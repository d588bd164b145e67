// Stand-in for the Unity engine (package com.unity.ugui): ScrollRect as state and events (no scrolling physics).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Normalized = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
                // This stub stores the value and fires onValueChanged at once; Unity moves the
                // content instead and fires onValueChanged later, in LateUpdate.
                value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (value == m_Normalized) return;
                m_Normalized = value;
                if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.value = value.x;
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = value.y;
                m_OnValueChanged.Invoke(value);
            }
        }
        public float verticalNormalizedPosition { get { return m_Normalized.y; } set { normalizedPosition = new Vector2(m_Normalized.x, value); } }
    }
}
