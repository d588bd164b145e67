// Stand-in for the Unity engine: AudioSource, AudioClip (state, silent; playback time advances with Time).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular }

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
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
        public bool isPlaying => m_Playing && enabled && gameObject.activeInHierarchy;
        public float time { get { return m_Time; } set { m_Time = Math.Max(0, value); } }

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
        public void PlayDelayed(float delay) { Play(); m_DelayUntil = Time.time + delay; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
    }
}
