using UnityEngine;
using GalvaRio;
using PanoramaVideoDemo.Model;

namespace PanoramaVideoDemo
{
    //暂时性feature switch设定值
    //This class define steady or open-ended feature on/off status, overrided against default setting in AppManager
    public static class AppFeatureOption
    {
        public static class DefaultBehaviourOptions
        {
            public const int DEFAULT_CAMERA_FOV_HORIZONTAL = 100;    //The camera Field of View horizontal plane
            public const int DEFAULT_INPUT_GAZE_DELAYCLICK_MS = 2000;    //The time needed to hold for a interact using eye gaze
            public const MediaQualityType DEFAULT_STREAMING_QUALITY = MediaQualityType.resFullHD;    //The default media resolution, usually used when clicking a video or boot app with startAsStreaming
            public const float CAMERA_POINTER_DISTANCE = 5f;         //How far the camera pointer display in world coordinate

            public static bool FORCE_WATERMARK = false;

            //在低端手机 automatically disable cardboard stereo feature, to increase response speed or limited by load amount.
            public static bool DISABLE_VRVIEW_ON_LOWPHONE = false;

            //如果这选项为False, 进阶版会：1. 遵守API exploredCacheRetentionPolicy 2.有私下下载的短片跟高画素素材, 会依Registry里的设定清除.
            public static bool ALWAYS_CLEAR_CACHE = false;

            public static bool KEEP_CACHE_MENU_GRAPHIC
            {
                get { return !(PlatformSpec.IsApple() && PlatformSpec.IsMobilePlatform()); }
            }
            public static bool DELETE_SOURCE_ON_IMPORT
            {
                get { return UnityEngine.Application.isEditor ? false : true; }
            }
            public static bool NOSLEEP = true;
            public static bool ENABLE_LEGACYMENU = true;       //Legacy means Scene Menu system, but also act as master switch for all debugging menu like doubletap-menu.
            public static bool AUTOHIDE_CAMERA_POINTER_IN_STEREO_CONTENT = true;

            public static bool ENABLE_CAMERA_GAZE_VISUALPOINT = true;           //Master Visibility switch for main camera looking point
        }

        public static class LogOptions
        {
            public static bool DISABLE_LOG_ONDEMAND = false;        //警告, 只能ContentX App使用, trigger不要下载unity on demand并且debuglog尽量用console
            public static bool SAVEDATA_CONTENT = false;

            public static bool MEDIASOURCE_SELECTION_WARNING = false;
            public static bool SCENE_DELETE_DETAIL = false;

            public static string FILENAME_ENABLELOG = "EnableLog.txt";
        }

        public static class ExperimentFeatureOptions
        {
            //新导入的script属性，实验性且劣质，试试看的

            public const string KEY_ALTERNATEVIEWPARAM = "NewViewParam";
            public const string KEY_FACEBOOKCUBEMAP = "CubemapFB32";
            public const string KEY_EQUIRECT_180 = "EquiRect180";
            public const string KEY_EQUIRECT_180_3DLR = "EquiRect180_3DLR";

            public const string KEY_NATIVESCENE_OBJNAME = "MainObjName";
            public const string KEY_NATIVESCENE_INSPOS = "InstantiatePosition";

            //卡头式设定档跟测试
            public static bool ENABLE_CARDBOARD_PROFILE = false;
            public static bool SHOW_SETTING_IN_LIBRARY = true;

            public static bool MODIFY_HOTSPOT_DYNAMICPPU = true;
        }

        public static class ProgramTestFeatureOptions
        {
            public static bool USE_TEST_MOCKUP_API = false;
            public static bool ENABLE_ERROR_REPORT = true;
        }
    }
}// end namespace
