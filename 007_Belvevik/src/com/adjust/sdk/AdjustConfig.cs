using System;

namespace com.adjust.sdk
{
    /// <summary>
    /// Adjust log level of the outputted Console.Log output
    /// Enums of log level include 
    /// Verbose : 1
    /// Debug: 2,
    /// Info : 3,
    /// Warn : 4,
    /// Error : 5,
    /// Assert : 6,
    /// </summary>
    public enum AdjustLogLevel {
        /// <summary>
        /// Starts at 1, so 0 and default(AdjustLogLevel) match no member.
        /// </summary>
        Verbose = 1,
        Debug,
        Info,
        Warn,
        Error,
        Assert
    };

    /// <summary>
    /// Adjust Environment - info whether in sand box mode or production
    /// </summary>
    public enum AdjustEnvironment {
        /// <summary>
        /// Sandbox is 0, so an unset environment is Sandbox rather than Production.
        /// </summary>
        Sandbox,
        Production
    };
}
