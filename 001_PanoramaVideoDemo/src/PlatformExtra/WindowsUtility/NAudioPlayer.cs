using GalvaRio.Network;
using UnityEngine;

namespace PanoramaVideoDemo.PlatformExtra.WindowsUtility
{
    /// <summary>
    /// Decodes MP3 data into an AudioClip (platforms where Unity can't load MP3 itself), as GalvaRio's DataLoader does.
    /// </summary>
    public static class NAudioPlayer
    {
        public static AudioClip FromMp3Data(byte[] data)
        {
            return DataLoader.ConvertData<AudioClip>(data, "mp3");
        }
    }
}
