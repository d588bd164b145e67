// Stand-in for the Unity engine (package com.unity.modules.video): VideoPlayer with no decoding. Prepare() checks the source on a background task
// (local file exists, or an http(s) URL answers HEAD) and reads length and size from the MP4 header (moov/mvhd, trak/tkhd);
// the frame texture is a RenderTexture of that size, as the engine gives; while playing, time and frame advance with Time.deltaTime; loopPointReached at the end; errorReceived for a missing or unreachable source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public VideoClip() { }
        public string originalPath { get; internal set; }
        public double length { get; internal set; }
        public uint width { get; internal set; }
        public uint height { get; internal set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        /// <summary>
        /// Never raised in this stub, which decodes nothing. Unity raises it when the decoder
        /// cannot deliver a frame in time.
        /// </summary>
        public event EventHandler frameDropped;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        const float kFrameRate = 30f;
        static readonly List<VideoPlayer> s_Live = new List<VideoPlayer>();
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        sealed class Probe { public string error; public double length; public uint width, height; }

        VideoSource m_Source = VideoSource.VideoClip;
        string m_Url;
        VideoClip m_Clip;
        bool m_Preparing, m_PlayRequested, m_SeekPending;
        int m_Generation;
        volatile Probe m_Probe;
        double m_Time;
        long m_LastFrame = -1;
        readonly Dictionary<ushort, bool> m_Mute = new Dictionary<ushort, bool>();
        readonly Dictionary<ushort, float> m_Volume = new Dictionary<ushort, float>();

        public VideoSource source { get { return m_Source; } set { if (m_Source == value) return; m_Source = value; ResetPlayer(); } }
        public string url { get { return m_Url; } set { if (m_Url == value) return; m_Url = value; if (m_Source == VideoSource.Url) ResetPlayer(); } }
        public VideoClip clip { get { return m_Clip; } set { if (m_Clip == value) return; m_Clip = value; if (m_Source == VideoSource.VideoClip) ResetPlayer(); } }
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }
        public double length { get; private set; }
        /// <summary>
        /// Fixed at 30 once prepared, so frameCount and frame also follow 30 fps here. Unity
        /// reports the source's own frame rate.
        /// </summary>
        public float frameRate { get { return isPrepared ? kFrameRate : 0f; } }
        public ulong frameCount { get; private set; }
        public uint width { get; private set; }
        public uint height { get; private set; }

        public double time
        {
            get { return m_Time; }
            set { m_Time = Math.Max(0.0, isPrepared ? Math.Min(value, length) : value); m_SeekPending = true; }
        }
        public long frame
        {
            get { return (long)Math.Floor(m_Time * kFrameRate + 1e-6); }
            set { time = value / (double)kFrameRate; }
        }

        public void SetDirectAudioMute(ushort trackIndex, bool mute) { m_Mute[trackIndex] = mute; }
        public bool GetDirectAudioMute(ushort trackIndex) { return m_Mute.TryGetValue(trackIndex, out var m) && m; }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { m_Volume[trackIndex] = Mathf.Clamp01(volume); }

        public void Prepare()
        {
            if (isPrepared || m_Preparing) return;
            m_Preparing = true;
            int generation = ++m_Generation;
            m_Probe = null;
            Track();
            if (m_Source == VideoSource.VideoClip && m_Clip != null && string.IsNullOrEmpty(m_Clip.originalPath))
            {
                m_Probe = new Probe { length = m_Clip.length, width = m_Clip.width, height = m_Clip.height };
                return;
            }
            string path = m_Source == VideoSource.Url ? m_Url : m_Clip?.originalPath;
            Task.Run(() => ProbeSource(path)).ContinueWith(t => { if (generation == m_Generation) m_Probe = t.Result; });
        }

        public void Play()
        {
            m_PlayRequested = true;
            if (!isPrepared) { Prepare(); return; }
            if (isPlaying) return;
            if (m_Time >= length) m_Time = 0;
            isPlaying = true;
            started?.Invoke(this);
        }

        public void Pause()
        {
            m_PlayRequested = false;
            isPlaying = false;
        }

        public void Stop()
        {
            m_PlayRequested = false;
            ResetPlayer();
        }

        void ResetPlayer()
        {
            m_Generation++;
            m_Preparing = isPrepared = isPlaying = m_SeekPending = false;
            m_Probe = null;
            m_Time = 0;
            m_LastFrame = -1;
            texture = null;
        }

        void Track()
        {
            if (!s_Live.Contains(this)) s_Live.Add(this);
            Host.onFrame -= StepAll; Host.onFrame += StepAll;
            Host.onReset -= s_Live.Clear; Host.onReset += s_Live.Clear;
        }

        static void StepAll()
        {
            s_Live.RemoveAll(p => p == null);
            foreach (var p in s_Live.ToArray())
            {
                try { p.Step(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Step()
        {
            var probe = m_Probe;
            if (m_Preparing && probe != null)
            {
                m_Preparing = false;
                m_Probe = null;
                if (probe.error != null)
                {
                    m_PlayRequested = false;
                    errorReceived?.Invoke(this, probe.error);
                    return;
                }
                length = probe.length;
                frameCount = (ulong)Math.Floor(length * kFrameRate + 1e-6);
                // A header without a track size gives 1920x1080 in this stub. Unity reports the
                // size of the decoded video.
                width = probe.width > 0 ? probe.width : 1920;
                height = probe.height > 0 ? probe.height : 1080;
                // The texture never receives picture data in this stub. Unity writes each decoded
                // frame into it.
                texture = new RenderTexture((int)width, (int)height, 0) { name = "VideoTexture" };
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (m_PlayRequested && !isPlaying) { isPlaying = true; started?.Invoke(this); }
                return;
            }
            if (!isPrepared) return;
            if (m_SeekPending) { m_SeekPending = false; seekCompleted?.Invoke(this); }
            if (!isPlaying || !enabled || !gameObject.activeInHierarchy) return;

            // Time follows the scaled Time.deltaTime here, so Time.timeScale slows or stops
            // playback. Unity's default free-running video clock runs independently of it.
            m_Time += Time.deltaTime * playbackSpeed;
            if (m_Time >= length)
            {
                if (isLooping) m_Time = length > 0 ? m_Time % length : 0;
                else { m_Time = length; isPlaying = false; m_PlayRequested = false; }
                loopPointReached?.Invoke(this);
            }
            if (sendFrameReadyEvents && frame != m_LastFrame) frameReady?.Invoke(this, frame);
            m_LastFrame = frame;
        }

        // --- background: reachability and MP4 header ---
        static Probe ProbeSource(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path)) return new Probe { error = "VideoPlayer has no source to play." };
                if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var head = s_Http.Send(new HttpRequestMessage(HttpMethod.Head, path)))
                        if (!head.IsSuccessStatusCode) return new Probe { error = "Can't play movie [" + path + "]: HTTP " + (int)head.StatusCode };
                    return ReadHeader((offset, count) => ReadHttp(path, offset, count), path);
                }
                string file = path.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(path).LocalPath : path;
                if (!File.Exists(file)) return new Probe { error = "Cannot read file " + path };
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return ReadHeader((offset, count) =>
                    {
                        if (offset >= fs.Length) return new byte[0];
                        fs.Position = offset;
                        var buf = new byte[(int)Math.Min(count, fs.Length - offset)];
                        int n = 0;
                        while (n < buf.Length) { int r = fs.Read(buf, n, buf.Length - n); if (r <= 0) break; n += r; }
                        return buf;
                    }, path);
            }
            catch (Exception e)
            {
                return new Probe { error = "Can't play movie [" + path + "]: " + (e.InnerException ?? e).Message };
            }
        }

        /// <summary>Reads count bytes at offset with a Range request (or by skipping when the server ignores Range).</summary>
        static byte[] ReadHttp(string url, long offset, int count)
        {
            var req = new HttpRequestMessage(HttpMethod.Get, url);
            req.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(offset, offset + count - 1);
            using (var resp = s_Http.Send(req, HttpCompletionOption.ResponseHeadersRead))
            {
                if ((int)resp.StatusCode == 416) return new byte[0];
                resp.EnsureSuccessStatusCode();
                using (var s = resp.Content.ReadAsStream())
                {
                    long skip = resp.StatusCode == System.Net.HttpStatusCode.PartialContent ? 0 : offset;
                    var buf = new byte[81920];
                    while (skip > 0) { int r = s.Read(buf, 0, (int)Math.Min(buf.Length, skip)); if (r <= 0) return new byte[0]; skip -= r; }
                    var result = new MemoryStream();
                    while (result.Length < count) { int r = s.Read(buf, 0, (int)Math.Min(buf.Length, count - result.Length)); if (r <= 0) break; result.Write(buf, 0, r); }
                    return result.ToArray();
                }
            }
        }

        static uint U32(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }
        static ulong U64(byte[] b, int i) { return (ulong)U32(b, i) << 32 | U32(b, i + 4); }

        /// <summary>Walks the top-level boxes to 'moov', then reads mvhd (timescale, duration; version 0 or 1) and the first tkhd with a size.</summary>
        static Probe ReadHeader(Func<long, int, byte[]> read, string path)
        {
            long offset = 0;
            while (true)
            {
                var h = read(offset, 16);
                if (h.Length < 8) break;
                long size = U32(h, 0);
                string type = Encoding.ASCII.GetString(h, 4, 4);
                int headerSize = 8;
                if (size == 1 && h.Length >= 16) { size = (long)U64(h, 8); headerSize = 16; }
                else if (size == 0) size = long.MaxValue - offset;
                if (type == "moov")
                {
                    var moov = read(offset + headerSize, (int)Math.Min(size - headerSize, 64 << 20));
                    var probe = new Probe();
                    if (ParseBoxes(moov, 0, moov.Length, probe)) return probe;
                    break;
                }
                if (size < headerSize) break;
                offset += size;
            }
            return new Probe { error = "Can't play movie [" + path + "]: no MP4 movie header" };
        }

        static bool ParseBoxes(byte[] b, int start, int end, Probe probe)
        {
            bool found = false;
            for (int p = start; p + 8 <= end;)
            {
                long size = U32(b, p);
                string type = Encoding.ASCII.GetString(b, p + 4, 4);
                int hs = 8;
                if (size == 1 && p + 16 <= end) { size = (long)U64(b, p + 8); hs = 16; }
                else if (size == 0) size = end - p;
                if (size < hs || p + size > end) break;
                int c = p + hs;
                if (type == "mvhd" && c + 32 <= end)
                {
                    bool v1 = b[c] == 1;
                    uint scale = v1 ? U32(b, c + 20) : U32(b, c + 12);
                    ulong duration = v1 ? U64(b, c + 24) : U32(b, c + 16);
                    if (scale > 0) { probe.length = (double)duration / scale; found = true; }
                }
                else if (type == "tkhd" && probe.width == 0)
                {
                    int w = c + 4 + (b[c] == 1 ? 32 : 20) + 52;
                    if (w + 8 <= end) { probe.width = U32(b, w) >> 16; probe.height = U32(b, w + 4) >> 16; }
                }
                else if (type == "trak") ParseBoxes(b, c, (int)(p + size), probe);
                p += (int)size;
            }
            return found;
        }
    }
}
