/*
 * Carries the push topics an account is subscribed to, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetSubscribedTopicsResponseEvent : ResponseEvent
	{
		/// <summary>
		/// Set only through the protected write-only property; nothing here reads it back, so the
		/// topics cannot be reached through this class's public members.
		/// </summary>
		private MessageTopics messageTopics;

		protected MessageTopics MessageTopics { set { messageTopics = value; } }


		public GetSubscribedTopicsResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_SUBSCRIBED_TOPICS_RESPONSE, errors)
		{
		}
		
		public GetSubscribedTopicsResponseEvent(MessageTopics messageTopics):
			base(EventTypes.GET_SUBSCRIBED_TOPICS_RESPONSE)

		{
			MessageTopics = messageTopics;
		}
	}
}
