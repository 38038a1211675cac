/*
 * Request to replace the push topics an account subscribes to on one device;
 * SetSubscribedTopicsCommand sends the default topics plus Topics, with PushDeviceId, as form
 * fields.
 */
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class SetSubscribedTopicsEvent : Event
	{
		public string AccountId { get; protected set; }
		public string SessionId { get; protected set; }
		public string PushDeviceId { get; protected set; }
		public List<string> Topics  {get; protected set; }

		public SetSubscribedTopicsEvent(string accountId, string sessionId, string pushDeviceId, List<string> topics) :
			base(EventTypes.SET_SUBSCRIBED_TOPICS_REQUEST)
		{

			AccountId = accountId;
			SessionId = sessionId;
			PushDeviceId = pushDeviceId;
			Topics = topics;
		}
	}
}
