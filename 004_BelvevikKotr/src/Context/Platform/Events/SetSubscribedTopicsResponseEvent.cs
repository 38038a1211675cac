/*
 * Outcome of updating push topic subscriptions. It carries no data: the parameterless constructor
 * signals success and the other carries errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;


namespace Belvevik.Kotr.Context.Platform.Events
{
	public class SetSubscribedTopicsResponseEvent : ResponseEvent
	{
		public SetSubscribedTopicsResponseEvent(List<KOTRError> errors) :
			base(EventTypes.SET_SUBSCRIBED_TOPICS_RESPONSE, errors)
		{
		}
		
		public SetSubscribedTopicsResponseEvent() :
			base(EventTypes.SET_SUBSCRIBED_TOPICS_RESPONSE)
		{
		}
	}
}
