/*
 * Holds the target publishing platform, and the hook implementation for it, as static properties
 * with private setters.
 */
using UnityEngine;
using Service.PublishPlatform;
using GalvaRio;
using PanoramaVideoDemo.Service.PublishPlatfom;

namespace PanoramaVideoDemo.Service
{
    public static class PublisherPlatformService
    {

        #region Property

        #region Target Platform Control
        
        /// <summary>
        /// 目標部署發行平台.
        /// </summary>
        public static PublishPlatformType publishType { get; private set; }

        #endregion
                
        #region Vendor Platform Implementation

        /// <summary>
        /// Gets the publish API.
        /// 定義 vendor 平台指向的實作方式.
        /// </summary>
        /// <value>The publish API.</value>
        public static PublishPlatformAPIBase publishApi { get; private set; }

        #endregion
        
        #endregion

        static PublisherPlatformService()
        {
            
            //先用固定類型，再把相關實作代入
            publishType = PublishPlatformType.GooglePlayStore;
            publishApi = new PublishPlatformAPIBase();
        }

    }



}
