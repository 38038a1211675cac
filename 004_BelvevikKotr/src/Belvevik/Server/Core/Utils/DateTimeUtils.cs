using Belvevik.Server.Core.Utils;
using System;
using Belvevik.Server.Core;

namespace Belvevik.Server.Core.Utils
{
	/// <summary>
	/// Covers all functionality for converting back and forth from server and local times. These are necessary
	/// to take full advantage of the framework's assets.
	/// </summary>
	public sealed class DateTimeUtils 
	{
		/// <summary>
		/// Static, so all contexts in the process share one sync state. MinValue means never
		/// synced.
		/// </summary>
		private static DateTime _localTimeAtLastServerUpdate = DateTime.MinValue; 
		private static DateTime _serverTime = DateTime.MinValue;

		// Times
		public static readonly long MILLISECONDS_IN_HOUR = 60 * 60 * 1000;
		public static readonly long MILLISECONDS_IN_DAY = 24 * 60 * 60 * 1000;
		public static readonly long MILLISECONDS_IN_MINUTE = 60 * 1000;
		public static readonly long MILLISECONDS_IN_SECOND = 1000;

		/// <summary>
		/// Returns the latest updated server time. If the game server has not synced with the server as of yet, the minimum
		/// <code>DateTime</code> value available will be returned. It is up to the client to check against the value(s) for the correct
		/// check for having correctly synced.
		/// </summary>
		public static DateTime LatestServerTime
		{
			get { return _serverTime; }
		}

		/// <summary>
		/// The time that has passed between the local machine and the server at the last call to <code>UpdateServerTime()</code>.
		/// </summary>
		private static TimeSpan ServerTimeDelta
		{
			// Server clock minus local clock at the last sync. Server 12:00:05 with local 12:00:00
			// gives +5 s.
			get { return _serverTime - _localTimeAtLastServerUpdate; }
		}

		internal static void UpdateServerTime (DateTime serverTime, DateTime localTimeNow)
		{
			DateTimeUtils._serverTime = serverTime;
			DateTimeUtils._localTimeAtLastServerUpdate = localTimeNow;
		}

		/// <summary>
		/// Converts a server time to local machine time. This is done by subtracting the last known time difference
		/// between the two clocks from the supplied time value. Note: game server time must be obtained first by the
		/// client prior to initiating calls to this method.
		/// </summary>
		public static DateTime ServerToLocalTime (DateTime localTime)
		{
			// Throws until UpdateServerTime has been called with a server time other than
			// MinValue.
			if (DateTimeUtils._serverTime == DateTime.MinValue)
			{
				throw new Exception(" has not yet synced with server.");
			}
			// Server 12:10:05 with a +5 s delta gives local 12:10:00. Drift since the last sync is
			// not corrected.
			return localTime - DateTimeUtils.ServerTimeDelta;
		}
	}
}
