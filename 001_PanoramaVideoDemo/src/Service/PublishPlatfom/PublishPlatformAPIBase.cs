/*
 * Defines the default publishing platform hooks: a start check that always passes, the localized
 * quit message, and whether a multi-back gesture exits the app. PublishPlatformAPIOculus inherits
 * all of these unchanged.
 */
using System;
using System.Text;
using UnityEngine;
using GalvaRio;
using Service.PublishPlatform;
using PanoramaVideoDemo.Service;

namespace PanoramaVideoDemo.Service.PublishPlatfom
{
    /// <summary>
    /// 這是平台現場確認遊戲是否可執行的檢查 Service API
    /// </summary>
    public class PublishPlatformAPIBase
    {
        public PublishPlatformAPIBase()
        {
        }
        
        /// <summary>
        /// App 執行須檢查的前置作業、連結是否已被確認.
        /// </summary>
        public virtual void PreStartDetection(MonoBehaviour context, Action<bool, string> callback, params string[] args)
        {
            // Reports success at once with an empty message; context and args are not used here.
            if (callback != null) { callback(true, string.Empty); }
        }
        
        public virtual string GetExitAppString()
        {
            return LocalizeReader.GetString("App_Quit_Notify");
        }

        /// <summary>
        /// Multi-Back 設定是否可擴展操作
        /// </summary>
        /// <returns><c>true</c>, if multi-back exits the app, <c>false</c> otherwise.</returns>
        public virtual bool MultiBackExitApp()
        {
            return false;
        }
    }

    public class PublishPlatformAPIOculus : PublishPlatformAPIBase
    {
        public PublishPlatformAPIOculus()
        {
        }
        
    }
}
