using UnityEngine;

/// <summary>
/// 简单常量类，无大作用，只是让numberic constant有个命名与惯用parttern
/// </summary>
namespace PanoramaVideoDemo
{
    public static class AppConstant
    {
        public const int APP_MINIMAL_STORAGE_MB = 30;   //低于30MB的storage空间视为无存储空间

        //场景名称 Scene Names
        public const string SCENE_NAME_SPLASH = "03SplashSphere";
        public const string SCENE_NAME_PROJECT_LIBRARY = "05ProjectLibrary";
        public const string SCENE_NAME_PREPARE = "10Prepare";
        public const string SCENE_NAME_IMAGE = "20ImageScene";
        public const string SCENE_NAME_IMAGE_3D = "21ImageStereoScene";
        public const string SCENE_NAME_VIDEO = "30VideoScene";
        public const string SCENE_NAME_VIDEO_3D = "31VideoStereoScene";
        public const string SCENE_NAME_NATIVE = "40UnityNativeScene";



        //Sorting Layer string index, need to be aligned with TagManager configuration
        public const string SORTINGLAYER_DEFAULT = "Default";
        public const string SORTINGLAYER_BACKGROUND_MEDIA = "BackgroundMedia";

        //Import 设定，因为package format再unity editor存在问题，需要用这种非正规的方式存取数据
        public const string FOLDER_NAME_IMPORT = "Player360ImportData";

        //PresistanceData 存取位置 Persistence Data Folder and File
        public const string FOLDER_NAME_SCENEDATA = "SceneData";
        public const string FILE_NAME_SCENEDATA_UNFORMAT = "Scene_{0}_{1}.json";
        public const string FILE_NAME_SCENELIST = "SceneList.json";
        public const string FILE_NAME_SCENELIST_WITH_HUBNAME = "SceneList_{0}.json";
        public const string FILE_NAME_MEDIASOURCE_LIST = "MediaSourceList.json";
        public const string FILE_NAME_HUBLIST = "HubList.json";
        public const string FILE_NAME_SETTING = "UserSetting.json";
        public const string FILE_NAME_HUBSETTING = "HubSetting.json";
        public const string FILE_NAME_REGISTRY = "Registry.json";

        //URL 伺服器网址 subfix
        public const string URL_SUB_ROOTV5_RELEASE = "/api/v5/media";
        public const string URL_SUB_ROOTV5_DEBUG = "/api/v5/debug/media";
        public const string URL_SUB_DEVICE_REGISTRY = "/api/device";
        public const string URL_SUB_BUGREPORT = "/api/device/report";

        //画面品质等级
        public const int QUALITY_LEVEL_NOVR_LOW = 0;
        public const int QUALITY_LEVEL_NOVR_HIGH = 1;
        public const int QUALITY_LEVEL_VR_MOBILE_LOW = 2;
        public const int QUALITY_LEVEL_VR_MOBILE_HIGH = 3;
        public const int QUALITY_LEVEL_VR_DESKTOP = 4;

        //CameraDepth
        public const int CAMERA_DEPTH_NORMAL = 0;
        public const int CAMERA_DEPTH_LATER = 1;

        //input axis display point 有效范围 [-1~+1]
        public const int CAMERA_DEADZONE_DEGREE = 5;
        public const float INPUT_SCREEN_LIMIT_HORIZONTAL = 0.1f;    //-0.1f to 0.1f
        public const float INPUT_SCREEN_LIMIT_VERTICAL = 0.2f;      //-0.2f to 0.2f

        public const string VR_DEVICE_NONE = "None";                    //no VR
        public const string VR_DEVICE_CARDBOARD = "cardboard";          //Google cardboard
        public const string VR_DEVICE_DAYDREAM = "daydream";            //Google Daydream
        public const string VR_DEVICE_OCULUS = "Oculus";                //OCULUS device: Engine "Oculus", Platform "Oculus"
        public const string VR_DEVICE_STEAMVR = "OpenVR";               //PC HMD like Index or Rift or Vive: Engine "OpenVR", Platform "OculusPC" or "OpenVR"

        public const string VR_AUDIO_RIFT = "Rift Audio";
        public const string VR_AUDIO_HTCVIVE = "HTC VIVE USB Audio";

        //场景特殊功能 Feature Component Key, 需对照 HierarchyScene.cs: featureComponentKeys值
        public const string FEATURE_KEY_MENU = "SceneMenuManager";
        public const string FEATURE_KEY_TBEAUDIO = "SceneAudioFBPlayer";
        public const string FEATURE_KEY_MEDIAINTERACTIVE = "SceneMediaInteractive";
        public const string FEATURE_KEY_DYNAMICUI = "DynamicUIManager";
        public const string FEATURE_KEY_GOOGLEANALYTICS = "GoogleAnalytic";

        //FeatureAssetCollection的key
        public const string OBJECT_KEY_MENU_ITEM = "MenuCard";
        public const string OBJECT_KEY_MEDIAINTERACTIVE_PREFIX = "MediaInteractive_";

        //透过MediaInteractive title显示影片热点
        public const int HOTSPOT_VIDEO_SHOWTIME_BUFFER_LONG = 2000;
        public const int HOTSPOT_VIDEO_SHOWTIME_BUFFER_SHORT = 400;

        public const int UI_SIZE_MULTIPLY = 20;     //为了牵就图片size，UI element都屏以 个数*20 的格式scale Constant

        public static readonly Color COLOR_TRANSPARENT = new Color(0, 0, 0, 0);
    }
}// end namespace
