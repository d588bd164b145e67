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
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(LogType logType, string tag, object message);
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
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
        public void Log(LogType t, object message, Object context) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, context, "{0}", S(message)); }
        public void Log(LogType t, string tag, object message) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, null, "{0}: {1}", tag, S(message)); }
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(string tag, object message) { Log(LogType.Log, tag, message); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag, message); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag, message); }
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
        [Obsolete] public static ILogger logger => s_Logger;
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }
        internal static void ResetState() { s_Logger = new Logger(new ConsoleLogHandler()); }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { s_Logger.Log(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Log, format, args); }
        public static void LogFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Log, context, format, args); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_Logger.Log(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, format, args); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Warning, context, format, args); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_Logger.Log(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Error, format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { s_Logger.LogFormat(LogType.Error, context, format, args); }
        public static void LogException(Exception exception) { s_Logger.LogException(exception); }
        public static void LogException(Exception exception, Object context) { s_Logger.LogException(exception, context); }
        public static void LogAssertion(object message) { s_Logger.Log(LogType.Assert, message); }
        public static void LogAssertionFormat(string format, params object[] args) { s_Logger.LogFormat(LogType.Assert, format, args); }
        public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) s_Logger.Log(LogType.Assert, message, context); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) s_Logger.LogFormat(LogType.Assert, format, args); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
