// Stand-in of the Unity engine (UnityEngine): Debug (prints to the console, raises logMessageReceived for every log type) and LogType.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert between Error and Warning, so Warning, Log and Exception
    /// have different numbers here.
    /// </summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, string stackTrace = null)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log || type == LogType.Exception ? "" : type + ": ";
            Console.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
