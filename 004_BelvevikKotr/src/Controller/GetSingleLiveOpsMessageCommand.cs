/*
 * Fetches one live-ops message by its id and wraps the whole reply as that message.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class GetSingleLiveOpsMessageCommand : BasePlatformCommand
	{
		static readonly string LIVEOPS_PATH_FORMAT = "v1/liveops/messages/{0}?account_id={1}";

		public GetSingleLiveOpsMessageCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		
		public override string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			string path = "";
			GetSingleLiveOpsMessageEvent singleLiveOpsEvent = (GetSingleLiveOpsMessageEvent)evt;
			// MessageId fills the path segment and AccountId the query, then session and language
			// are appended unescaped: message m1, account a1, session s9 and locale en give
			// v1/liveops/messages/m1?account_id=a1&session_id=s9&language=en.
			path = string.Format(LIVEOPS_PATH_FORMAT, singleLiveOpsEvent.MessageId, singleLiveOpsEvent.AccountId) + "&session_id=" +
			       singleLiveOpsEvent.SessionId + "&language=" + singleLiveOpsEvent.Locale;
			return path;
		}
		

		override public string GetRequestBody(Event evt)
		{
			return string.Empty;
		}
		

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{

			if (errors != null && errors.Count > 0)
			{
				return new GetSingleLiveOpsMessageResponseEvent(errors);
			}
			
			var message = new Message();
			// The whole response node becomes the message data, with no field checks.
			message.MessageData = responseData;

			return new GetSingleLiveOpsMessageResponseEvent(message);
		}
	}
}
