using Belvevik.Lumberjack;
using System.Collections.Generic;

namespace Belvevik.Server.Core.Utils
{
	/// <summary>
	/// Convienence methods for logging to stdout with the given log levels. If filter for the current 
	/// log level is applied, the log call will be discarded so as not to effect application performance.
	/// </summary>
	public class LogUtils 
	{
		/// <summary>
		/// The logging configuration. Stores information on which LogLevels have been enabled and which to discard.
		/// </summary>
		internal static Dictionary<LogLevel, bool> LoggingConfig = new Dictionary<LogLevel, bool>();

		/// <summary>
		/// Logs the message with the passed in <code>LogLevel</code>. If the level is not currently being monitored as defined in the LoggingConfig, it will be not 
		/// output.
		/// </summary>
		public static void Log (LogLevel level, string formatString, params  object[] msgArgs)
		{
			// Formatting happens only for enabled levels, so a format/argument mismatch throws
			// only when that level is on.
			if (CanLog(level))
			{
				Logger.LogCommand(level, string.Format(formatString, msgArgs));
			}
		}

		public static void LogError (string formatString, params  object[] msgArgs)
		{
			LogUtils.Log(LogLevel.ERROR, formatString, msgArgs);
		}

		public static void LogWarning (string formatString, params  object[] msgArgs)
		{
			LogUtils.Log(LogLevel.WARN, formatString, msgArgs);
		}

		public static void LogInfo (string formatString, params  object[] msgArgs)
		{
			LogUtils.Log(LogLevel.INFO, formatString, msgArgs);
		}
	
		public static void LogDebug (string formatString, params  object[] msgArgs)
		{
			LogUtils.Log(LogLevel.DEBUG, formatString, msgArgs);
		}
        
		private static bool CanLog (LogLevel level)
		{
			// A level missing from LoggingConfig is off, so nothing is logged until levels are
			// set, as InitialiseAll does.
			if (LogUtils.LoggingConfig.ContainsKey(level))
			{
				return LogUtils.LoggingConfig[level];
			}
			return false;
		}
	}
}
