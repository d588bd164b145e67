/*
 * Loads a Sprite from a URL into a UI Image. The load is direct when caching is off or storage is
 * missing, and goes through CacheManager otherwise; ClearContent leaves the Image empty and
 * transparent.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
namespace GalvaRio.Network
{
    public class StreamerUIImage : ContentStreamerBaseComponent
    {
        [SerializeField]
        private Image targetImage;

        public void StartRetrieveImage( string newUrl, 
            Action successCallback, Action<string> failCallback, Dictionary<string, object> param = null)
        {
            SetInitialParameter(newUrl, successCallback, failCallback);

            if(noCache || !PlatformSpec.hasLocalStorage)
            {
                DataLoader.Create<Sprite>(url, SetImage, failCallback,true,param);
            }
            else
            {
                // The cached path reports failure through OnFail, while the direct path hands
                // failCallback to DataLoader as is.
                CacheManager.RetrieveUnityObjAsync<Sprite>(url,useContext == null ? this : useContext,
                SetImage,OnFail,param);
            }
        }

        private void SetImage(Sprite sprite)
        {
            // Color is reset to white because ClearContent leaves it fully transparent.
            targetImage.color = Color.white;
            targetImage.sprite = sprite;

            OnSuccess();
        }

        public override void ClearContent()
        {
            targetImage.sprite = null;
            targetImage.color = new Color(0f,0f,0f,0f);
        }
    }

}
