/*
 * Response listing a user's sign-in methods: the list is set on success and null when built from
 * errors. Error is overridden so that a first error with code 200 does not count, and FirstError
 * is read only when the base reports an error.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetAuthenticationMethodsResponseEvent : ResponseEvent
	{	
		public GetAuthenticationMethodsResponseEvent(List<AuthenticationMethod> authMethods) 
			: base(EventTypes.GET_AUTHENTICATION_METHODS_RESPONSE)
		{
			AuthenticationMethods = authMethods;
		}

		public GetAuthenticationMethodsResponseEvent(List<KOTRError>  errors) : base(EventTypes.GET_AUTHENTICATION_METHODS_RESPONSE, errors)
		{
			AuthenticationMethods = null;
		}

		public List<AuthenticationMethod> AuthenticationMethods { get; protected set; }

		// We need to ignore non fatal errors on TOS not accepted case
		public override bool Error { get { return base.Error && FirstError.Code != 200; } }			
	}
}
