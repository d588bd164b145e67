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
        private bool audioPlaying;

        public void Initialize(string audioPath, PlaybackControllerBase player)
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.Stop();
            audioPlaying = false;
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

            if (followedPlayer.isPlaying != audioPlaying)
            {
                audioPlaying = followedPlayer.isPlaying;
                if (audioPlaying)
                    audioSource.Play();
                else
                    audioSource.Pause();
            }

            float playerTime = followedPlayer.currentTime / 1000f;
            if (audioPlaying && Mathf.Abs(audioSource.time - playerTime) > MAX_DRIFT_SECONDS)
                audioSource.time = playerTime;
        }
    }
}
