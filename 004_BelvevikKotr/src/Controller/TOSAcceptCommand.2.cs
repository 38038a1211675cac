/*
 * Records that an instance account has accepted the terms of service. It POSTs to a path built
 * from the master id and the instance account id, with the master session id as a URL-encoded
 * body. The reply carries no data, so GetResponseEvent returns either the server errors or an
 * empty success event.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class TOSAcceptCommand : BasePlatformCommand
	{
		public TOSAcceptCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string GetPath(Event evt)
		{
			TOSAcceptRequest tOSAcceptRequest = (TOSAcceptRequest)evt;
			// Master id comes first, then the instance account id, e.g.
			// "v1/accounts/m1/instance_accounts/a2/tos".
			return string.Format("v1/accounts/{0}/instance_accounts/{1}/tos", tOSAcceptRequest.MasterId, tOSAcceptRequest.AccountId);
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.POST_METHOD;
		}
		public override string GetRequestBody(Event evt)
		{
			TOSAcceptRequest tOSAcceptRequest = (TOSAcceptRequest)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// The master session id, not an instance session id, is what this endpoint receives as
			// "session_id".
			dictionary.Add("session_id", tOSAcceptRequest.MasterSessionId);
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new TOSAcceptResponse(errors);
			}
			return new TOSAcceptResponse();
		}
	}
}
