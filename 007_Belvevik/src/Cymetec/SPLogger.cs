using UnityEngine;

namespace Cymetec
{
    public static class SPLogger
    {
        /// <summary>
        /// Messages go to the Unity log only when the SDK is not in production mode. Null or empty
        /// messages are always dropped.
        /// </summary>
        public static void Log(string msg)
        {
            // Check the CymetecPlatform for the current server value for release mode. (Could be internal, qa, dev, live, etc.)
            if (!CymetecPlatform.Instance.SDKConfig.ProductionMode &&
                !string.IsNullOrEmpty(msg))
            {
                Debug.Log(msg);
            }
        }

        public static void LogWarning(string msg)
        {
            // Check the CymetecPlatform for the current server value for release mode. (Could be internal, qa, dev, live, etc.)
            if (!CymetecPlatform.Instance.SDKConfig.ProductionMode &&
                !string.IsNullOrEmpty(msg))
            {
                Debug.Log(msg);
            }
        }

        /// <summary>
        /// Errors are logged in every mode. Only null or empty messages are skipped.
        /// </summary>
        public static void LogError(string msg)
        {
            // Always log errors no matter the CymetecPlatform.Instance.SDKConfig.ProductionMode value.
            if (!string.IsNullOrEmpty(msg))
            {
                Debug.Log(msg);
            }
        }
    }
}
