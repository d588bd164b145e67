using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PanoramaVideoDemo
{
    //Not a Video//
    /// <summary>
    /// 允许透过代码套用影片贴图的刚本, 自行替代掉Uniy TexturePlayer的角色
    /// </summary>
    public class UIMovieTextureApply : MonoBehaviour
    {
        [SerializeField] VideoPlayer player;
        [SerializeField] RawImage rawImage;

        void Start()
        {
            if (player == null || rawImage == null)
            {
                this.enabled = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (player.texture != null)
            {
                rawImage.texture = player.texture;
            }
        }
    }
}// end namespace
