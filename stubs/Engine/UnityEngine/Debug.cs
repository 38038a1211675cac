// Stand-in for the Unity engine's Debug (not the real engine): log lines go to the console (stdout) and to Application's log callbacks.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_lock = new object();

        public static void Log(object message) { Write(LogType.Log, Text(message), Environment.StackTrace); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), Environment.StackTrace); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed", Environment.StackTrace);
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Text(message), Environment.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void Break() { }

        public static bool isDebugBuild { get { return true; } }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static void Write(LogType type, string message, string stackTrace)
        {
            lock (s_lock)
            {
                string prefix = type == LogType.Log ? "" : type.ToString() + ": ";
                Console.Out.WriteLine(prefix + message);
                if (type == LogType.Exception) Console.Out.WriteLine(stackTrace);
                Console.Out.Flush();
            }
            Application.FireLog(message, stackTrace, type);
        }
    }
}
