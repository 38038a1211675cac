/*
 * A request for tournament results, typed as GET_TOURNAMENT_RESULTS_REQUEST; the constructor sets
 * every value, and only subclasses can change them later.
 */
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Model.Platform
{
	/// <summary>
	/// Results of one tournament: Count entries from position Start of the given round.
	/// </summary>
	public class GetTournamentResultsEvent : Event
	{
		public string Id { get; protected set; }
		public int InstanceId { get; protected set; }
		public string UserId { get; protected set; }
		public int Round { get; protected set; }
		public int Start { get; protected set; }
		public int Count { get; protected set; }

		/// <summary>
		/// Each argument is stored as given, with no checks, so null ids or a zero count reach the
		/// request unchanged.
		/// </summary>
		public GetTournamentResultsEvent(string id, int instanceId, string userId, int round, int start, int count) :
			base(EventTypes.GET_TOURNAMENT_RESULTS_REQUEST)
		{
			Id = id;
			InstanceId = instanceId;
			UserId = userId;
			Round = round;
			Start = start;
			Count = count;
		}
	}
}
