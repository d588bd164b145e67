// Stand-in for the SimpleDiskUtils plugin: free space of the drive (mount) holding Application.persistentDataPath, from DriveInfo.
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        /// <summary>Available space in MB; isExternalStorage has no meaning off Android.</summary>
        public static int CheckAvailableSpace(bool isExternalStorage = true)
        {
            var path = Path.GetFullPath(string.IsNullOrEmpty(Application.persistentDataPath) ? "." : Application.persistentDataPath);
            var drive = DriveInfo.GetDrives().Where(d => d.IsReady && path.StartsWith(d.RootDirectory.FullName))
                .OrderByDescending(d => d.RootDirectory.FullName.Length).First();
            return (int)(drive.AvailableFreeSpace / (1024 * 1024));
        }
    }
}
