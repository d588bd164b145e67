/*
 * Abstract base that concrete video players derive from: it stores the load request (uri,
 * auto-play, loop) and resets the ready and error state inherited from TimeRef on each Load. It
 * keeps the stereo packing for the renderer and raises onEndEvent through OnEnd. Subclasses supply
 * the play state, seeking, audio, the current texture and PlayerEnd, and can hook the ready, play,
 * pause and seek moments.
 */
using System;
using UnityEngine;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo.Playback
{
    /// <summary>
    /// Common face of a video player: loading, play state, seeking, audio and the end event.
    /// </summary>
    public abstract class PlaybackControllerBase : TimeRef
    {
        public event Action onEndEvent;

        protected string uri;
        protected bool isAutoPlay;
        protected bool isLoop;
        protected bool shouldPlaying;

        public abstract bool isPlaying { get; }
        public abstract bool isEnd { get; }
        public abstract float currentPlayProgress { get; }

        public bool isStereoContent { get; private set; }
        public MediaStereoType stereoType { get; private set; }

        protected virtual void Awake()
        {
        }

        public abstract Texture GetCurrentTexture();

        /// <summary>
        /// An override that skips this base call keeps the previous load's isDataReady, hasError
        /// and errorMessage, so a new video could look ready or failed before it has loaded.
        /// </summary>
        public virtual void Load(string url, bool autoPlay, bool loop)
        {
            uri = url;
            isAutoPlay = autoPlay;
            isLoop = loop;
            isDataReady = false;
            hasError = false;
            errorMessage = null;
        }

        public abstract void SeekTo(int position);
        public abstract void SeekToPercent(float percent);
        public abstract void SetMute(bool shouldMute);
        /// <summary>
        /// Volume 0~100.
        /// </summary>
        public abstract void SetAudioVolume(float percent);

        /// <summary>
        /// Keeps the stereo packing of the content (left-right or top-bottom) for the renderer.
        /// </summary>
        public virtual void SetStereoContent(bool isStereo, MediaStereoType type)
        {
            // Only stored here; a renderer reads these properties, and their setters are private,
            // so this method is the only way to change them.
            isStereoContent = isStereo;
            stereoType = type;
        }

        protected abstract void PlayerEnd();

        protected virtual void OnPlayerReady() { }
        protected virtual void OnPlay() { }
        protected virtual void OnPause() { }
        protected virtual void OnSeek() { }

        protected virtual void OnEnd()
        {
            // The null check avoids a NullReferenceException when nothing has subscribed to
            // onEndEvent.
            if (onEndEvent != null)
                onEndEvent();
        }
    }
}
