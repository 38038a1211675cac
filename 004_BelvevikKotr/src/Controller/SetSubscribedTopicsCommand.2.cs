using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	/// <summary>
	/// Replaces the set of notification topics an account is subscribed to for one push device.
	/// GetPath puts the account id in the path. GetRequestBody joins the topics with commas and
	/// adds the session id and push device token as URL-encoded pairs. Execute POSTs that form body
	/// with headers chosen through IsJson. GetResponseEvent returns either the server errors or an
	/// empty success event.
	/// </summary>
	public class SetSubscribedTopicsCommand : BasePlatformCommand
	{
		public SetSubscribedTopicsCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.POST_METHOD;
		}
		public override string GetPath(Event evt)
		{
			SetSubscribedTopicsEvent setSubscribedTopicsEvent = (SetSubscribedTopicsEvent)evt;
			return string.Format("v1/notifications/{0}", setSubscribedTopicsEvent.AccountId);
		}
		public override string GetRequestBody(Event evt)
		{
			SetSubscribedTopicsEvent setSubscribedTopicsEvent = (SetSubscribedTopicsEvent)evt;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// Topics become one comma-separated value before encoding, e.g. ["news","events"]
			// becomes "news,events". An empty list gives an empty value rather than dropping the
			// key.
			dictionary.Add("topics", string.Join(",", setSubscribedTopicsEvent.Topics.ToArray()));
			dictionary.Add("session_id", setSubscribedTopicsEvent.SessionId);
			// The same PushDeviceId that GetSubscribedTopicsCommand sends as "push_device_id" is
			// sent here under "push_device_token".
			dictionary.Add("push_device_token", setSubscribedTopicsEvent.PushDeviceId);
			return Utils.GetUrlEncodedString(dictionary);
		}
		/// <summary>
		/// Execute below passes this false value to GetHeaders, so the request gets headers for a
		/// form-encoded body rather than a JSON one.
		/// </summary>
		protected override bool IsJson()
		{
			return false;
		}
		public override void Execute(Event evt)
		{
			// Unlike the GET commands, the encoded pairs go in the POST body, and the URL is just
			// BaseUrl plus path.
			this.context.RequestMaker.DoPost(this.context.BaseUrl + this.GetPath(evt), this.GetRequestBody(evt), base.GetHeaders(this.IsJson()), new ResponseHandlerDelegate(this.ResponseHandler), base.GetRequestTimeoutTolerance(), base.GetRequestRetryTolerance(), new object[0]);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new SetSubscribedTopicsResponseEvent(errors);
			}
			return new SetSubscribedTopicsResponseEvent();
		}
	}
}
