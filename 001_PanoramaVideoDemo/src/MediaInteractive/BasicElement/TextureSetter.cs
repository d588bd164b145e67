/*
 * Applies a colour, an optional texture and a sorting order to its renderer through a
 * MaterialPropertyBlock, so the material asset itself is left unchanged. It runs in edit mode too,
 * and both setter methods reapply at once.
 */
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    /** MeshRenderer用的主/侧贴图设定刚本，主要用在播放器UI的主题切换上，主要使用_Color跟_MainTex，eg Background, label Backgrounds/ProgressBarCtrl/Point_Circle/**/
    [ExecuteInEditMode]
    public class TextureSetter : MonoBehaviour
    {
        public Texture2D targetTexture;
        public Color textureColor = Color.white;
        public int sortingOrder = 0;

        MaterialPropertyBlock propertyBlock;
        Renderer myRenderer;

        private void Awake()
        {
            if (myRenderer == null)
            {
                myRenderer = GetComponent<Renderer>();
            }
        }

        // Use this for initialization
        void Start()
        {
            UpdateRenderer();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SwitchTexture(Texture2D newTexture)
        {
            targetTexture = newTexture;
            UpdateRenderer();
        }

        public void SwitchColor(Color newColor)
        {
            textureColor = newColor;
            UpdateRenderer();
        }

        [ContextMenu("UpdateRenderer")]
        void UpdateRenderer()
        {
            // A fresh block is built on each call, so after targetTexture is set to null the
            // renderer drops the old override and shows the material's own texture again.
            propertyBlock = new MaterialPropertyBlock();
            propertyBlock.SetColor("_Color", textureColor);
            if (targetTexture != null)
            {
                propertyBlock.SetTexture("_MainTex", targetTexture);
            }
            myRenderer.SetPropertyBlock(propertyBlock);
            // The sorting order is read from the field on every update, so a new value is only
            // applied on the next UpdateRenderer call.
            myRenderer.sortingOrder = sortingOrder;
        }

    }
}// end namespace
