// Stand-in for the Unity engine's Debug (not the real engine): log lines go to the console (stdout) and to Application's log callbacks.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_lock = new object();

        public static void Log(object message) { Write(LogType.Log, Text(message), Environment.StackTrace); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), Environment.StackTrace); }

        public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }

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
