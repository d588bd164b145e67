/*
 * Plays the audio of one interactive point and can measure how loud it is. LoadAudio resolves the
 * raw URL of the content's audio source and starts an asynchronous retrieval: mobile platforms get
 * an AudioClip directly, and other platforms get bytes that NAudioPlayer decodes from MP3. The
 * clip arrives in SetAudioClip, which starts playback only if SwitchPlayAudio(true) was requested
 * earlier. While strength checking is on and audio plays, Update samples the spectrum every few
 * frames and stores the sum in strength, which callers poll with GetAudioStrength.
 */
using PanoramaVideoDemo.Model;
using PanoramaVideoDemo.PlatformExtra.WindowsUtility;
using UnityEngine;

namespace PanoramaVideoDemo.MediaInteractive.BasicElement
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioPointController : MonoBehaviour
    {
        /// <summary>
        /// Frames skipped between spectrum reads. With 5, the counter climbs 0 to 5 over five
        /// frames and the read runs on the sixth, so there is one read every six frames.
        /// </summary>
        private const int VALUE_UPDATE_INTERVAL = 5;

        [SerializeField]
        private AudioSource spotAudioSource;

        /// <summary>
        /// Remembers the last play request so a clip that arrives after SwitchPlayAudio(true) still
        /// starts.
        /// </summary>
        private bool shouldAudioPlay;
        private bool enableCheckStrength;
        private int framesSinceStrengthCalc;
        private float strength;

        private void Awake()
        {
            strength = 0.0f;
            framesSinceStrengthCalc = 0;
        }

        private void Start()
        {
        }

        public void ResetValue()
        {
            if (spotAudioSource != null)
            {
                spotAudioSource.clip = null;
            }
            framesSinceStrengthCalc = 0;
            SetCheckStrength(false);
        }

        public void LoadAudio(AudioContentModel audioContent)
        {
            // download file and then play

            bool bLoaded = false;
            if (spotAudioSource != null)
            {
                // The do/while(false) lets each failed check break straight to the cleanup below,
                // which clears and disables the source.
                do
                {
                    if (audioContent == null)
                        break;

                    var urlStruct = DataContainer.instance.sceneDataManager.GetMediaSourceMainUrl(audioContent.audioSourceId, MediaQualityType.raw);
                    if (!GalvaRio.GalvaRioUtility.IsUrlValid(urlStruct.url))
                        break;

                    // Clearing the clip before retrieval starts makes IsAudioLoaded false until
                    // the new clip arrives.
                    spotAudioSource.clip = null;
                    if (!spotAudioSource.enabled)
                        spotAudioSource.enabled = true;

                    if (GalvaRio.PlatformSpec.IsMobilePlatform())
                    {
                        GalvaRio.Network.CacheManager.RetrieveUnityObjAsync<AudioClip>(
                            urlStruct.url,
                            urlStruct.fileName,
                            MIManager.instance,
                            SetAudioClip);
                    }
                    else
                    {
                        GalvaRio.Network.CacheManager.RetrieveUnityObjAsync<byte[]>(
                            urlStruct.url,
                            urlStruct.fileName,
                            MIManager.instance,
                            SetAudioClip_NAudio);
                    }

                    // These values are applied right away, before the clip arrives.
                    spotAudioSource.loop = audioContent.audioLoop;
                    // Converts the percentage to Unity's 0..1 volume range, so 80 becomes 0.8.
                    spotAudioSource.volume = 1.0f * audioContent.audioVolumePercent / 100.0f;
                    spotAudioSource.spatialize = audioContent.audioSpatialize;

                    bLoaded = true;
                }
                while (false);

                if (!bLoaded)
                {
                    spotAudioSource.clip = null;
                    spotAudioSource.enabled = false;
                }
            }
        }

        /// <summary>
        /// Desktop path. Null bytes are logged and the current clip is left unchanged.
        /// </summary>
        private void SetAudioClip_NAudio(byte[] audioData)
        {
            if (audioData == null)
            {
                Debug.LogError("AudioPointController.SetAudioClip_NAudio(byte[]): byte array is null, NAudio not available?!");
                return;
            }

            SetAudioClip(NAudioPlayer.FromMp3Data(audioData));
        }

        /// <summary>
        /// The clip is stored even when it is null. Playback starts after a 0.2 s delay only if
        /// play was already requested.
        /// </summary>
        private void SetAudioClip(AudioClip clip)
        {
            spotAudioSource.clip = clip;

            if (clip == null)
                return;

            if (shouldAudioPlay)
            {
                spotAudioSource.PlayDelayed(0.2f);
            }
        }

        public bool IsAudioLoaded()
        {
            return (spotAudioSource.clip != null);
        }

        public bool IsAudioPlaying()
        {
            return IsAudioLoaded() && spotAudioSource.isPlaying;
        }

        /// <summary>
        /// Every toggle resets strength to 0, so an old reading never survives a mode change.
        /// </summary>
        public void SetCheckStrength(bool enableStrength)
        {
            enableCheckStrength = enableStrength;
            strength = 0.0f;
        }

        /// <summary>
        /// A play request with no clip loaded yet only records the wish; the clip starts later in
        /// SetAudioClip.
        /// </summary>
        public void SwitchPlayAudio(bool shouldPlay)
        {
            shouldAudioPlay = shouldPlay;

            if (shouldPlay && spotAudioSource.clip != null)
            {
                spotAudioSource.PlayDelayed(0.2f);
            }
            else
            {
                spotAudioSource.Stop(); // Stop() play from frame head
                strength = 0.0f;
            }
        }

        /// <summary>
        /// let spot ask for strength, instead of invoke from here
        /// </summary>
        public float GetAudioStrength()
        {
            return strength;
        }

        private void Update()
        {
            if (IsAudioPlaying() && enableCheckStrength)
            {
                UpdateAudioEffect();
            }
        }

        /// <summary>
        /// Gated by VALUE_UPDATE_INTERVAL. After each read, the counter returns to 0.
        /// </summary>
        private void UpdateAudioEffect()
        {
            if (framesSinceStrengthCalc < VALUE_UPDATE_INTERVAL)
            {
                framesSinceStrengthCalc++;
                return;
            }

            if (spotAudioSource.isPlaying)
            {
                // Reads 64 spectrum bins of channel 0, a power-of-two size as Unity requires.
                // strength is their raw sum, with no averaging or scaling.
                float[] samples = new float[64];
                spotAudioSource.GetSpectrumData(samples, 0, FFTWindow.Rectangular);

                // simple accumulate for valueward
                float sampleSum = 0.0f;
                for (int index = 0; index < samples.Length; index++)
                {
                    sampleSum += samples[index];
                }
                strength = sampleSum;
            }
            else
            {
                // clear value on media stopped
                strength = 0.0f;
            }
            framesSinceStrengthCalc = 0;
        }
    }
}
