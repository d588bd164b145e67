// Stand-in for the Unity engine (package com.unity.ugui): AspectRatioFitter sizing its RectTransform.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] private AspectMode m_AspectMode = AspectMode.None;
        [SerializeField] private float m_AspectRatio = 1f;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; SetDirty(); } }

        protected override void OnEnable() { base.OnEnable(); SetDirty(); }

        /// <summary>
        /// Sizing happens only here, on enable and when aspectRatio is set, unlike Unity, which
        /// also re-fits when this rect's size or its parent changes.
        /// </summary>
        protected void SetDirty()
        {
            var rt = transform as RectTransform;
            if (!IsActive() || rt == null || m_AspectRatio <= 0f) return;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio); break;
                case AspectMode.HeightControlsWidth: rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio); break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    var parent = rt.parent as RectTransform;
                    Vector2 p = parent != null ? parent.rect.size : Vector2.zero;
                    Vector2 size = new Vector2(p.x, p.x / m_AspectRatio);
                    if ((size.y > p.y) == (m_AspectMode == AspectMode.FitInParent)) size = new Vector2(p.y * m_AspectRatio, p.y);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = size - p;
                    break;
            }
        }
    }
}
