/*
 * Reads which push topics an account is subscribed to and wraps them for the response event.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class GetSubscribedTopicsCommand : BasePlatformCommand
	{
		static readonly string SUBSCRIBED_TOPICS_PATH_FORMAT = "v1/pushes/subscription?account_id={0}&session_id={1}";

		public GetSubscribedTopicsCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			GetSubscribedTopicsEvent topicsEvent = (GetSubscribedTopicsEvent)evt;
			return string.Format(SUBSCRIBED_TOPICS_PATH_FORMAT, topicsEvent.AccountId, topicsEvent.SessionId);
		}

		override public string GetRequestBody(Event evt)
		{
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetSubscribedTopicsResponseEvent(errors);
			}
			
			// The trigger must be the original GetSubscribedTopicsEvent, because the push device
			// id needed to read the reply is taken from it rather than from the response.
			GetSubscribedTopicsEvent topicsEvent = (GetSubscribedTopicsEvent)trigger;
			PushEngageTopics pushEngageTopics = new PushEngageTopics();
			// CopyFrom fills the topics from the device id and the reply, and the result goes to
			// the response as its MessageTopics.
			pushEngageTopics.CopyFrom(topicsEvent.PushDeviceId, responseData);
            
			return new GetSubscribedTopicsResponseEvent(pushEngageTopics);
		}
	}
}
