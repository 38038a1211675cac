/*
 * Opens an instance session under an existing master session. The master session id goes in the
 * path, and the account id and push device token are sent form-encoded. On success, the returned
 * instance_session_id is stored as GameSessionId on the context's RequestMaker, which is state
 * that outlives this command. Terms-of-service URLs in tos_url are copied into the response on
 * both the error and success paths. A parse failure is logged with the reply's top-level keys and
 * turned into a single error with code -2.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Utility;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Controller
{
	public class CreateInstanceSessionCommand : BasePlatformCommand
	{
		public CreateInstanceSessionCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string GetPath( Event evt )
		{
			var createInstanceSessionEvent = (CreateInstanceSessionEvent)evt;
			return string.Format( "v1/sessions/{0}/instances", createInstanceSessionEvent.MasterSessionId );
		}

		public override string HttpMethod( Event evt )
		{
			return POST_METHOD;
		}

		public override string GetRequestBody( Event evt )
		{
			var createInstanceSessionEvent = (CreateInstanceSessionEvent)evt;
			var fieldsToSend = new Dictionary<string, string>( 1 );
			fieldsToSend.Add( "account_id", createInstanceSessionEvent.AccountId );
			fieldsToSend.Add( "push_device_token", createInstanceSessionEvent.PushDeviceToken );
			return Utils.GetUrlEncodedString( fieldsToSend );
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{

			if( null != errors && errors.Count > 0 )
			{
				CreateInstanceSessionResponseEvent responseErrors = new CreateInstanceSessionResponseEvent( errors );
				// Even an error reply is checked for tos_url, so the URLs reach the caller
				// alongside the errors.
				if( responseData.HasField( "tos_url" ) )
				{
					responseErrors.TOSUrls = new List<string>();
					foreach( JsonNode url in responseData.GetField( "tos_url" ).list )
					{
						responseErrors.TOSUrls.Add( url.str );
					}
				}
				return responseErrors;
			}
			else
			{
				string sessionID = responseData["instance_session_id"].str;
				try
				{
					// The id is set before the response is built, so GameSessionId is already
					// updated if a later step in this block throws.
					context.RequestMaker.GameSessionId = sessionID;
					CreateInstanceSessionResponseEvent response = new CreateInstanceSessionResponseEvent( sessionID );
					if( responseData.HasField( "tos_url" ) )
					{
						response.TOSUrls = new List<string>();
						foreach( JsonNode url in responseData.GetField( "tos_url" ).list )
						{
							response.TOSUrls.Add( url.str );
						}
					}
					return response;
				}
				catch(System.Exception e)
				{
					string fields = string.Empty;
					if(responseData != null)
					{
						// Only key names are joined, for example "instance_session_id,tos_url,",
						// so no values appear in the log.
						foreach(object key in responseData.keys)
						{
							fields += key.ToString() + ",";
						}
					}
					Logger.LogCommand( LogLevel.ERROR, string.Format("CreateInstanceSessionCommand:GetResponseEvent JSON parsing. Fields: {0} Exception: {1}", fields, e.ToString()));
					KOTRError parseError = new KOTRError( -2, string.Empty, "CANNOT PARSE CREATE_INSTANCE SESSION RESPONSE");
					List<KOTRError> errorList = new List<KOTRError>(1);
					errorList.Add( parseError );
					return new CreateInstanceSessionResponseEvent( errorList );
				}
			}
		}
	}
}
