using GalvaRio.ExComponent;
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive.Hotspot
{
    /// <summary>
    /// Opens and closes a hotspot's content box by scaling it; the box is inactive while closed.
    /// </summary>
    public class HotspotOnOffAnimation : SimpleSwitchAnimationBase
    {
        private RectTransform contentBox;

        public void SetContentBox(RectTransform newContentBox)
        {
            contentBox = newContentBox;
        }

        protected override void UpdateValue(float value)
        {
            if (contentBox == null)
                return;

            contentBox.localScale = Vector3.one * value;
            contentBox.gameObject.SetActive(value > 0f);
        }
    }
}
