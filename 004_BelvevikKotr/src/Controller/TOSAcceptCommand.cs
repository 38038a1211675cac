/*
 * Posts a terms-of-service acceptance for the current account and, on success, records it locally
 * with SetTosAccepted under a key built from the account id.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public partial class TOSAcceptCommand : BasePlatformCommand
	{
		static readonly string TOS_ACCEPT_PATH_FORMAT = "v1/accounts/{0}/accept?session_id={1}";
		static readonly string TOS_ACCEPT_STRING_KEY = "tos-accept-{0}";

        public TOSAcceptCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey) 
		{
		}

        public override string GetPath(Event evt)
		{
			TOSAcceptRequest tosAcceptEvent = (TOSAcceptRequest) evt;
			return string.Format(TOS_ACCEPT_PATH_FORMAT, tosAcceptEvent.MasterId, tosAcceptEvent.MasterSessionId);
		}

        public override string HttpMethod(Event evt)
		{
			return POST_METHOD;
		}

        public override string GetRequestBody(Event evt)
		{
			TOSAcceptRequest tosEvent = (TOSAcceptRequest)evt;
			// The doubled braces are literal braces in string.Format, and AccountId is inserted
			// without quotes: account 42 yields {"user_id" : 42}.
			return string.Format("{{\"user_id\" : {0}}}", tosEvent.AccountId);
		}

	    protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new TOSAcceptResponse(errors);
			}
			else
			{
				TOSAcceptRequest request = (TOSAcceptRequest)trigger;
				// Acceptance is recorded only on success; for account 42 the key is tos-accept-42.
				SetTosAccepted(string.Format(TOS_ACCEPT_STRING_KEY, request.AccountId), true);
				return new TOSAcceptResponse();
			}
		}
			
		protected override bool IsJson()
		{
			return true;
		}
	}
}
