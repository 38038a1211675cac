// Stand-in for Google Play Games' plugin logger (not the real library): tagged messages to the Unity log, debug ones only when enabled.
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static bool DebugLogEnabled { get; set; }

        public static void d(string msg)
        {
            if (DebugLogEnabled)
            {
                Debug.Log(" [Play Games Plugin DLL] DEBUG: " + msg);
            }
        }

        public static void e(string msg)
        {
            Debug.LogWarning(" [Play Games Plugin DLL] ERROR: " + msg);
        }
    }
}
