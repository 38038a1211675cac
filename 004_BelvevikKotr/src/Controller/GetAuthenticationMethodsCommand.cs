/*
 * Fetches the authentication methods linked to a master account with a GET. The session id travels
 * in the query string, so the body is empty. AuthenticationFactory turns each entry of the reply's
 * sharding list into an AuthenticationMethod, using the entry's username and source. Error lists
 * pass straight through. A parse exception is logged with the reply's top-level keys and returned
 * as one error with code -2.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Controller
{
	public class GetAuthenticationMethodsCommand : BasePlatformCommand
	{
		public GetAuthenticationMethodsCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string GetPath( Event evt )
		{
			var authMethodsEvent = (GetAuthenticationMethodsEvent)evt;
			// Both ids come from the event's Accountinfo, giving for example
			// v1/accounts/M1/auth?session_id=S1; neither is URL-encoded here.
			return string.Format( "v1/accounts/{0}/auth?session_id={1}", authMethodsEvent.Accountinfo.MasterId, authMethodsEvent.Accountinfo.MasterSessionId );
		}

		public override string HttpMethod( Event evt )
		{
			return GET_METHOD;
		}

		public override string GetRequestBody( Event evt )
		{
			return string.Empty;
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			// Errors are checked first, so responseData is not parsed when any are present.
			if(null != errors && errors.Count > 0)
			{
				return new GetAuthenticationMethodsResponseEvent(errors);
			}
			else
			{
				try
				{
					List<AuthenticationMethod> authMethods = new List<AuthenticationMethod>();
					JsonNode shardings = responseData["sharding"];
					// An empty sharding list yields an empty but successful method list.
					foreach (JsonNode method in shardings.list)
					{
						authMethods.Add(AuthenticationFactory.CreateNewAuthenticationMethod(method["username"].str, method["source"].str));
					}
					return new GetAuthenticationMethodsResponseEvent(authMethods);
				}
				catch (System.Exception e)
				{
					string fields = string.Empty;
					if(responseData != null)
					{
						foreach(object key in responseData.keys)
						{
							fields += key.ToString() + ",";
						}
					}
					string message = string.Format("GetAuthenticationMethodsCommand:GetResponseEvent JSON parsing exception. Fields: {0} --- Exception: {1} ", fields, e.ToString());
					Logger.LogCommand( LogLevel.ERROR, message);
					KOTRError parseError = new KOTRError( -2, string.Empty, "UNABLE TO PARSE GET AUTHENTICATION METHODS");
					List<KOTRError> errorList = new List<KOTRError>(1);
					errorList.Add( parseError );
					ResponseEvent responseEvent = new GetAuthenticationMethodsResponseEvent( errorList );
					return responseEvent;
				}
			}
		}
		
	}
}
