/*
 * Link box whose button opens the stored URL with Application.OpenURL, raises
 * OnWeblinkOpenedEvent, and then requests that the box close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class WeblinkBoxUIView : BaseBoxUIView
    {
        [Header("WeblinkBoxUIView")]
        [SerializeField] private Button openLinkButton = null;
        [SerializeField] private Canvas subCanvas = null;

        private string targetUrl;

        public event Action OnWeblinkOpenedEvent;

        protected override void Awake()
        {
            base.Awake();
            openLinkButton.onClick.AddListener(OpenLink);
            // Lets the nested canvas use its own sorting order instead of inheriting the parent's.
            subCanvas.overrideSorting = true;
        }

        public override void ResetValue()
        {
            base.ResetValue();
            // Cleared so a reused box does not keep the previous link.
            targetUrl = string.Empty;
        }

        public void SetUrl(string newUrl)
        {
            targetUrl = newUrl;
        }

        private void OpenLink()
        {
            Application.OpenURL(targetUrl);

            if (OnWeblinkOpenedEvent != null)
            {
                OnWeblinkOpenedEvent();
            }

            OnCloseRequestTriggered();
        }
    }
}
