/*
 * Response to adding a sign-in method: one constructor passes only the event type to
 * ResponseEvent, the other also passes a list of KOTRError.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class AddAuthenticationMethodToMasterAccountResponseEvent : ResponseEvent
	{	
		public AddAuthenticationMethodToMasterAccountResponseEvent() : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE)
		{
		}

		public AddAuthenticationMethodToMasterAccountResponseEvent(List<KOTRError>  errors) : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, errors)
		{
		}
	}
}
