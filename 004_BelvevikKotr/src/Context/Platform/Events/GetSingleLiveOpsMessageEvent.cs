/*
 * Request for one live-ops message by id; GetSingleLiveOpsMessageCommand puts the id into the URL
 * path and the account, session and locale into the query string.
 */
using Belvevik.RoboPuppy;
using Event = Belvevik.RoboPuppy.Event;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetSingleLiveOpsMessageEvent : Event
	{
		public string AccountId { get; protected set; }
		public string SessionId { get; protected set; }
		public string Locale { get; protected set; }
		public string MessageId {get; protected set;}

		public GetSingleLiveOpsMessageEvent(string accountId, string sessionId, string locale, string messageId) :
			base (EventTypes.GET_SINGLE_LIVEOPS_MESSAGE_REQUEST)
		{

			AccountId = accountId;
			SessionId = sessionId;
			Locale = locale;
			MessageId = messageId;
		}
	}
}
