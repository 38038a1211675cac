/*
 * Response to a mobile master session request: it holds the account on success, and null when
 * built from errors. Error ignores a first error with code 200 and reads FirstError only when the
 * base already reports an error.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateMasterSessionExResponseEvent : ResponseEvent
	{	
		public CreateMasterSessionExResponseEvent(UserAccount accInfo) : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE)
		{
			AccountInfo = accInfo;
		}

		public CreateMasterSessionExResponseEvent(List<KOTRError>  errors) : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, errors)
		{
			AccountInfo = null;
		}

		public UserAccount AccountInfo { get; protected set; }

		// We need to ignore non fatal errors on TOS not accepted case
		public override bool Error { get { return base.Error && FirstError.Code != 200; } }
			
	}
}
