using System;
using System.Collections.Generic;
using System.IO;
using NLayer;
using UnityEngine;

namespace PanoramaVideoDemo.PlatformExtra.WindowsUtility
{
    /// <summary>
    /// Decodes MP3 data into an AudioClip (platforms where Unity can't load MP3 itself).
    /// </summary>
    public static class NAudioPlayer
    {
        public static AudioClip FromMp3Data(byte[] data)
        {
            using (MpegFile mpegFile = new MpegFile(new MemoryStream(data)))
            {
                List<float> samples = new List<float>();
                float[] buffer = new float[8192];
                int read;
                while ((read = mpegFile.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    samples.AddRange(new ArraySegment<float>(buffer, 0, read));

                AudioClip clip = AudioClip.Create("mp3", samples.Count / mpegFile.Channels, mpegFile.Channels, mpegFile.SampleRate, false);
                clip.SetData(samples.ToArray(), 0);
                return clip;
            }
        }
    }
}
