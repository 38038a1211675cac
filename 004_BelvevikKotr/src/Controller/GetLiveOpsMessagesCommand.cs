/*
 * Fetches all live-ops messages for an account and groups them by topic into a LiveOpsMessages
 * result.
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
	public class GetLiveOpsMessagesCommand : BasePlatformCommand
	{
		static readonly string LIVEOPS_PATH_FORMAT = "v1/liveops/messages?account_id={0}";

		public GetLiveOpsMessagesCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		
		
		public override string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			string path = "";
			GetLiveOpsMessagesEvent liveOpsEvent = (GetLiveOpsMessagesEvent)evt;
			// Session id and locale are appended without escaping: for account a1, session s9 and
			// locale en, the path is v1/liveops/messages?account_id=a1&session_id=s9&language=en.
			path = string.Format(LIVEOPS_PATH_FORMAT, liveOpsEvent.AccountId) + "&session_id=" +
			       liveOpsEvent.SessionId+ "&language=" + liveOpsEvent.Locale;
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
				return new GetLiveOpsMessagesResponseEvent(errors);
			}

			LiveOpsMessages messages = new LiveOpsMessages();
			
			// Each top-level key of the reply is treated as a topic whose value is a list of
			// message nodes; a topic with an empty list still gets a container, with no messages.
			foreach (var val in responseData)
			{
				var container = new TopicContainer();
				container.Topic = val.Key;

				List<JsonNode>.Enumerator msgIter = val.Value.GetEnumerator();


				while (msgIter.MoveNext())
				{

					var msg = new Message();
					// Each node is kept whole as MessageData; no fields are read here.
					msg.MessageData = msgIter.Current;
					
					container.Messages.Add(msg);
				}
			messages.TopicContainers.Add(container);
			}
		
			
			return new GetLiveOpsMessagesResponseEvent(messages);
		}
		
	}
}
