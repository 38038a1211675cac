using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.Platform;


namespace Belvevik.Kotr.Controller
{
	/// <summary>
	/// Replaces a device's push topics with the defaults plus the requested topics, all in one
	/// POST.
	/// </summary>
	public class SetSubscribedTopicsCommand : BasePlatformCommand
	{
		static readonly string SUBSCRIBED_TOPICS_PATH_FORMAT = "v1/pushes/subscription?account_id={0}&session_id={1}";

		public SetSubscribedTopicsCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		
		override public string HttpMethod(Event evt)
		{
			return POST_METHOD;
		}

		override public string GetPath(Event evt)
		{
			SetSubscribedTopicsEvent topicsEvent = (SetSubscribedTopicsEvent)evt;
			return string.Format(SUBSCRIBED_TOPICS_PATH_FORMAT, topicsEvent.AccountId, topicsEvent.SessionId);
		}

		override public string GetRequestBody(Event evt)
		{
			SetSubscribedTopicsEvent topicsEvent = (SetSubscribedTopicsEvent)evt;

			Dictionary<string, string> parameters = new Dictionary<string, string>();

			//this is done because the format for adding is the same one being used for removing and the route
			//is the same.  To simplify the code and reduce the amount of functions required to pass all topics
			//to be deleted, all topics are cleared out before adding the updated topics list.
			for(int i = 0; i < PushEngageTopics.DefaultTopics.Count; i++)
			{
				parameters.Add("topics[" +  i + "]", PushEngageTopics.DefaultTopics[i]);
			}

			for(int i = 0; i < topicsEvent.Topics.Count; i++)
			{
				string parameter = "topics[" +  i + "]";
				// A clash moves the topic to the next free index. For example, with two defaults,
				// topic 0 goes to index 2; a duplicate topic value is sent twice.
				if (parameters.ContainsKey(parameter))
				{
					parameter = "topics[" +  (parameters.Count) + "]";
				}
				parameters.Add(parameter, topicsEvent.Topics[i]);
			}
			// The device ID is added after the topics.
			parameters.Add("push_device_id", topicsEvent.PushDeviceId);

			return Utils.GetUrlEncodedString(parameters);
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new SetSubscribedTopicsResponseEvent(errors);
			}

			return new SetSubscribedTopicsResponseEvent();
		}
	}
}
