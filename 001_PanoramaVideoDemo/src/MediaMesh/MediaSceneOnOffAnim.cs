using UnityEngine;
using GalvaRio.ExComponent;

namespace PanoramaVideoDemo.MediaMesh
{
    /// <summary>
    /// Opens and closes a media scene by fading the media blocker out and in.
    /// </summary>
    public class MediaSceneOnOffAnim : SimpleSwitchAnimationBase
    {
        private Renderer mediaBlocker;

        public void SetMediaBlocker(Renderer blocker)
        {
            mediaBlocker = blocker;
        }

        protected override void UpdateValue(float value)
        {
            if (mediaBlocker == null)
                return;

            Color color = mediaBlocker.material.color;
            color.a = 1f - value;
            mediaBlocker.material.color = color;
            mediaBlocker.enabled = value < 1f;
        }
    }
}
