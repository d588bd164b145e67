/*
 * Picks the mesh prefab for a media view type: cube gets cubePrefab, and every other view type
 * falls back to spherePrefab.
 */
using UnityEngine;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.MediaMesh
{
    /// <summary>
    /// The media mesh prefabs by view type.
    /// </summary>
    [CreateAssetMenu(fileName = "MediaMeshAsset", menuName = "Player360/MediaMeshAsset")]
    public class MediaMeshAsset : ScriptableObject
    {
        [SerializeField]
        private MediaMeshController spherePrefab;
        [SerializeField]
        private MediaMeshController cubePrefab;

        public MediaMeshController GetPrefab(MediaViewType viewType)
        {
            return viewType == MediaViewType.cube ? cubePrefab : spherePrefab;
        }
    }
}
