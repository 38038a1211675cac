/*
 * Asks for one account's standing on a set of leaderboard types. UserRankingCommand formats Id as
 * account_id and InstanceId as instance, and appends the level-match and filter parameters.
 */
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class UserRankingRequest : Event
	{

		public string Id { get; protected set; }
		public LeaderboardRequestType RequestType { get; protected set; }
		public int InstanceId { get; protected set; }
		/// <summary>
		/// This list is also handed to UserRanking.Parse when the response arrives, so the same
		/// list drives both the request path and parsing.
		/// </summary>
		public List<LeaderboardType> LeaderboardList { get; protected set; }
		public bool LimitToPlayerLevel { get; protected set; }
		public LeaderboardFilterType FilterType { get; protected set; }

		public UserRankingRequest(string id, LeaderboardRequestType type, int instanceId, List<LeaderboardType> leaderboardList, bool limitToPlayerLevel, LeaderboardFilterType filterType) : 
			base(EventTypes.USER_RANKING_REQUEST)
		{
			Id = id;
			RequestType = type;
			InstanceId = instanceId;
			LeaderboardList = leaderboardList;
			LimitToPlayerLevel = limitToPlayerLevel;
			FilterType = filterType;
		}
	}
}
