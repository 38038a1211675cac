namespace Cymetec
{
    /// <summary>
    /// The platform's crash and error reporter (HockeyApp's part of the platform): it keeps the
    /// app ids and the Titan device token that errors are reported under. No HockeyApp endpoint
    /// is configured for this build, so reported errors go no further than the Unity log they
    /// came from.
    /// </summary>
    public static class ErrorReporter
    {
        private static CymetecPlatformConfig config;
        private static string titanDeviceToken;

        public static void Init(CymetecPlatformConfig sdkConfig, string deviceToken)
        {
            config = sdkConfig;
            titanDeviceToken = deviceToken;
        }

        public static void SetTitanDeviceToken(string token)
        {
            titanDeviceToken = token;
        }

        public static void ReportError(string hockeyAppId, string condition, string stackTrace, string type)
        {
        }
    }
}
