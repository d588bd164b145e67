/*
 * Collects static helpers for paths, casting, lists, strings, time, bool arrays, e-mail and URL
 * strings, int sequences, colours and file names. They join paths with the platform separator or
 * with '/', cast from object with a fallback, shuffle lists in place, and run light e-mail and URL
 * checks. They also build arithmetic int sequences, parse HTML colours with a transparent-black
 * fallback, and make file names from URLs by replacing disallowed characters. Each method works
 * only on its arguments.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GalvaRio
{
    public static class GalvaRioUtility
    {
        /// <summary>
        /// Later parts are trimmed and skipped when null or blank, and a part that starts with a
        /// root such as '/' makes Path.Combine replace everything built so far. For example, ("a",
        /// " b ", null, "c") gives a/b/c with the platform separator. A single-element array is
        /// returned untouched, even if that element is null.
        /// </summary>
        public static string PathCombiner(params string[] paths)
        {
            if (paths.Length == 0)
            {
                return string.Empty;
            }

            if (paths.Length == 1)
            {
                return paths[0];
            }

            // start with first path
            string comboPath = paths[0] ?? string.Empty;

            for (int i = 1; i < paths.Length; i++)
            {
                if (paths[i] == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(paths[i].Trim()))
                {
                    continue;
                }

                // combine each time
                comboPath = Path.Combine(comboPath, paths[i].Trim());
            }

            return comboPath;
        }

        /// <summary>
        /// Always uses '/' and strips leading and trailing slashes from every part, including the
        /// first, so a leading '/' is lost. For example, ("/Assets/", "UI/", "/x.png") gives
        /// "Assets/UI/x.png", while an empty middle part leaves a doubled slash, as in "a//b". A
        /// null part throws on Trim.
        /// </summary>
        public static string UnityPathCombiner(params string[] paths)
        {
            char unitySeperator = '/';

            if (paths.Length == 0)
            {
                return string.Empty;
            }

            if (paths.Length == 1)
            {
                return paths[0].Trim(unitySeperator);
            }

            // start with first path
            string comboPath = paths[0].Trim(unitySeperator);

            for (int i = 1; i < paths.Length; i++)
            {
                comboPath = comboPath + unitySeperator + paths[i].Trim(unitySeperator);
            }

            return comboPath;
        }

        /// <summary>
        /// From object helper
        /// </summary>
        public static T ObjectToT<T>(object sourceObj, T defaultValue)
        {
            // "is T" is false for null and for other types, and it does not convert numbers. For
            // example, ObjectToT<long>(5, -1) returns -1, because a boxed int is not a long.
            if (sourceObj == null)
            {
                return defaultValue;
            }
            else if (sourceObj is T)
            {
                return (T)sourceObj;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 亂數排序陣列
        /// </summary>
        /// <param name="targetList"></param>
        public static void RandomizeList(System.Collections.IList targetList)
        {
            // Shuffles with the Fisher–Yates method. Each position i swaps with a random index
            // from i to Count-1, and including i itself is what lets every ordering be equally
            // likely.
            System.Random _random = new System.Random();

            for (int i = 0; i < targetList.Count; i++)
            {
                //Prevent 0 - 1 overlap
                int randomIndex = _random.Next(i, targetList.Count);

                //Get temp value in i index
                var temp = targetList[i];

                //Random index value swap to i index
                targetList[i] = targetList[randomIndex];

                //Temp value swap to random index
                targetList[randomIndex] = temp;
            }
        }

        /// <summary>
        /// 將字串第一個字母轉成大寫
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string FirstLetterToUpper(string str)
        {
            // Null or empty input is returned as it is; the first character is upper-cased with
            // the current culture.
            if (string.IsNullOrEmpty(str))
                return str;

            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        /// <summary>
        /// 將毫秒時間轉換成秒數
        /// </summary>
        /// <param name="millis"></param>
        /// <returns></returns>
        public static float MillisecondToSecond(int millis)
        {
            // Multiplying by 1f makes the division happen in floats, so 1500 gives 1.5 instead of
            // the integer result 1.
            return (1f * millis) / 1000f;
        }

        /// <summary>
        /// 布林陣列是否全部為真
        /// </summary>
        /// <param name="boolArray"></param>
        /// <returns></returns>
        public static bool AreAllTrue(params bool[] boolArray)
        {
            // An empty array has no false element, so it returns true.
            foreach (bool b in boolArray)
            {
                if (!b)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Email 字串驗證
        /// </summary>
        /// <param name="emailStr"></param>
        /// <returns></returns>
        public static bool IsEmailStringValid(string emailStr)
        {
            if (string.IsNullOrEmpty(emailStr))
            {
                return false;
            }
            else if (emailStr.Contains("@") && emailStr.Contains("."))
            {
                string[] segmentArray = emailStr.Split('@');
                if (segmentArray.Length != 2)
                {
                    return false;
                }
                else
                {
                    if (segmentArray[0] == null || segmentArray[1] == null)
                    {
                        return false;
                    }
                    else if (string.IsNullOrEmpty(segmentArray[0]))
                    {
                        return false;
                    }
                    else if (segmentArray[1].Contains("."))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 驗證 url 字串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsUrlValid(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            url = url.Trim();
            if (url.Equals("0"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            else if (url.EndsWith("://"))
            {
                return false;
            }
            else if (url.Contains("://."))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create an int array of count items, starting at startInt and stepping by increment
        /// </summary>
        /// <param name="count"></param>
        /// <param name="startInt"></param>
        /// <param name="increment"></param>
        /// <returns></returns>
        public static int[] CreateIntArray(int count, int startInt = 0, int increment = 1)
        {
            // Builds an arithmetic sequence; a negative count throws OverflowException when the
            // array is created. For example, (4, 10, 5) gives [10, 15, 20, 25].
            int[] array = new int[count];

            for (int i = 0; i < count; i++)
            {
                array[i] = startInt + (i * increment);
            }

            return array;
        }

        /// <summary>
        /// Parses with Unity's ColorUtility, which accepts #RGB, #RRGGBB and similar forms and
        /// named colours. On failure it logs an error unless the input was null or empty, and it
        /// returns fully transparent black.
        /// </summary>
        public static Color ParseHtmlString(this string htmlStr)
        {
            Color color;
            bool colorTransformSuccess = ColorUtility.TryParseHtmlString(htmlStr, out color);
            if (!colorTransformSuccess)
            {
                if (!string.IsNullOrEmpty(htmlStr))
                {
                    Debug.LogErrorFormat("GalvaRioUtility.ParseHtmlString(): string cannot be parsed, str={0}", htmlStr);
                }
                color = new Color(0, 0, 0, 0);
            }

            return color;
        }

        /// <summary>
        /// Build a file name from the url, replacing disallowed characters with _
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetFileNameFromUrl(string url, bool useFullUrl = false)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            string fileName = useFullUrl ? url : Path.GetFileName(url);

            string restrictReg = useFullUrl ? @"[^0-9a-zA-Z_]+" : @"[^0-9a-zA-Z_.()-]+";

            //使用正則表達式取代不允許的字元為_
            return Regex.Replace(fileName, restrictReg, "_");
        }
    }
}
