/*
 * Fetches live-ops messages for an account with a GET. Execute is overridden so that the
 * form-encoded session id and language become the URL's query string. A successful reply's
 * messages block is parsed with LiveOpsMessages.FromJson, broadcast through LiveOpsEvents and also
 * returned in the response. An error list is returned unchanged.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Controller
{
	public class GetLiveOpsMessagesCommand:BasePlatformCommand
	{
		public GetLiveOpsMessagesCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string HttpMethod( Event evt )
		{
			return GET_METHOD;
		}

		public override string GetPath( Event evt )
		{
			var getLiveOpsMessagesEvt = (GetLiveOpsMessagesEvent)evt;
			return string.Format( "v1/messages/{0}", getLiveOpsMessagesEvt.AccountId );
		}

		public override string GetRequestBody( Event evt )
		{
			var getLiveOpsMessagesEvt = (GetLiveOpsMessagesEvent)evt;
			var fieldsToSend = new Dictionary<string, string>();
			fieldsToSend.Add( "session_id", getLiveOpsMessagesEvt.SessionId );
			fieldsToSend.Add( "language", getLiveOpsMessagesEvt.Locale );
			return Utils.GetUrlEncodedString( fieldsToSend );
		}

		public override void Execute( Event evt )
		{
			// The URL is the base URL, the path and the encoded fields joined by "?", for example
			// {BaseUrl}v1/messages/A1?session_id=S&language=en, and ResponseHandler receives the
			// reply.
			context.RequestMaker.DoGetOnly( string.Format( "{0}{1}?{2}", context.BaseUrl, GetPath( evt ), GetRequestBody( evt ) ), ResponseHandler, GetRequestTimeoutTolerance(), GetRequestRetryTolerance() );
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			if( null != errors && errors.Count > 0 )
			{
				return new GetLiveOpsMessagesResponseEvent( errors );
			}
			else
			{
				// FromJson is called twice, once for the broadcast event and once for the returned
				// response.
				LiveOpsEvents.TriggerMessagesReceived( LiveOpsMessages.FromJson( responseData["messages"] ) );
				return new GetLiveOpsMessagesResponseEvent( LiveOpsMessages.FromJson( responseData["messages"] ) );
			}
		}
	}
}
