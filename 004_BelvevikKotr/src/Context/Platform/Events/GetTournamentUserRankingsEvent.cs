/*
 * Request for the tournament rankings of a list of users in one round.
 */
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetTournamentUserRankingsEvent : Event
	{
		/// <summary>
		/// instanceId and userId are stored through write-only protected setters, so only Id, Users
		/// and Round can be read from the event.
		/// </summary>
		private int instanceId;
		private string userId;

		public string Id  { get; protected set; }
		public List<string> Users { get; protected set; }
		protected int InstanceId { set { instanceId = value; } }
		protected string UserId { set { userId = value; } }
		public int Round { get; protected set; }

		public GetTournamentUserRankingsEvent(string id, List<string> users, int instanceId, string userId, int round) : 
			base(EventTypes.GET_TOURNAMENT_USER_RANKINGS_REQUEST)
		{
			Id = id;
			UserId = userId;
			Users = users;
			InstanceId = instanceId;
			Round = round;
		}
	}
}
