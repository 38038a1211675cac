/*
 * Fetches a single live-ops message for an account over HTTP GET and passes the result on in two
 * ways. GetPath puts the account and message ids into the URL path, and GetRequestBody builds the
 * session id and language as URL-encoded pairs. Execute joins BaseUrl, path and those pairs into
 * one query URL and hands ResponseHandler to the request maker as the callback. GetResponseEvent
 * then fires a live-ops notification and also returns a response event.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetLiveOpsSingleMessageCommand : BasePlatformCommand
	{
		public GetLiveOpsSingleMessageCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetSingleLiveOpsMessageEvent getSingleLiveOpsMessageEvent = (GetSingleLiveOpsMessageEvent)evt;
			// For example, AccountId "a1" and MessageId "m7" give "v1/messages/a1/m7", which
			// Execute appends directly to BaseUrl.
			return string.Format("v1/messages/{0}/{1}", getSingleLiveOpsMessageEvent.AccountId, getSingleLiveOpsMessageEvent.MessageId);
		}
		public override string GetRequestBody(Event evt)
		{
			// For a GET these pairs are not sent as a body: Execute puts them after "?" as the
			// query string.
			GetSingleLiveOpsMessageEvent getSingleLiveOpsMessageEvent = (GetSingleLiveOpsMessageEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("session_id", getSingleLiveOpsMessageEvent.SessionId);
			dictionary.Add("language", getSingleLiveOpsMessageEvent.Locale);
			return Utils.GetUrlEncodedString(dictionary);
		}
		public override void Execute(Event evt)
		{
			// The URL is built as BaseUrl + path + "?" + encoded pairs, so BaseUrl must end where
			// a relative path can follow.
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetSingleLiveOpsMessageResponseEvent(errors);
			}
			// On success the message JSON is parsed once for the LiveOpsEvents notification and
			// again for the returned event, so listeners are notified before the response event
			// reaches its caller.
			LiveOpsEvents.TriggerSingleMessageReceived(Message.FromJson(responseData["message"]));
			return new GetSingleLiveOpsMessageResponseEvent(Message.FromJson(responseData["message"]));
		}
	}
}
