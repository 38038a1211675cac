/*
 * Pairs a parsed leaderboard with the RequestType copied from the triggering LeaderboardsRequest.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class LeaderboardsResponse : ResponseEvent
	{
		public Leaderboard Leaderboard { get; protected set; }
		public LeaderboardRequestType RequestType { get; protected set; }

		public LeaderboardsResponse (Leaderboard leaderboard, LeaderboardRequestType type) : 
			base(EventTypes.LEADERBOARD_RESPONSE)
		{
			Leaderboard = leaderboard;
			RequestType = type;
		}

		/// <summary>
		/// Error path: Leaderboard stays null and RequestType keeps its default enum value.
		/// </summary>
		public LeaderboardsResponse(List<KOTRError> errors) : base(EventTypes.LEADERBOARD_RESPONSE, errors)
		{
		}
	}
}
