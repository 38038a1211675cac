/*
 * Removes one authentication method from a master account by POSTing to a "delete" path. GetPath
 * builds that path from the master id, the method and a user name with its colons removed.
 * GetRequestBody sends the master session id as a URL-encoded pair. GetResponseEvent either passes
 * the errors on or returns an empty success event.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class RemoveAuthenticationMethodCommand : BasePlatformCommand
	{
		public RemoveAuthenticationMethodCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.POST_METHOD;
		}
		public override string GetPath(Event evt)
		{
			RemoveAuthenticationMethodEvent removeAuthenticationMethodEvent = (RemoveAuthenticationMethodEvent)evt;
			// Every colon is stripped from the user name before it goes into the path, e.g.
			// "abc:123" becomes "abc123". No other characters are altered or encoded.
			string str = removeAuthenticationMethodEvent.UserName.Replace(":", "");
			// The method's string form becomes a path segment, and the action is expressed by the
			// trailing "delete" together with POST rather than by an HTTP DELETE.
			return string.Format("v1/accounts/{0}/auth/{1}/{2}/delete", removeAuthenticationMethodEvent.MasterId, removeAuthenticationMethodEvent.MethodToRemove, str);
		}
		public override string GetRequestBody(Event evt)
		{
			RemoveAuthenticationMethodEvent removeAuthenticationMethodEvent = (RemoveAuthenticationMethodEvent)evt;
			// Capacity 1 matches the single pair added below.
			Dictionary<string, string> dictionary = new Dictionary<string, string>(1);
			dictionary.Add("session_id", removeAuthenticationMethodEvent.MasterSessionId);
			return Utils.GetUrlEncodedString(dictionary);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new RemoveAuthenticationMethodResponseEvent(errors);
			}
			// Success carries no data; callers can tell it apart from failure only by whether
			// errors are present.
			return new RemoveAuthenticationMethodResponseEvent();
		}
	}
}
