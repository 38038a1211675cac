/*
 * Abstracts parsing a DateTime from text, reading the current UTC time, and formatting timestamps.
 */
using System;

namespace Belvevik.Server.System
{
	public interface IDateTimeFactory
	{
		DateTime Parse(string s);
		
		DateTime UtcNow { get; }
		
		string LocalizedTimestamp(DateTime time);
		
		string UtcTimestamp(DateTime time);
	}
}
