/*
 * Drives a Unity VideoPlayer through a queue so that load, play, pause and seek requests never
 * overlap. The public overrides only record a request name in actionQueue, plus a millisecond
 * target for seeks. Each frame, Update calls UpdateAction, which starts a coroutine for the head
 * of the queue only when no other action is running and no error has been received. Each coroutine
 * raises isDoingAction on its first step, spreads its work over several frames and clears the flag
 * at its end, so queued requests run strictly in call order. Player state is also copied into the
 * public show fields every frame for display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace PanoramaVideoDemo.Playback
{
    /// <summary>
    /// 影片播放控制器
    /// Override 播放抽象行為
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class UnityPlayerController : PlaybackControllerBase
    {
	    private VideoPlayer player;
        private AudioSource playerAudio;

        /// <summary>
        /// Mirrors of the player's time, frame, frame count, playing and prepared state, rewritten
        /// on every Update; nothing in this class reads them back.
        /// </summary>
        public float showTime;
        public float showFrame;
        public float showTotalFrame;
        public bool showIsPlaying;
        public bool showPrepared;

        /// <summary>
        /// Pending requests in call order; UpdateAction starts at most one per frame, and only
        /// while no action coroutine is running.
        /// </summary>
        private Queue<ActionQueueName> actionQueue;
        private bool isDoingAction;
        /// <summary>
        /// A single seek target in milliseconds read by every queued seek, so two seeks queued
        /// before the first one runs both go to the value set last.
        /// </summary>
        private int seekPosition;
        
        #region Inherit
        
        public override bool isPlaying => player.isPlaying;

        public override bool isEnd
        {
            get
            {
                if (!isPlayReady) { return false; }

                // Counts the last two frames as the end, e.g. with frameCount 300, frame 298
                // already reports true.
                return player.frame + 2 >= (long)player.frameCount;
            }
        }

        /// <summary>
        /// Stays false while any queued action coroutine is running, so readiness drops briefly
        /// during every play, pause or seek.
        /// </summary>
        public override bool isPlayReady => player.isPrepared && isDataReady && !isDoingAction;
        public override float currentPlayProgress => (1f * player.frame / player.frameCount);
        
        /// <summary>
        /// Frame divided by frame rate gives seconds, which are scaled to milliseconds: frame 90 at
        /// 30 fps gives 3000.
        /// </summary>
        public override int currentTime => (int)((player.frame / player.frameRate) * 1000);
        
        protected override void Awake()
        {
            base.Awake();

            actionQueue = new Queue<ActionQueueName>();
            player = GetComponent<VideoPlayer>();
            playerAudio = player.GetComponent<AudioSource>();
            
            player.loopPointReached += PlayerEndEvent;
            player.errorReceived += PlayerError;

            // Keeps the player from skipping frames to catch up with the clock.
            player.skipOnDrop = false;

            this.shouldPlaying = false;
            this.isDoingAction = false;
        }

        private void PlayerError(VideoPlayer source, string message)
        {
            this.hasError = true;
            this.errorMessage = message;
        }

        public override Texture GetCurrentTexture()
        {
            return player.texture;
        }

        /// <summary>
        /// Loads a uri.
        /// </summary>
        /// <param name="url">The media uri.</param>
        public override void Load(string url, bool autoPlay, bool loop)
        {
            base.Load(url, autoPlay, loop);
            actionQueue.Enqueue(ActionQueueName.load);
        }

        /// <summary>
        /// Play the specific position in the stream. If empty in the argument, start playing from current position.
        /// position in milisecond.
        /// </summary>
        public override void Play(int position = -1)
        {
            // The seek is queued ahead of the play request, so it runs first; shouldPlaying is
            // already true by the time SeekToAction checks it, so playback resumes after the seek.
            if (position >= 0) { SeekTo(position); }

            actionQueue.Enqueue(ActionQueueName.play);
            this.shouldPlaying = true;
        }

        /// <summary>
        /// Pause the specific position in the stream.
        /// </summary>
        public override void Pause()
        {
            actionQueue.Enqueue(ActionQueueName.pause);
            this.shouldPlaying = false;
        }

        /// <summary>
        /// Seeks to the give position
        /// </summary>
        public override void SeekTo(int position)
        {
            seekPosition = position;
            actionQueue.Enqueue(ActionQueueName.seek);
        }

        /// <summary>
        /// Seek to the percent of the current video.
        /// </summary>
        /// <param name="percent"></param>
        public override void SeekToPercent(float percent)
        {
            // With no loaded duration there is nothing to scale against, so the call is dropped
            // rather than queued.
            if (totalDuration == 0) { return; }

            // The argument is a fraction of the duration: 0.25 of a 120000 ms video stores 30000.
            seekPosition = (int)(percent * totalDuration);
            actionQueue.Enqueue(ActionQueueName.seek);
        }

        /// <summary>
        /// Set this media player mutes or not.
        /// </summary>
        /// <param name="shouldMute"></param>
        public override void SetMute(bool shouldMute)
        {
            player.SetDirectAudioMute(0, shouldMute);
            playerAudio.mute = shouldMute;
        }

        /// <summary>
        /// Sets the volume of the audio. 0~100
        /// </summary>
        /// <param name="percent"></param>
        public override void SetAudioVolume(float percent)
        {
            // Maps the 0 to 100 range onto a 0 to 1 volume for both direct audio track 0 and the
            // AudioSource, e.g. 50 becomes 0.5.
            player.SetDirectAudioVolume(0, percent / 100f);
            playerAudio.volume = percent / 100f;
        }
        


        #endregion

        private IEnumerator LoadAction()
        {
            isDoingAction = true;
            yield return null;

            // The AudioSource stays disabled during preparation and is switched back on only after
            // a successful prepare.
            playerAudio.enabled = false;
            yield return null;

            player.url = uri;
            yield return null;

            player.isLooping = isLoop;
            yield return null;

            player.Prepare();
            // Waits frame by frame until the player is prepared or the errorReceived handler has
            // set hasError.
            while (!player.isPrepared && !hasError)
            {
                yield return null;
            }

            if (hasError) { yield break; }

            yield return null;
            // Duration in milliseconds from frame count and frame rate: 3600 frames at 30 fps give
            // 120000.
            totalDuration = (int)((player.frameCount * 1.0f / player.frameRate) * 1000);

            yield return null;
            isDataReady = true;
            playerAudio.enabled = true;

            OnPlayerReady();

            yield return null;
            if (isAutoPlay)
            {
                // Play only enqueues, and isDoingAction is still true at this point, so the play
                // action starts after this load has finished.
                Play();
            }

            isDoingAction = false;
            yield break;
        }

        private IEnumerator PlayAction()
        {
            isDoingAction = true;
            yield return null;

            player.Play();
            player.playbackSpeed = 1f;

            OnPlay();

            yield return null;
            isDoingAction = false;
            yield break;
        }

        private IEnumerator PauseAction()
        {
            isDoingAction = true;
            yield return null;

            player.Pause();
            OnPause();

            yield return null;
            isDoingAction = false;
            yield break;
        }

        /// <summary>
        /// Due to VideoPlayer's original Bug
        /// VideoPlayer will be blocked if Player is in Pause mode.
        /// we need to Play the video before we reach target frame.
        /// </summary>
        /// <returns></returns>
        private IEnumerator SeekToAction()
        {
            isDoingAction = true;

            playerAudio.enabled = false;
            yield return null;

            player.Play();
            yield return null;
            
            // Converts the millisecond target to a frame by its share of the total duration,
            // capped at the last frame: 30000 ms of a 120000 ms, 3600 frame video gives frame 900.
            long targetFrame = System.Math.Min((long)((seekPosition / ((player.frameCount * 1.0f / player.frameRate) * 1000)) * player.frameCount), (long)player.frameCount - 1);
            player.frame = targetFrame;
            
            // Waits until playback reaches the target frame before pausing there.
            while (player.frame < targetFrame)
            {
                yield return null;
            }

            player.Pause();
            yield return null;

            // Resumes only if the last Play or Pause request asked for playback, so a seek made
            // while paused leaves the video paused on the target frame.
            if (this.shouldPlaying)
            {
                player.Play();
            }
            
            playerAudio.enabled = true;
            OnSeek();

            isDoingAction = false;
            yield break;
        }
        
        private void PlayerEndEvent(VideoPlayer vp)
        {
            Debug.LogWarning("UnityPlayerController PlayerEnd() called.");
            PlayerEnd();
        }
        
        protected override void PlayerEnd()
        {
            // A looping video restarts on its own, so end handling runs only when looping is off.
            if (!player.isLooping)
            {            
                shouldPlaying = false;
                OnEnd();
            }   
        }
        
        protected override void Update()
        {
            UpdateAction();
            showTime = (float)player.time;
            showFrame = player.frame;
            showTotalFrame = player.frameCount;
            showIsPlaying = player.isPlaying;
            showPrepared = player.isPrepared;
        }
        
        private void UpdateAction()
        {
            if (isDoingAction || hasError) { return; }

            if (actionQueue.Count > 0)
            {
                // StartCoroutine runs the coroutine up to its first yield, which sets
                // isDoingAction, so the next Update waits; the entry is dequeued only after its
                // coroutine has started.
                switch (actionQueue.Peek())
                {
                    case ActionQueueName.load:
                        StartCoroutine(LoadAction());
                        break;
                    case ActionQueueName.play:
                        StartCoroutine(PlayAction());
                        break;
                    case ActionQueueName.pause:
                        StartCoroutine(PauseAction());
                        break;
                    case ActionQueueName.seek:
                        StartCoroutine(SeekToAction());
                        break;
                    default:
                        break;
                }
                
                actionQueue.Dequeue();
            }
        }
    }
}
