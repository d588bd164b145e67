/*
 * Creates in-memory loaders for the types the library hands out (Texture2D, Sprite, AudioClip,
 * byte[], string, or any JSON model) and converts downloaded bytes into them. The optional param
 * dictionary sets texture options: "FilterMode" (FilterMode), "AnisoLevel" (int) and
 * "EnableMipmap" (bool).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace GalvaRio.Network
{
    public static class DataLoader
    {
        public static DataLoaderGeneral<T> Create<T>(string url, Action<T> successCallback, Action<string> errorCallback,
            bool isAsync = true, Dictionary<string, object> param = null) where T : class
        {
            return new DataLoaderGeneral<T>(url, successCallback, errorCallback, (data) => ConvertData<T>(data, url, param), isAsync);
        }

        /// <summary>
        /// Converts raw bytes to T; sourceName (a URL or path) names an AudioClip. Unreadable images
        /// throw, so loaders report them as errors.
        /// </summary>
        public static T ConvertData<T>(byte[] data, string sourceName, Dictionary<string, object> param = null) where T : class
        {
            Type type = typeof(T);
            if (type == typeof(byte[]))
            {
                return data as T;
            }
            if (type == typeof(string))
            {
                return (T)(object)Encoding.UTF8.GetString(data).Trim();
            }
            if (type == typeof(Texture2D))
            {
                return CreateTexture(data, param) as T;
            }
            if (type == typeof(Sprite))
            {
                Texture2D texture = CreateTexture(data, param);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
            }
            if (type == typeof(AudioClip))
            {
                // MP3 decoded with NLayer, as the engine decodes downloaded audio.
                using (NLayer.MpegFile mpegFile = new NLayer.MpegFile(new MemoryStream(data)))
                {
                    List<float> samples = new List<float>();
                    float[] buffer = new float[8192];
                    int read;
                    while ((read = mpegFile.ReadSamples(buffer, 0, buffer.Length)) > 0)
                        samples.AddRange(new ArraySegment<float>(buffer, 0, read));
                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(sourceName ?? string.Empty), samples.Count / mpegFile.Channels, mpegFile.Channels, mpegFile.SampleRate, false);
                    clip.SetData(samples.ToArray(), 0);
                    return clip as T;
                }
            }
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data).Trim());
        }

        private static Texture2D CreateTexture(byte[] data, Dictionary<string, object> param)
        {
            param = param ?? new Dictionary<string, object>();
            object value;
            bool mipmap = param.TryGetValue("EnableMipmap", out value) ? GalvaRioUtility.ObjectToT(value, NetworkConstant.SETTING_TEXTURE_DEFAULTMIPMAP) : NetworkConstant.SETTING_TEXTURE_DEFAULTMIPMAP;
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipmap);
            if (!texture.LoadImage(data))
            {
                UnityEngine.Object.Destroy(texture);
                throw new InvalidDataException("image data can't be read.");
            }
            if (param.TryGetValue("FilterMode", out value))
            {
                texture.filterMode = GalvaRioUtility.ObjectToT(value, texture.filterMode);
            }
            if (param.TryGetValue("AnisoLevel", out value))
            {
                texture.anisoLevel = GalvaRioUtility.ObjectToT(value, texture.anisoLevel);
            }
            return texture;
        }
    }
}
