// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener, AudioSettings (state, silent; playback time advances with Time).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public bool ambisonic { get; set; }
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples <= 0) throw new ArgumentException("AudioClip.Create: invalid arguments");
            var c = new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[(long)lengthSamples * channels] };
            if (pcmreadercallback != null) pcmreadercallback(c.m_Data);
            return c;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            int start = offsetSamples * channels, n = Math.Min(data.Length, m_Data.Length - start);
            if (n <= 0) return false;
            Array.Copy(data, 0, m_Data, start, n); return true;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels, n = Math.Min(data.Length, m_Data.Length - start);
            if (n <= 0) return false;
            Array.Copy(m_Data, start, data, 0, n); return true;
        }
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time, m_DelayUntil = -1;
        static bool s_Hooked;
        static readonly List<WeakReference<AudioSource>> s_Live = new List<WeakReference<AudioSource>>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool spatialize { get; set; }
        public bool spatializePostEffects { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float reverbZoneMix { get; set; } = 1;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool isPlaying => m_Playing && enabled && gameObject.activeInHierarchy;
        public bool isVirtual => false;
        public float time { get { return m_Time; } set { m_Time = Math.Max(0, value); } }
        public int timeSamples { get { return clip == null ? 0 : (int)(m_Time * clip.frequency); } set { if (clip != null) m_Time = (float)value / clip.frequency; } }

        void Awake() { Hook(); s_Live.Add(new WeakReference<AudioSource>(this)); }
        void OnEnable() { if (playOnAwake && clip != null && !m_Playing) Play(); }
        void OnDisable() { m_Playing = false; m_Paused = false; }
        static void Hook()
        {
            if (s_Hooked) return; s_Hooked = true;
            Host.onFrame += Tick;
            Host.onReset += () => s_Live.Clear();
        }
        static void Tick()
        {
            for (int i = s_Live.Count - 1; i >= 0; i--)
            {
                if (!s_Live[i].TryGetTarget(out var s) || s.m_Destroyed) { s_Live.RemoveAt(i); continue; }
                s.Advance();
            }
        }
        void Advance()
        {
            if (!m_Playing || m_Paused) return;
            if (m_DelayUntil >= 0) { if (Time.time < m_DelayUntil) return; m_DelayUntil = -1; }
            m_Time += Time.deltaTime * pitch;
            if (clip != null && m_Time >= clip.length) { if (loop && clip.length > 0) m_Time %= clip.length; else { m_Playing = false; m_Time = 0; } }
        }
        public void Play() { m_Playing = true; m_Paused = false; m_Time = 0; m_DelayUntil = -1; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); m_DelayUntil = Time.time + delay; }
        public void PlayScheduled(double time) { Play(); }
        public void SetScheduledEndTime(double time) { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public bool SetSpatializerFloat(int index, float value) => true;
        public bool GetSpatializerFloat(int index, out float value) { value = 0; return true; }
    }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode; public int dspBufferSize, sampleRate, numRealVoices, numVirtualVoices;
    }
    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static double dspTime => Time.unscaledTime;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode driverCapabilities => AudioSpeakerMode.Stereo;
        public static AudioConfiguration GetConfiguration() => new AudioConfiguration { speakerMode = speakerMode, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };
        public static bool Reset(AudioConfiguration config) { speakerMode = config.speakerMode; return true; }
        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = 1024; numBuffers = 4; }
        public static string GetSpatializerPluginName() => "";
        public static void SetSpatializerPluginName(string name) { }
    }
}
