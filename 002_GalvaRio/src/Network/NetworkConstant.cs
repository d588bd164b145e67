/*
 * Names and paths shared by the network code: the cache folder under persistentDataPath, the
 * AssetBundle folder under streaming assets, and a platform-specific folder for imported files.
 */
using System.IO;
using UnityEngine;

namespace GalvaRio.Network
{
    public static class NetworkConstant
    {
        public const string NAME_FILE_CACHELIST = "CachedList.json";
        public const string NAME_FOLDER_CACHE = "ROCK_CACHE";
        public const string NAME_FOLDER_ASSETBUNDLE = "AssetBundles";

        public const string NAME_FILE_LOCAL_URL_DICT_JSON = "LocalProxyDict.json";

        /// <summary>
        /// Recomputed from persistentDataPath on each access.
        /// </summary>
        public static string PATH_CACHE
        {
            get
            {
                return GalvaRioUtility.PathCombiner(new string[] { UnityEngine.Application.persistentDataPath, NAME_FOLDER_CACHE });
            }
        }

        //import folder is platform dependant.
        public static string GetImportPath(string folderName)
        {
            // The editor uses a fixed development folder. Mobile platforms other than Android
            // return empty, which, used as importFolder, makes GetLocalURLFilePath return empty
            // for every URL. Other builds use the working directory.
            if (PlatformSpec.IsEditor())
            {
                return Path.Combine("D:\\Work\\PanoramaVideoUnityDemo\\FeatureTest",folderName);
            }
            else if (PlatformSpec.IsAndroid())
            {
                
                // Calls Environment.getExternalStorageDirectory().getPath() through raw JNI to get
                // the external storage root, then releases the two local references it obtained.
                AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
                System.IntPtr getExternalStorageDirectory = AndroidJNI.GetStaticMethodID(jc.GetRawClass(), "getExternalStorageDirectory", "()Ljava/io/File;");
                System.IntPtr jo = AndroidJNI.CallStaticObjectMethod(jc.GetRawClass(), getExternalStorageDirectory, new jvalue[0]);
                
                System.IntPtr getPath = AndroidJNI.GetMethodID(AndroidJNI.GetObjectClass(jo), "getPath", "()Ljava/lang/String;");
                System.IntPtr retVal = AndroidJNI.CallObjectMethod(jo, getPath, new jvalue[0]);
                
                string path = AndroidJNI.GetStringUTFChars(retVal);
                AndroidJNI.DeleteLocalRef(jo);
                AndroidJNI.DeleteLocalRef(retVal);
                
                return GalvaRioUtility.PathCombiner(new string[] { path, folderName });                
            }
            else if(PlatformSpec.IsMobilePlatform())
            {
                return string.Empty;
            }
            else
            {
                string path = Path.GetFullPath(".");
                path = Path.Combine(path,folderName);
                return path;
            }
        }

        public static string PATH_ASSETBUNDLE
        {
            get
            {
                return GalvaRioUtility.UnityPathCombiner(new string[] { UnityEngine.Application.streamingAssetsPath, NAME_FOLDER_ASSETBUNDLE });
            }
        }
        public const bool SETTING_TEXTURE_DEFAULTMIPMAP = true;
        public static bool SETTING_LOG_RESPONSE = false;

    }
}
