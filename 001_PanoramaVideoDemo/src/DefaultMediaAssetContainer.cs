/*
 * A ScriptableObject asset that holds the default button sprites and one sound effect. The static
 * Load method asks ResourceLoader for the asset under the "DefaultMediaAsset" resource path and
 * stores the result in the static instance from the callback. GetSprite maps a command type to one
 * of the serialized sprites, and GetSoundEffect returns the single clip. Both getters return null
 * for as long as instance has not been set, so Load has to be called before them.
 */
using GalvaRio.IO;
using PanoramaVideoDemo.Model;
using UnityEngine;

namespace PanoramaVideoDemo
{
    /// <summary>
    /// ScriptableObject to hold references for Default Media Asset
    /// </summary>
    [CreateAssetMenu(fileName = "DefaultMediaAsset", menuName = "Player360/DefaultMediaAsset")]
    public class DefaultMediaAssetContainer : ScriptableObject
    {
        // static class for singleton, must load in the Instantiator
        private const string RESOURCE_SUB_PATH = "DefaultMediaAsset";

        /// <summary>
        /// Set only by the ResourceLoader callback in Load. It stays null until that callback runs.
        /// </summary>
        public static DefaultMediaAssetContainer instance;

        [Header("Sprites")]
        [SerializeField]
        private Sprite defaultBackSprite;
        [SerializeField]
        private Sprite defaultPreviousSprite;
        [SerializeField]
        private Sprite defaultNextSprite;
        [SerializeField]
        private Sprite defaultHomeSprite;
        [SerializeField]
        private Sprite defaultPlaySprite;
        [SerializeField]
        private Sprite defaultPauseSprite;
        [SerializeField]
        private Sprite backToHubSelectorSprite;
        [SerializeField]
        private Sprite debugRefreshSprite;

        [Header("AudioClips")]
        [SerializeField]
        private AudioClip defaultSound;

        /// <summary>
        /// static loader, should be called on instantiation
        /// </summary>
        public static void Load()
        {
            // Once instance is set, further calls do nothing.
            if (instance == null)
            {
                new ResourceLoader<DefaultMediaAssetContainer>(RESOURCE_SUB_PATH, (result) =>
                {
                    instance = result;
                });
            }

            return;
        }

        /// <summary>
        /// static getter
        /// </summary>
        public static Sprite GetSprite(CommandType cType)
        {
            if (instance == null)
                return null;

            // play and playPause share the play sprite. Command types without a case here,
            // including the default branch, get null.
            switch (cType)
            {
                case CommandType.back:
                    return instance.defaultBackSprite;
                case CommandType.previous:
                    return instance.defaultPreviousSprite;
                case CommandType.forward:
                    return instance.defaultNextSprite;
                case CommandType.home:
                    return instance.defaultHomeSprite;
                case CommandType.backToHubSelector:
                    return instance.backToHubSelectorSprite;
                case CommandType.debugRefresh:
                    return instance.debugRefreshSprite;
                case CommandType.play:
                case CommandType.playPause:
                    return instance.defaultPlaySprite;
                case CommandType.pause:
                    return instance.defaultPauseSprite;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The key is not used, so every key returns the same clip.
        /// </summary>
        public static AudioClip GetSoundEffect(string key)
        {
            if (instance == null)
                return null;
            return instance.defaultSound;
        }
    }
}
