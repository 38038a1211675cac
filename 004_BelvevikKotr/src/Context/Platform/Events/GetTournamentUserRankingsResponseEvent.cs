/*
 * Carries the reply to a tournament user rankings request: the error constructor hands the errors
 * to ResponseEvent and leaves Rankings null, while the other builds a successful reply holding the
 * given rankings.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	/// <summary>
	/// Rankings is set only on success.
	/// </summary>
	public class GetTournamentUserRankingsResponseEvent : ResponseEvent
	{
		public TournamentRankings Rankings { get; protected set; }

		public GetTournamentUserRankingsResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE, errors)
		{
		}

		public GetTournamentUserRankingsResponseEvent(TournamentRankings rankings) :
			base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_RESPONSE)
		{
			Rankings = rankings;
		}
	}
}
