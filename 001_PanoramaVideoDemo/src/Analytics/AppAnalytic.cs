/*
 * Analytics front of the app: records the screens the user opens. The analytics service behind it
 * (Google Analytics) is not rebuilt; an event is only written to the log, and only when both the
 * user's setting and the hub's setting enable analytics.
 */
using UnityEngine;

namespace PanoramaVideoDemo.Analytics
{
    public static class AppAnalytic
    {
        private static bool initialized = false;

        public static void Initialize()
        {
            initialized = true;
        }

        public static void LogScene(string sceneName)
        {
            if (initialized && IsEnabled())
                Debug.LogFormat("AppAnalytic.LogScene() scene={0}", sceneName);
        }

        private static bool IsEnabled()
        {
            var hubSetting = DataContainer.instance.hubSetting;
            return DataContainer.instance.userSettingData.enableGoogleAnalytic
                && hubSetting != null && hubSetting.defaultUserSettingData != null
                && hubSetting.defaultUserSettingData.enableGoogleAnalytic;
        }
    }
}
