using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Items;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Platform
{
	/// <summary>
	/// The tournament with its results, and the reward chests sent with it. On error the chest
	/// list is empty.
	/// </summary>
	public class GetTournamentResultsResponseEvent : ResponseEvent
	{
		public Tournament Tournament { get; protected set; }
		public List<ChestDefinition> TournamentChests { get; protected set; }

		public GetTournamentResultsResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE, errors)
		{
			TournamentChests = new List<ChestDefinition>();
		}

		public GetTournamentResultsResponseEvent(Tournament tournament, List<ChestDefinition> tournamentChests) :
			base(EventTypes.GET_TOURNAMENT_RESULTS_RESPONSE)
		{
			Tournament = tournament;
			TournamentChests = tournamentChests;
		}
	}
}
