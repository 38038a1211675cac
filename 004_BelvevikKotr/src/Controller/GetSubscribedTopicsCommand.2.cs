/*
 * Reads which notification topics an account is subscribed to for one push device. GetPath puts
 * the account id in the path, and GetRequestBody builds the session id and push device id as
 * URL-encoded pairs. Execute appends those pairs as a query string and sends a GET with
 * ResponseHandler as the callback. GetResponseEvent turns the "topics" node into a MessageTopics
 * value, or passes server errors through unchanged.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class GetSubscribedTopicsCommand : BasePlatformCommand
	{
		public GetSubscribedTopicsCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetSubscribedTopicsEvent getSubscribedTopicsEvent = (GetSubscribedTopicsEvent)evt;
			return string.Format("v1/notifications/{0}", getSubscribedTopicsEvent.AccountId);
		}
		public override string GetRequestBody(Event evt)
		{
			GetSubscribedTopicsEvent getSubscribedTopicsEvent = (GetSubscribedTopicsEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// The parameter name here is "push_device_id", while SetSubscribedTopicsCommand sends
			// the same PushDeviceId under "push_device_token"; keep each name as it is, since each
			// one matches its own endpoint.
			dictionary.Add("session_id", getSubscribedTopicsEvent.SessionId);
			dictionary.Add("push_device_id", getSubscribedTopicsEvent.PushDeviceId);
			return Utils.GetUrlEncodedString(dictionary);
		}
		/// <summary>
		/// Execute in this class does not pass this flag to the request maker, which sends no
		/// headers for the GET.
		/// </summary>
		protected override bool IsJson()
		{
			return false;
		}
		public override void Execute(Event evt)
		{
			// The path and the query are joined with "?", e.g. BaseUrl + "v1/notifications/a1" +
			// "?" + "session_id=…&push_device_id=…".
			this.context.RequestMaker.DoGetOnly(string.Format("{0}{1}?{2}", this.context.BaseUrl, this.GetPath(evt), this.GetRequestBody(evt)), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), false, new object[0]);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetSubscribedTopicsResponseEvent(errors);
			}
			// A successful reply must hold a "topics" node, since it is read without a HasField
			// check.
			return new GetSubscribedTopicsResponseEvent(MessageTopics.FromJson(responseData["topics"]));
		}
	}
}
