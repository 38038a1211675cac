using UnityEngine;
using GooglePlayGames.BasicApi;

#if UNITY_ANDROID
using GooglePlayGames.Android;
#endif

namespace GooglePlayGames
{
    /// <summary>
    /// Allows us to hide the creation of platform-specific implementations behind
    /// a single creation point.
    /// </summary>
    internal class PlayGamesClientFactory
    {

        /// <summary>
        /// Create the platform-specific implemenation of the common client API.
        /// </summary>
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            if (Application.isEditor)
            {
                return new DummyClient();
            }
            else
            {
#if (UNITY_ANDROID)
                return new AndroidClient();

#elif (UNITY_IPHONE)
                return new NativeClient();
#else
                // No implementation for this platform.  Provide
                // a no-op version.
                return new DummyClient();

#endif
            }
        }
    }

    public class PluginVersion
    {
        public const int VersionInt = 2306;
        public const string VersionString = "0.9.02";
        public const long MinGmsCoreVersionCode = 4452000L;
    }
}
