/*
 * Carries a parsed user ranking together with the request type it answers, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class UserRankingResponse : ResponseEvent
	{
		/// <summary>
		/// Written only through the protected RequestType setter and never read here, so callers
		/// cannot get the request type back from this event.
		/// </summary>
		private LeaderboardRequestType requestType;

		public UserRankingResponse(UserRanking userRanking, LeaderboardRequestType requestType) : 
			base(EventTypes.USER_RANKING_RESPONSE)
		{
			UserRanking = userRanking;
			RequestType = requestType;
		}
		public UserRankingResponse(List<KOTRError> errors) : base(EventTypes.USER_RANKING_RESPONSE, errors)
		{

		}

		public UserRanking UserRanking { get; protected set; }
		protected LeaderboardRequestType RequestType { set { requestType = value; } }
	}
}
