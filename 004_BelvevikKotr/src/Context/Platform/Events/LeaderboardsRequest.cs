/*
 * Describes one leaderboard range query: which types, which page (Start, Count), the filter and
 * level limits, and an optional realm. LeaderboardsCommand turns it into a GET path and uses the
 * realm URL when RealmId is non-empty; RequestType is copied onto the response.
 */
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class LeaderboardsRequest : Event
	{
		public string AccountId { get; protected set; }
		public int InstanceId { get; protected set; }
		public LeaderboardFilterType FilterType { get; protected set; }
		public List<LeaderboardType> LeaderboardTypeList { get; protected set; }
		public LeaderboardRequestType RequestType { get; protected set; }
		public int Start { get; protected set; }
		public int Count { get; protected set; }
		public bool LimitToPlayerLevel { get; protected set; }
		/// <summary>
		/// Null or empty selects the instance-based path; otherwise InstanceId is left out of the
		/// URL.
		/// </summary>
		public string RealmId { get; protected set; }

		public LeaderboardsRequest(List<LeaderboardType> typeList, LeaderboardRequestType requestType, string accountId, int instanceId, LeaderboardFilterType filterType, int start, int count, bool limitToPlayerLevel, string realmId) :
			base(EventTypes.LEADERBOARD_REQUEST)
		{
			LeaderboardTypeList = typeList;
			RequestType = requestType;
			AccountId = accountId;
			InstanceId = instanceId;
			FilterType = filterType;
			Start = start;
			Count = count;
			LimitToPlayerLevel = limitToPlayerLevel;
			RealmId = realmId;
		}
	}
}
