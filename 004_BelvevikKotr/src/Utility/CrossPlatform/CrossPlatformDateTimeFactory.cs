using System;
using System.Globalization;
using Belvevik.Server.System;

namespace Belvevik.Shared.Utility.CrossPlatform
{
	/// <summary>
	/// The real clock. Server timestamps are read and written as UTC in the invariant culture.
	/// </summary>
	public class CrossPlatformDateTimeFactory : IDateTimeFactory
	{
		public DateTime Parse(string s)
		{
			return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		public DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		public string LocalizedTimestamp(DateTime time)
		{
			return time.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
		}

		public string UtcTimestamp(DateTime time)
		{
			return time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}
	}
}
