// Stand-in for UnityEngine.Debug (the engine is not here): writes the log to stdout (errors to stderr), raises
// Application.logMessageReceived, and counts errors and exceptions so that the start and the tests can read them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every log call ends in Write, which counts errors, asserts and exceptions before it checks
    /// WriteToConsole. Silenced runs therefore still count them and still raise the log event.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Debug
    {
        /// Errors (LogError, failed asserts) logged since the last ResetCounts.
        public static int ErrorCount { get; private set; }
        /// Exceptions logged since the last ResetCounts (LogException, or thrown out of a message or coroutine).
        public static int ExceptionCount { get; private set; }
        /// Off: nothing is written, counts and events go on (tests use it to keep their output short).
        public static bool WriteToConsole { get; set; } = true;
        public static void ResetCounts() { ErrorCount = 0; ExceptionCount = 0; }

        /// <summary>
        /// Always true here, while in Unity it is false in a player built without the development
        /// option.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        internal static void Write(LogType type, string message, string stack = "")
        {
            if (type == LogType.Error || type == LogType.Assert) ErrorCount++;
            if (type == LogType.Exception) ExceptionCount++;
            if (WriteToConsole)
            {
                string line = (type == LogType.Log ? "" : type + ": ") + message;
                if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
                else Console.Error.WriteLine(line);
            }
            Application.RaiseLog(message, stack, type);
        }

        public static void Log(object message) { Write(LogType.Log, Convert.ToString(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); if (WriteToConsole) Console.Error.WriteLine(exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Convert.ToString(message)); }
        public static void Assert(bool condition, object message, Object context) { Assert(condition, message); }
        public static void Assert(bool condition, Object context) { Assert(condition); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }
        /// <summary>
        /// Empty here, while Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Empty here, while Unity pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}
