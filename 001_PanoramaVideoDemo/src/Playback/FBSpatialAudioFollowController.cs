using System.IO;
using UnityEngine;
using PanoramaVideoDemo.PlatformExtra.WindowsUtility;

namespace PanoramaVideoDemo.Playback
{
    /// <summary>
    /// Plays a scene's separate (spatial) audio file and keeps it at the time and play state of the video player.
    /// The FB360 spatial engine is not used; the audio plays through an AudioSource.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class FBSpatialAudioFollowController : MonoBehaviour
    {
        private const float MAX_DRIFT_SECONDS = 0.2f;

        private AudioSource audioSource;
        private PlaybackControllerBase followedPlayer;

        public void Initialize(string audioPath, PlaybackControllerBase player)
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.Stop();
            audioSource.clip = null;
            followedPlayer = player;

            if (!File.Exists(audioPath))
            {
                Debug.LogErrorFormat("FBSpatialAudioFollowController.Initialize() audio file not found, path={0}", audioPath);
                return;
            }
            audioSource.clip = NAudioPlayer.FromMp3Data(File.ReadAllBytes(audioPath));
        }

        private void Update()
        {
            if (followedPlayer == null || audioSource == null || audioSource.clip == null)
                return;

            float playerTime = followedPlayer.currentTime / 1000f;
            if (followedPlayer.isPlaying)
            {
                if (Mathf.Abs(audioSource.time - playerTime) > MAX_DRIFT_SECONDS)
                    audioSource.time = playerTime;
                if (!audioSource.isPlaying)
                    audioSource.Play();
            }
            else if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
        }
    }
}
