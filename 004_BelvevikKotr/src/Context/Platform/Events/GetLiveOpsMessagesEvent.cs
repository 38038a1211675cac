/*
 * Request for all live-ops messages of one account; GetLiveOpsMessagesCommand appends the session
 * id and locale, unescaped, to the query string as session_id and language.
 */
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;
using Event = Belvevik.RoboPuppy.Event;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetLiveOpsMessagesEvent: Event
	{
		public string AccountId { get; protected set; }
		public string SessionId { get; protected set; }
		public string Locale { get; protected set; }
		

		public GetLiveOpsMessagesEvent (string accountId, string sessionId, string locale) : 
			base (EventTypes.GET_LIVEOPS_MESSAGES_REQUEST)
		{
			AccountId = accountId;
			SessionId = sessionId;
			Locale = locale;

		}
	}
}
