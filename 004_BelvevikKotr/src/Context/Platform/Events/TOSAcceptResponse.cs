/*
 * Outcome of a terms-of-service acceptance post, with no payload; only the optional error list
 * tells failure from success.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class TOSAcceptResponse : ResponseEvent
	{
		public TOSAcceptResponse() : base(EventTypes.TOS_ACCEPT_RESPONSE)
		{
		}

		public TOSAcceptResponse(List<KOTRError> errors) : base(EventTypes.TOS_ACCEPT_RESPONSE, errors) 
		{
		}
	}
}
