// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Debug: log lines go to the console and to Application's log events.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        LogType filterLogType { get; set; }
        bool logEnabled { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
    }

    public static class Debug
    {
        sealed class ConsoleLogger : ILogger
        {
            public LogType filterLogType { get; set; } = LogType.Log;
            public bool logEnabled { get; set; } = true;

            public bool IsLogTypeAllowed(LogType t)
            {
                return logEnabled && (t == LogType.Exception || (int)t <= (int)filterLogType);
            }

            public void Log(LogType t, object message)
            {
                if (IsLogTypeAllowed(t)) Write(t, message == null ? "Null" : message.ToString(), "");
            }
        }

        static readonly ILogger s_logger = new ConsoleLogger();
        static readonly object s_lock = new object();

        public static ILogger logger { get { return s_logger; } }

        /// <summary>A release player: debug-only paths stay off.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { s_logger.Log(LogType.Log, message); }
        /// <summary>
        /// The context argument is dropped here. Unity uses it to link the log entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) { s_logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_logger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { s_logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_logger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { s_logger.Log(LogType.Error, message); }

        public static void LogException(Exception exception)
        {
            if (s_logger.IsLogTypeAllowed(LogType.Exception))
                Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// This draws nothing here. In Unity it draws a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(LogType type, string text, string stackTrace)
        {
            lock (s_lock)
            {
                if (type == LogType.Log) Console.Out.WriteLine(text);
                else Console.Out.WriteLine(type + ": " + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
