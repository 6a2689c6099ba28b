// Stand-in for UnityEngine.Debug and its logger: Log/LogWarning to standard output, LogError/LogException to standard
// error, as Unity's console; Debug.logger.logEnabled = false silences them. Drawing calls do nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>
    /// Only logEnabled is offered; Unity's ILogger also has logging methods, a log handler and a
    /// log type filter.
    /// </summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger log = new Logger();
        public static ILogger logger => log;

        static string Text(object message) => message == null ? "Null" : message.ToString();
        static void Write(LogType type, string text)
        {
            if (!log.logEnabled) return;
            (type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error).WriteLine(text);
        }
        internal static void Reset() => log.logEnabled = true;

        public static void Log(object message) => Write(LogType.Log, Text(message));
        /// <summary>
        /// The context object is ignored; in Unity it marks the object that the console entry
        /// points to.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
