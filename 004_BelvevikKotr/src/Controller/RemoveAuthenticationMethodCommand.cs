/*
 * Removes an authentication method from a master account by posting to the same auth path that
 * adding uses, with the method named in authtype.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Controller
{
	public class RemoveAuthenticationMethodCommand : BasePlatformCommand
	{
		public RemoveAuthenticationMethodCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string GetPath(Event evt)
		{
			RemoveAuthenticationMethodEvent removeEvent = (RemoveAuthenticationMethodEvent) evt;
			return string.Format("v1/accounts/{0}/auth", removeEvent.MasterId);
		}

		override public string HttpMethod(Event evt) 
		{
			return POST_METHOD;
		}

		override public string GetRequestBody(Event evt)
		{
			RemoveAuthenticationMethodEvent addAuthEvent = (RemoveAuthenticationMethodEvent)evt;

			Dictionary<string, string> parameters = new Dictionary<string, string>();

			// All three fields are always added, even when empty or null; how such values are
			// encoded is left to Utils.GetUrlEncodedString.
			parameters.Add("session_id", addAuthEvent.MasterSessionId);
			parameters.Add("username", addAuthEvent.UserName);
			parameters.Add("authtype", addAuthEvent.MethodToRemove);

			return Utils.GetUrlEncodedString(parameters);
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			// The reply body is ignored; only the collected errors decide between the two response
			// events.
			if (errors != null && errors.Count > 0)
			{
				return new RemoveAuthenticationMethodResponseEvent(errors);
			}
			else
			{
				return new RemoveAuthenticationMethodResponseEvent();
			}
		}
	}
}
