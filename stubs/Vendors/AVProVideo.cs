// Stand-in for AVPro Video 1.x (RenderHeads.Media.AVProVideo): MediaPlayer, ApplyToMesh, UpdateStereoMaterial.
// Plain, like the VideoPlayer stand-in: no decoding; an existing file or a URL becomes ready on the next
// frames, time advances with Time.deltaTime while playing, the end comes from the MP4 header (mvhd duration).
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None = 0, LoadFailed = 100 }

    public class MediaPlayerEvent
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }

        private event Action<MediaPlayer, EventType, ErrorCode> listeners;

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call) { listeners += call; }

        public void Invoke(MediaPlayer player, EventType type, ErrorCode code) { listeners?.Invoke(player, type, code); }
    }

    public interface IMediaControl
    {
        bool CanPlay();
        bool IsPlaying();
        void Seek(float timeMs);
    }

    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder = 2, RelativeToPersistentDataFolder = 4 }

        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;
        public bool m_AutoStart = true;
        public bool m_Loop = false;

        // Made on first use, so a clone of a prefab gets its own.
        [NonSerialized] private MediaPlayerEvent events;
        [NonSerialized] private PlayerControl state;
        [NonSerialized] internal Texture2D frameTexture;

        public MediaPlayerEvent Events { get { return events ?? (events = new MediaPlayerEvent()); } }

        public IMediaControl Control { get { return control; } }

        private PlayerControl control { get { return state ?? (state = new PlayerControl()); } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            // A RelativeToStreamingAssetsFolder path is used exactly as given here. AVPro resolves
            // such a path against the StreamingAssets folder.
            string full = location == FileLocation.RelativeToPersistentDataFolder ? Path.Combine(Application.persistentDataPath, path) : path;
            if (full != null && full.StartsWith("file://")) full = new Uri(full).LocalPath;
            bool isUrl = full != null && (full.StartsWith("http://") || full.StartsWith("https://"));
            control.state = isUrl || File.Exists(full) ? 1 : -1;
            // A URL gets no duration here, so playing it never reaches FinishedPlaying. AVPro
            // reads the duration from the stream.
            control.durationMs = isUrl ? 0f : Mp4DurationMs(full);
            return control.state > 0;
        }

        public void CloseVideo()
        {
            if (control.state != 0) Events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            control.state = 0;
            control.ready = control.playing = control.finished = false;
            control.timeMs = 0f;
            frameTexture = null;
        }

        public void Play()
        {
            if (!control.ready || control.playing) return;
            control.playing = true;
            control.finished = false;
            Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }

        public void Pause() { control.playing = false; }

        public void Stop() { control.playing = false; }

        private void Update()
        {
            var c = control;
            if (c.state == -1)
            {
                c.state = -2;
                Debug.LogError("[AVProVideo] Error: Loading failed.  File not found, codec not supported, video resolution too high or insufficient system resources. " + m_VideoPath);
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
            }
            else if (c.state == 1)
            {
                c.state = 2;
                c.ready = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
                Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (m_AutoStart) Play();
            }
            else if (c.state == 2)
            {
                c.state = 3;
                // The frame texture is a blank 2x2 texture. AVPro hands out a texture holding the
                // decoded video at the video's size.
                frameTexture = new Texture2D(2, 2);
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            }
            if (c.playing)
            {
                c.timeMs += Time.deltaTime * 1000f;
                if (c.durationMs > 0f && c.timeMs >= c.durationMs)
                {
                    if (m_Loop) c.timeMs = 0f;
                    else
                    {
                        c.timeMs = c.durationMs;
                        c.playing = false;
                        c.finished = true;
                        Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
                    }
                }
            }
        }

        /// <summary>Duration from the movie header box (moov/mvhd); 0 when unknown.</summary>
        private static float Mp4DurationMs(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    long end = reader.BaseStream.Length;
                    while (reader.BaseStream.Position + 8 <= end)
                    {
                        long start = reader.BaseStream.Position;
                        long size = ReadUInt32(reader);
                        string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        if (size == 1) size = (long)((ulong)ReadUInt32(reader) << 32 | ReadUInt32(reader));
                        if (type == "moov") { end = start + size; continue; }
                        if (type == "mvhd")
                        {
                            bool v1 = reader.ReadByte() == 1;
                            reader.ReadBytes(3 + (v1 ? 16 : 8));
                            float scale = ReadUInt32(reader);
                            float duration = v1 ? (float)((ulong)ReadUInt32(reader) << 32 | ReadUInt32(reader)) : ReadUInt32(reader);
                            return scale > 0 ? duration * 1000f / scale : 0f;
                        }
                        if (size < 8) return 0f;
                        reader.BaseStream.Position = start + size;
                    }
                }
            }
            catch (IOException) { }
            return 0f;
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            var b = reader.ReadBytes(4);
            return b.Length < 4 ? 0 : (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        private class PlayerControl : IMediaControl
        {
            /// <summary>0 closed, 1 opened, 2 ready, 3 first frame shown, -1 error pending, -2 failed.</summary>
            public int state;
            public bool ready, playing, finished;
            public float timeMs, durationMs;

            public bool CanPlay() { return ready; }

            public bool IsPlaying() { return playing; }

            public void Seek(float timeMs)
            {
                this.timeMs = durationMs > 0f ? Mathf.Clamp(timeMs, 0f, durationMs) : Mathf.Max(0f, timeMs);
                finished = false;
            }
        }
    }

    /// <summary>Puts the player's frame and the texture scale/offset on the mesh's material.</summary>
    public class ApplyToMesh : MonoBehaviour
    {
        public MediaPlayer Player { get; set; }
        public Renderer MeshRenderer { get; set; }
        public Vector2 Scale { get; set; } = Vector2.one;
        public Vector2 Offset { get; set; } = Vector2.zero;

        private void LateUpdate()
        {
            if (MeshRenderer == null) return;
            var material = MeshRenderer.material;
            if (Player != null && Player.frameTexture != null) material.mainTexture = Player.frameTexture;
            material.mainTextureScale = Scale;
            material.mainTextureOffset = Offset;
        }
    }

    /// <summary>Sets the stereo eye of the renderer's material per camera; nothing to do without rendering.</summary>
    public class UpdateStereoMaterial : MonoBehaviour
    {
        public Renderer _renderer;
    }
}
