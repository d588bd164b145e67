/*
 * Decides at startup how much Unity logging stays on, per platform, from a flag file in the
 * persistent data folder, and offers a helper that prints a string dictionary as one log entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace PanoramaVideoDemo.Service
{
    public static class LogService
    {
        #region Logic

        public static void SetLogAvailability()
        {
            // Nothing changes unless on-demand log disabling is switched on in the feature
            // options.
            if (!AppFeatureOption.LogOptions.DISABLE_LOG_ONDEMAND) { return; }

            string filePath = Path.Combine(Application.persistentDataPath, AppFeatureOption.LogOptions.FILENAME_ENABLELOG);

            bool isExist = File.Exists(filePath);

            bool writeInFlag = false;
            if (isExist)
            {
                // The file must hold text that bool.Parse accepts, such as true or false; any
                // other content throws.
                writeInFlag = bool.Parse(File.ReadAllText(filePath));
            }
            
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                    
                    // In the editor, logs are cut only when the file exists and says false; the
                    // Windows player and Android cut them unless the file says true. Store
                    // installs on iPhone lose logging entirely, and other platforms are left
                    // untouched.
                    if (isExist && !writeInFlag)
                    {
                        SetLogToErrorOnly();
                    }

                    break;
                case RuntimePlatform.IPhonePlayer:
                    if (Application.installMode == ApplicationInstallMode.Store)
                    {
                        SetLogDisable();
                    }

                    break;
                case RuntimePlatform.WindowsPlayer:
                    if (!isExist || !writeInFlag)
                    {
                        SetLogToErrorOnly();
                    }

                    break;
                case RuntimePlatform.Android:
                    if (!isExist || !writeInFlag)
                    {
                        SetLogToErrorOnly();
                    }

                    break;
                default:
                    break;
            }

        }


        static void SetLogToErrorOnly()
        {
            // The notice is written before the filter is set, so it still appears; with the filter
            // at Assert, Log and Warning messages are dropped.
            Debug.Log("Log is filtered to assert or above. To show all the logs, please consult Developer.");        
            Debug.unityLogger.filterLogType = LogType.Assert;
        }

        static void SetLogDisable()
        {
            Debug.Log("Log is disabled. To show all the logs, please consult Developer.");
            Debug.unityLogger.logEnabled = false;
        }

        #endregion

        #region Util
        public static void PrintDictLog(string logHead, Dictionary<string, string> logOutputDict)
        {
            StringBuilder resultBuilder = new StringBuilder();
            foreach (var kvp in logOutputDict)
            {
                // Writes one line per entry, in the dictionary's enumeration order.
                resultBuilder.AppendFormat("{0} = {1} \r\n", kvp.Key, kvp.Value);
            }

            Debug.LogFormat("{0}: \r\n{1}", logHead, resultBuilder);
        }
        #endregion

    }
}
