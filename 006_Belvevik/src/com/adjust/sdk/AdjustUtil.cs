using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustUtil
    {
        public enum AdjustEnvironment
        {
            Sandbox,
            Production
        };

        public enum LogLevel
        {
            /// <summary>
            /// Values start at 1, so the default value 0 matches no member.
            /// </summary>
            Verbose = 1, // integer value 1
            Debug,   // integer value 2
            Info,    // integer value 3
            Warn,    // integer value 4
            Error,   // integer value 5
            Assert   // integer value 6
        }
    }
}
