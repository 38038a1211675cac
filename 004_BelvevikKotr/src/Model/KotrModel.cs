/*
 * Serializable achievement identifiers: AchievementSpec holds a Dev and a Live
 * AchievementPlatformSpec, each carrying one Android and one iOS string.
 */
using System;
using Belvevik.Server.Core.Utils;


namespace Belvevik.Kotr.Model { 
	[Serializable()]
	public class AchievementPlatformSpec
	{
		/// <summary>
		/// Both strings are stored as given, null included.
		/// </summary>
		public AchievementPlatformSpec(string android, string ios)
		{
			Android = android;
			Ios = ios;
		}
		
		public string Android { get; set; }
		public string Ios { get; set; }
	}
	
	[Serializable()]
	public class AchievementSpec
	{
		public AchievementSpec(AchievementPlatformSpec dev, AchievementPlatformSpec live)
		{
			this.Dev = dev;
			this.Live = live;
		}
		
		public AchievementPlatformSpec Dev { get; set; }
		public AchievementPlatformSpec Live { get; set; }
	}
}
