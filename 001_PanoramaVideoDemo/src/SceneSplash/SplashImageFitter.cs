/*
 * Sets an AspectRatioFitter's ratio from the width and height of an Image's sprite texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace  PanoramaVideoDemo.SceneSplash
{
    public class SplashImageFitter : MonoBehaviour
    {
        [SerializeField]
        private AspectRatioFitter imageFitter;

        [SerializeField]
        private Image image;

        void Start()
        {
            SetAspectRatioFitterValue();
        }

        [ContextMenu("Set Aspect")]
        private void SetAspectRatioFitterValue()
        {
            // Multiplying by 1.0f makes this a float division; a 1920x1080 texture gives about
            // 1.778 rather than 1.
            float ratio = 1.0f * image.sprite.texture.width / image.sprite.texture.height;
            imageFitter.aspectRatio = ratio;
        }
    }
}
