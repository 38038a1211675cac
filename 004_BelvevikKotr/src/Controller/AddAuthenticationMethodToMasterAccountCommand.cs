/*
 * Posts a new login method, a username and password, to a master account on the platform. The path
 * carries the master id and, when one is given, a language query. The form body authenticates with
 * the master session id if present, otherwise with a token. The platform's reply body is ignored:
 * only the error list decides between the failure and success response events.
 */
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context.Events;


namespace Belvevik.Kotr.Controller
{
    public class AddAuthenticationMethodToMasterAccountCommand : BasePlatformCommand
    {
        public AddAuthenticationMethodToMasterAccountCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
        {

        }

        override public string GetPath(Event evt)
        {
            AddAuthenticationMethodToMasterAccountEvent addAuthEvent = (AddAuthenticationMethodToMasterAccountEvent)evt;
            // A null or empty Language drops the query entirely rather than sending an empty
            // language= value.
            if (string.IsNullOrEmpty(addAuthEvent.Language))
            {
                return string.Format("v1/accounts/{0}/auth", addAuthEvent.MasterId);
            }
            else
            {
                return string.Format("v1/accounts/{0}/auth?language={1}", addAuthEvent.MasterId, addAuthEvent.Language);
            }
        }

        override public string HttpMethod(Event evt) 
        {
            return POST_METHOD;
        }

        override public string GetRequestBody(Event evt)
        {
            AddAuthenticationMethodToMasterAccountEvent addAuthEvent = (AddAuthenticationMethodToMasterAccountEvent)evt;

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // Exactly one credential is sent: session_id is used whenever MasterSessionId is
            // non-empty, and token only as the fallback.
            if (string.IsNullOrEmpty(addAuthEvent.MasterSessionId))
            {
                parameters.Add("token", addAuthEvent.Token);
            }
            else
            {
                parameters.Add("session_id", addAuthEvent.MasterSessionId);
            }

            // ":" is a reserved character fo URL encoding. We're not sanitizing input from 
            // other places so just do it here for now.

            string username = addAuthEvent.Username.Replace(":", "");
            string password = addAuthEvent.Password;
            // Username has already lost every colon here, so a:b is sent as ab; Username must not
            // be null, because Replace is called on it.
            parameters.Add("username", username);
            parameters.Add("password", password);

            parameters.Add("source", addAuthEvent.Source);

            // The dictionary becomes a form-encoded body, matching the default non-JSON
            // Content-Type header.
            return Utils.GetUrlEncodedString(parameters);
        }

        /// <summary>
        /// The response data is not read; success carries no payload.
        /// </summary>
        override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
        {
            if (errors != null && errors.Count > 0)
            {
                return new AddAuthenticationMethodToMasterAccountResponseEvent(errors);
            }
            else
            {
                return new AddAuthenticationMethodToMasterAccountResponseEvent();
            }
        }
    }
}
