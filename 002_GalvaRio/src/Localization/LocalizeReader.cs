/*
 * Gives the text of a key in the system language. The data is the TextAsset
 * Resources/Localization/LocalizationList, a JSON object of locale → (key → text):
 *   {"en-US": {"OK": "OK", "PrepareScene_DownloadFile_Size": "Size: {0} MB", ...}, "de-DE": {...}}
 * German systems read "de-DE", all others "en-US"; a key missing there falls back to "en-US" and
 * then to the key itself. {0}, {1} ... are filled from the arguments with string.Format.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using GalvaRio.Localization;

namespace GalvaRio
{
    public static class LocalizeReader
    {
        private static Dictionary<string, Dictionary<string, string>> localeTables;
        private static string language;

        public static string GetString(string key)
        {
            return GetString(key, null);
        }

        public static string GetString(string key, string[] args)
        {
            LoadTables();
            string text = Find(language, key) ?? Find(LocalizationConstant.English, key) ?? key;
            return (args == null || args.Length == 0) ? text : string.Format(text, args);
        }

        private static string Find(string locale, string key)
        {
            Dictionary<string, string> table;
            string text;
            if (key != null && localeTables.TryGetValue(locale, out table) && table != null && table.TryGetValue(key, out text))
            {
                return text;
            }
            return null;
        }

        /// <summary>
        /// Reads the data once; while it is missing every call tries again.
        /// </summary>
        private static void LoadTables()
        {
            if (localeTables != null && localeTables.Count > 0)
            { return; }

            language = Application.systemLanguage == SystemLanguage.German ? LocalizationConstant.German : LocalizationConstant.English;
            TextAsset asset = Resources.Load<TextAsset>(LocalizationConstant.LOCALIZATION_FOLDER + "/" + LocalizationConstant.LOCALIZATION_FILE_LIST);
            localeTables = asset == null ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.text);
            if (localeTables == null)
            {
                Debug.LogWarning("LocalizeReader: localization data not found, keys are shown.");
                localeTables = new Dictionary<string, Dictionary<string, string>>();
            }
        }
    }
}
