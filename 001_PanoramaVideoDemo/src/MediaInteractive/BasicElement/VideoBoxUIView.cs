/*
 * Plays a video from a URL, or from its cached copy, in an AVPro MediaPlayer. The intended order
 * is SetVideoUrl, then LoadVideo, then SetPlayVideo. Loading opens the file paused and hides the
 * close button's graphic until PlayerEventCallback reports the first frame or an error. Playback
 * is requested through the shouldVideoPlay flag, which PlayDelay checks on each retry of Play, and
 * finishedPlaying makes the next play rewind to the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalvaRio.Network;

using RenderHeads.Media.AVProVideo;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    public class VideoBoxUIView : BaseBoxUIView
    {
        [Header("VideoBoxUIView")]
        [SerializeField] private RenderHeads.Media.AVProVideo.MediaPlayer player = null;
        [SerializeField] private AudioSource audioSource = null;

        /// <summary>
        /// Set once LoadVideo opens a file and cleared on unload; together with CanPlay it stops
        /// LoadVideo from reopening a file that is already open.
        /// </summary>
        private bool videoLoaded = false;
        private string videoUrl = null;

        private bool shouldVideoPlay = false;
        private bool finishedPlaying = false;

        protected override void Awake()
        {
            base.Awake();

            player.Events.AddListener(PlayerEventCallback);

            videoLoaded = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            finishedPlaying = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        public override void ResetValue()
        {
            base.ResetValue();

            UnloadVideo();

            videoUrl = string.Empty;
        }

        public void SetVideoUrl(string newVideoUrl)
        {
            videoUrl = newVideoUrl;
        }

        public void SetSpatialize(bool enableSpatial)
        {
            audioSource.spatialize = enableSpatial;
        }

        public void LoadVideo()
        {
            player.m_AutoStart = false;

            if (player.Control != null && player.Control.CanPlay() && videoLoaded) return;

            var sourcePath = videoUrl;

            // A non-empty cached path replaces the URL, so the cached copy plays instead.
            var cachedPath = CacheManager.GetCachedFilePath(videoUrl);
            if (!string.IsNullOrEmpty(cachedPath))
            {
                sourcePath = cachedPath;
            }

            // Stays hidden until PlayerEventCallback sees FirstFrameReady or Error.
            closeButton.targetGraphic.enabled = false;

            player.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, sourcePath, false);

            videoLoaded = true;

            player.Stop();

            Debug.Log("VideoBoxUIView.LoadVideo(): video load called. url=" + sourcePath);
        }

        public void UnloadVideo()
        {
            player.Stop();
            player.CloseVideo();
            videoLoaded = false;
            player.m_VideoPath = string.Empty;

            shouldVideoPlay = videoLoaded = finishedPlaying = false;
        }

        public void SetPlayVideo(bool shouldPlay)
        {
            Debug.Log("VideoBoxUIView.SetPlayVideo(): shouldPlay=" + shouldPlay + " videoUrl=" + videoUrl);

            // Stored so a PlayDelay that is already waiting, or a later one, can see a cancel.
            shouldVideoPlay = shouldPlay;

            if (shouldPlay)
            {
                StartCoroutine(PlayDelay());
            }
            else
            {
                // A finished video is not paused; PlayDelay rewinds it on the next play instead.
                if (!finishedPlaying) player.Pause();
            }
        }

        /// <summary>
        /// Waits one frame, then until the player can play, then one more frame. If play is still
        /// wanted, it seeks to 0 after a finish and calls Play. It retries every 30 frames until
        /// the player reports playing or the request is withdrawn.
        /// </summary>
        private IEnumerator PlayDelay()
        {
            yield return null;

            yield return new WaitUntil(() => player.Control != null && player.Control.CanPlay());
            yield return null;

            if (shouldVideoPlay)
            {
                if (finishedPlaying)
                {
                    player.Control.Seek(0f);
                    finishedPlaying = false;
                }

                while (shouldVideoPlay && !player.Control.IsPlaying())
                {
                    player.Play();

                    for (int i = 0; i < 30; i++)
                    {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// FinishedPlaying marks the video for rewind. Error and FirstFrameReady both show the
        /// close button again, so the user can leave even when the video fails.
        /// </summary>
        private void PlayerEventCallback(MediaPlayer sourcePlayer, MediaPlayerEvent.EventType eventType, ErrorCode code)
        {
            switch (eventType)
            {
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    {
                        finishedPlaying = true;
                        break;
                    }
                case MediaPlayerEvent.EventType.Error:
                case MediaPlayerEvent.EventType.FirstFrameReady:

                    closeButton.targetGraphic.enabled = true;

                    break;
            }
        }

        /// <summary>
        /// Pauses or resumes with application focus, but only while playback is requested and the
        /// player can play.
        /// </summary>
        private void AppFocusChanged(bool isFocus)
        {
            if (player == null || player.Control == null || !player.Control.CanPlay())
            {
                return;
            }

            if (shouldVideoPlay)
            {
                if (isFocus)
                {
                    player.Play();
                }
                else
                {
                    player.Pause();
                }
            }
        }
    }
}
