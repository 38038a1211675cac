/*
 * Result of removing an authentication method. It carries no data, so success is simply the
 * absence of errors passed to the second constructor.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class RemoveAuthenticationMethodResponseEvent : ResponseEvent
	{
		public RemoveAuthenticationMethodResponseEvent() : 
			base(EventTypes.REMOVE_AUTHENTICATION_METHOD_RESPONSE)
		{
		}

		public RemoveAuthenticationMethodResponseEvent(List<KOTRError> errors) : base(EventTypes.REMOVE_AUTHENTICATION_METHOD_RESPONSE, errors) 
		{
		}
	}
}
