/*
 * On Start, shows the first non-null texture in its array on the mesh renderer's material.
 * SetInitTexture replaces the array and only has an effect if called before Start.
 */
using UnityEngine;

namespace PanoramaVideoDemo
{
    //Default content for hints and message on simple background_default
    public class DefaultSphereTextureSetter : MonoBehaviour
    {
        [SerializeField] MeshRenderer meshRenderer;
        [SerializeField] Texture2D[] textureArray;

        void Start()
        {
            foreach (var texture in textureArray)
            {
                if (texture != null)
                {
                    meshRenderer.material.mainTexture = texture;
                    break;
                }
            }
        }

        public void SetInitTexture(params Texture2D[] newTextureArray)
        {
            textureArray = newTextureArray;
        }
    }
}// end namespace
