/*
 * Helpers shared by other modules, none of which keep state between calls. They convert between
 * horizontal and vertical field of view, turn JSON.NET values and strings into enums, bools,
 * vectors and media quality values, and cut a URL down to its root. Most parsers log an error or
 * warning and return a fallback on bad input, but some still throw, as noted on each method.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using PanoramaVideoDemo.Model;
using UnityEngine;

namespace PanoramaVideoDemo
{
    /// <summary>
    /// Some util function for other module
    /// </summary>
    public static class AppUtility
    {
        private static Dictionary<string, int> quality2ResolutionDict;

        /// <summary>
        /// Converts with the real projection formula hFOV = 2·atan(tan(vFOV/2)·aspect), not a
        /// linear scale. Example: 60° at the default 16:9 aspect gives tan 30° = 0.577 × 1.7778 =
        /// 1.026, atan = 45.75°, doubled 91.49°, returned as 91.
        /// </summary>
        public static int CalculateHorizontalFOV(int verticalFOV, float camAspect = 1.7778f)
        {
            float vRad = verticalFOV * Mathf.Deg2Rad;
            float hRad = 2.0f * Mathf.Atan(Mathf.Tan(vRad * 0.5f) * camAspect);
            float hFOV = hRad * Mathf.Rad2Deg;
            // The cast truncates rather than rounds, so a round trip loses degrees: 60 gives 91,
            // and 91 fed to CalculateVerticalFOV gives 59.57, which becomes 59.
            return (int)hFOV;
        }

        public static int CalculateVerticalFOV(int horizontalFOV, float camAspect = 1.7778f)
        {
            // Inverse of CalculateHorizontalFOV: divides the half-angle tangent by the aspect
            // instead of multiplying, then truncates the same way.
            return (int)(2.0f * Mathf.Atan(Mathf.Tan(horizontalFOV * Mathf.Deg2Rad * 0.5f) / camAspect) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// Jobject convert to C# object
        /// </summary>
        public static T JObjectToObject<T>(object source)
        {
            T result = default(T);
            // A source that already has type T is returned unchanged before any JSON handling.
            if (source is T)
            {
                return (T)source;
            }

            // JSON.NET reads integer values as long, so a requested int must be narrowed here. A
            // direct (T)source would fail because the boxed value is a long.
            if (typeof(T) == typeof(int) && source is long) //JSON.NET will fix int to long
            {
                return (T)(object)(int)(long)source;
            }
            else if (typeof(T).IsEnum)
            {
                //if source is string
                string sourceStr = source.ToString();
                // Enum.Parse here is case-sensitive and throws on names it does not know, unlike
                // ParseStringToEnum below.
                return (T)Enum.Parse(typeof(T), sourceStr);
            }
            else
            {
                // Anything else must be a JToken, or the cast throws. A null source reaches this
                // line as a null token, and the call then fails.
                result = ((JToken)source).ToObject<T>();
            }

            // Only reference or nullable targets can be null here, so a value-type T never logs.
            if (result == null)
            {
                Debug.LogError("AppUtility.JObjectToObject(): source can't be converted!");
            }

            return result;
        }

        /// <summary>
        /// string convert to Enum type, return default value if not exist
        /// </summary>
        public static T ParseStringToEnum<T>(this string targetStr, T defaultValue) where T : struct, IConvertible
        {
            if (targetStr == null || !typeof(T).IsEnum)
            {
                Debug.LogError("AppUtility.ParseStringToEnum(): string is null!! or T is not Enum");
                return defaultValue;
            }

            T result = defaultValue;
            try
            {
                // The third argument makes the match ignore case, so "RES4K" matches res4k.
                // Enum.Parse also accepts numeric strings.
                result = (T)Enum.Parse(typeof(T), targetStr, true);
            }
            catch
            {
                // Any parse failure keeps defaultValue and only logs.
                Debug.LogErrorFormat("AppUtility.ParseStringToEnum(): string is not defined in this Enum type. targetStr={0} type={1}", targetStr, typeof(T).Name);
            }            
            return result;
        }

        public static bool ParseStringToBool(string sourceStr, bool defaultValue)
        {
            bool ret = false;
            // TryParse accepts "true" or "false" in any case, with surrounding whitespace. Any
            // other text, including null, returns defaultValue.
            var success = Boolean.TryParse(sourceStr, out ret);
            if (success)
            {
                return ret;
            }

            return defaultValue;
        }

        /// <summary>
        /// return host part of URL
        /// </summary>
        public static String GetUrlRoot(string sourceUrl)
        {
            return new Uri(sourceUrl).GetLeftPart(UriPartial.Authority);
        }
        
        public static int GetMBIntFromFloat(float realSize)
        {
            // Truncates toward zero, then raises a zero result to 1 so a small size is never
            // reported as 0 MB. Example: 0.4 becomes 1, 2.9 becomes 2.
            int retInt = (int)(realSize);
            if (retInt == 0)
            {
                retInt = 1;
            }
            return retInt;
        }

        public static MediaQualityType ConvertMediaQualityType(MediaQualityType sourceQuality)
        {
            // Folds the four type_* values onto their res* counterparts. Any other value,
            // including values already in res* form, is returned as is.
            switch (sourceQuality)
            {
                case MediaQualityType.type_4K:
                    return MediaQualityType.res4k;
                case MediaQualityType.type_3k:
                    return MediaQualityType.res3k;
                case MediaQualityType.type_fullHD:
                    return MediaQualityType.resFullHD;
                case MediaQualityType.type_HD:
                    return MediaQualityType.resHD;

                default:
                    return sourceQuality;
            }
        }

        public static MediaQualityType ConvertStrToMediaQuality(string sourceStr, MediaQualityType defaultType)
        {
            if (sourceStr == null)
            {
                return defaultType;
            }

            // The match is exact and case-sensitive: only the listed spellings are accepted.
            // "fullhd" or "Type_4K" fall to the default branch.
            switch (sourceStr)
            {
                case "type_4k":
                case "type_4K":
                case "4K":
                case "4k":
                    return MediaQualityType.res4k;
                case "type_3k":
                case "type_3K":
                case "3K":
                case "3k":
                    return MediaQualityType.res3k;
                case "type_fullHD":
                case "fullHD":
                case "FullHD":
                    return MediaQualityType.resFullHD;
                case "type_HD":
                case "HD":
                case "hd":
                    return MediaQualityType.resHD;
                default:
                    Debug.LogWarningFormat("AppUtility.ConvertStrToMediaQuality() quality string not valid. string={0} using default={1}", sourceStr, defaultType);
                    return defaultType;
            }
        }
        
        public static Vector3 ParseVector3(string vStr)
        {
            // Expects exactly three comma-separated numbers, such as "1,2.5,-3". A wrong count
            // logs and returns Vector3.zero. float.Parse still throws on a part that is not a
            // number.
            string[] posStrs = vStr.Split(',');
            if (posStrs.Length != 3)
            {
                Debug.LogError("AppUtility.ParseVector3() target string split count is not 3 !!");
                return Vector3.zero;
            }
            return new Vector3(float.Parse(posStrs[0]), float.Parse(posStrs[1]), float.Parse(posStrs[2]));
        }

    }
}
