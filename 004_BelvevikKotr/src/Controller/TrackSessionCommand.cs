/*
 * Reports a session start to the tracker endpoint as a small JSON event list.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class TrackSessionCommand : BasePlatformCommand
	{
		static readonly string SESSION_PATH_FORMAT = "v1/trackers/accounts?session_id={0}";

		public TrackSessionCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return POST_METHOD;
		}
	 
		override public string GetPath(Event evt)
		{
			TrackSessionEvent iaEvent = (TrackSessionEvent)evt;
			return string.Format(SESSION_PATH_FORMAT, iaEvent.MasterSessionId);
		}

		override public string GetRequestBody(Event evt)
		{
			TrackSessionEvent iaEvent = (TrackSessionEvent)evt;
			string strRequest = "{ \"l\":[{\"n\":\"SESSION_START\",\"d\":null}]}";
			if (!string.IsNullOrEmpty(iaEvent.GameSessionId))
			{
				// Splices the game session in after the opening brace: game session g1 gives {
				// "game_session_id":"g1", "l":[...]}, because Substring(1) drops only the first
				// character. The id is inserted without JSON escaping.
				strRequest = "{ \"game_session_id\":\"" + iaEvent.GameSessionId + "\","+ strRequest.Substring(1);
			}
			return strRequest;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new TrackSessionResponseEvent(errors);
			}
			return new TrackSessionResponseEvent();
		}
	}
}
