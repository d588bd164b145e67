// Stand-in for the Unity engine: Debug, ILogger/Logger, LogType (stdout + Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; logEnabled = true; filterLogType = LogType.Log; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }
        public bool IsLogTypeAllowed(LogType t) => logEnabled && (t == LogType.Exception || filterLogType == LogType.Exception || t <= filterLogType);
        static string S(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : m.ToString();
        public void Log(LogType t, object message) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, null, "{0}", S(message)); }
        public void LogFormat(LogType t, string format, params object[] args) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, null, format, args); }
        public void LogFormat(LogType t, Object context, string format, params object[] args) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, context, format, args); }
        public void LogException(Exception e) { LogException(e, null); }
        public void LogException(Exception e, Object context) { if (logEnabled) logHandler.LogException(e, context); }
    }

    class ConsoleLogHandler : ILogHandler
    {
        static readonly object s_Lock = new object();
        public void LogFormat(LogType t, Object context, string format, params object[] args)
        {
            string msg;
            // A format string that string.Format rejects is logged as it stands here, whereas
            // Unity's log handler lets the FormatException propagate.
            try { msg = args == null || args.Length == 0 ? format : string.Format(format, args); } catch (FormatException) { msg = format; }
            Emit(msg, Environment.StackTrace, t);
        }
        public void LogException(Exception e, Object context) { Emit(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); }
        static void Emit(string msg, string stack, LogType t)
        {
            lock (s_Lock)
            {
                if (Debug.writeToConsole) Console.WriteLine(t == LogType.Log ? msg : t + ": " + msg);
                if (t == LogType.Exception && Debug.writeToConsole) Console.WriteLine(stack);
            }
            Application.RaiseLog(msg, stack, t);
        }
    }

    public static class Debug
    {
        static ILogger s_Logger = new Logger(new ConsoleLogHandler());
        /// <summary>Stand-in switch: echo log lines to stdout (default true).</summary>
        public static bool writeToConsole = true;
        public static ILogger unityLogger => s_Logger;
        internal static void ResetState() { s_Logger = new Logger(new ConsoleLogHandler()); }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, format, args); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, format, args); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Error, format, args); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception); }
        public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception, context); }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the ray as a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
    }
}
