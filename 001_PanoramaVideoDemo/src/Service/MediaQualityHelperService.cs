/*
 * Picks which quality variant of a media source to download. resQualityOrder ranks the qualities
 * from raw down to resHD. Both the set intersection and the main media fallback search walk that
 * ranking, while hotspot media get a fixed quality by hotspot type.
 */
using PanoramaVideoDemo.MediaInteractive.Hotspot;
using PanoramaVideoDemo.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace PanoramaVideoDemo.Service
{
    public static class MediaQualityHelperService
    {
        /// <summary>
        /// Index 0 is the highest quality; a larger index means a lower quality.
        /// </summary>
        public readonly static List<MediaQualityType> resQualityOrder;

        static MediaQualityHelperService()
        {
            resQualityOrder = new List<MediaQualityType>();
            resQualityOrder.Add(MediaQualityType.raw);
            resQualityOrder.Add(MediaQualityType.res4k);
            resQualityOrder.Add(MediaQualityType.res3k);
            resQualityOrder.Add(MediaQualityType.res2k);
            resQualityOrder.Add(MediaQualityType.resFullHD);
            resQualityOrder.Add(MediaQualityType.resHD);
        }
                
        public static MediaQualityType GetResQualityIntersect(HashSet<MediaQualityType> qualityCol)
        {
            // Works on a copy, so the caller's set is unchanged, and returns the highest ranked
            // quality in the set; when none is ranked, FirstOrDefault gives the enum's default
            // value.
            HashSet<MediaQualityType> resQualities = new HashSet<MediaQualityType>(qualityCol);
            resQualities.IntersectWith(resQualityOrder);
            return resQualityOrder.FirstOrDefault(resQualities.Contains);
        }

        /// <summary>
        /// Gets the quality by hotspot type.
        /// for hotspot only
        /// </summary>
        /// <returns>The quality by hotspot type.</returns>
        /// <param name="hotspotType">The hotspot type.</param>
        /// <param name="size">the image size</param>
        /// <param name="distance">the distance</param>
        public static MediaQualityType GetQuality_Hotspot(HotspotType hotspotType, Vector2 size, float distance)
        {
            // Size and distance do not affect the result.
            switch (hotspotType)
            {
                case HotspotType.videoBox:
                    return MediaQualityType.resHD;
                case HotspotType.imageBox:
                    return MediaQualityType.resFullHD;
                default:
                    return MediaQualityType.raw;
            }
        }

        public static MediaQualityType GetQuality_MainMedia(MediaSourceData mediaSource, MediaQualityType maxQualiType)
        {
            //sprite資料仍會攜帶scene的影像類型，應修正為texture原生解析度.
            if (mediaSource.sourceType == MediaSourceType.image)
            {
                // For images, the caller's cap is replaced by one based on the device texture
                // limit: below 4096 pixels the cap is res2k, otherwise res4k.
                if (SystemInfo.maxTextureSize < 4096)
                {
                    //最高 2k
                    maxQualiType = MediaQualityType.res2k;
                }
                else
                {
                    maxQualiType = MediaQualityType.res4k;
                }
            }

            //若原始清單含有畫質的索引值，且連結不為空.
            if (mediaSource.urls.ContainsKey(maxQualiType) && !string.IsNullOrEmpty(mediaSource.urls[maxQualiType]))
            {
                return maxQualiType;
            }

            // If the cap is not in the ranking, IndexOf gives -1, so the downward search scans the
            // whole list from raw and the upward one is skipped.
            int maxQualiTypeIndex = resQualityOrder.IndexOf(maxQualiType);

            //去下層嘗試.
            for (int i = maxQualiTypeIndex + 1; i < resQualityOrder.Count; i++)
            {
                // Lower qualities are tried first, then the search climbs from the cap toward raw:
                // with a res4k cap and URLs only for resFullHD and raw, this returns resFullHD;
                // with only raw, the upward search returns raw.
                if (mediaSource.urls.ContainsKey(resQualityOrder[i]) && !string.IsNullOrEmpty(mediaSource.urls[resQualityOrder[i]]))
                {
                    return resQualityOrder[i];
                }
            }

            //去上層嘗試.
            for (int i = maxQualiTypeIndex; i >= 0; i--)
            {
                if (mediaSource.urls.ContainsKey(resQualityOrder[i]) && !string.IsNullOrEmpty(mediaSource.urls[resQualityOrder[i]]))
                {
                    return resQualityOrder[i];
                }
            }            

            // When no ranked quality has a non-empty URL, the result is raw with an error log.
            Debug.LogErrorFormat("MediaQualityHelperService.GetQuality_MainMedia() No suitable quality found! sourceId={0}, maxQualiType={1}", mediaSource.id, maxQualiType);
            return MediaQualityType.raw;
        }        
        
    }
}
