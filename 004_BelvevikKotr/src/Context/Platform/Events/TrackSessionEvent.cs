/*
 * Request to record a session start; TrackSessionCommand puts the master session in the query and
 * adds the game session to the JSON body when it is present.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class TrackSessionEvent : Event
	{
		public string MasterSessionId { get; protected set; }
		public string GameSessionId { get; protected set; }

		public TrackSessionEvent(string masterSessionId, string gameSessionId) :
			base(EventTypes.TRACK_SESSION_REQUEST)
		{
			MasterSessionId = masterSessionId;
			GameSessionId = gameSessionId;
		}
	}
}
