/*
 * Static hook for download statistics: handlers attach through OnWWWRequestEndedStats, and
 * TriggerOnWWWRequestEndedStats passes the byte, retry and timeout counts to each of them.
 */
using UnityEngine;
using Belvevik.Kotr.Model;


namespace Belvevik.Kotr.Events
{
	#region Stats Events

	public class Stats
	{
		public delegate void RequestStatsEvent( int bytesDownloaded, int retryCount, int timeOuts);

		private static RequestStatsEvent OnWWWRequestEndedStatsDelegate;

		public static event RequestStatsEvent OnWWWRequestEndedStats
		{
			add
			{
				OnWWWRequestEndedStatsDelegate += value;
			}
			remove
			{
				OnWWWRequestEndedStatsDelegate -= value;

			}
		}

		public static void TriggerOnWWWRequestEndedStats(int bytesDownloaded, int retryCount, int timeOuts)
		{
			// The field starts null and returns to null once every handler is removed, so this
			// check stops a trigger with no subscribers from throwing.
			if(OnWWWRequestEndedStatsDelegate != null)
			{
				OnWWWRequestEndedStatsDelegate(bytesDownloaded, retryCount, timeOuts);
			}
		}
	}

	#endregion
}
