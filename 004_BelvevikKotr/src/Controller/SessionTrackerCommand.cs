/*
 * Links a game session to a master session on the platform with a POST to the sessions path. Both
 * ids come from the TrackSessionEvent. The body is fixed text that does not depend on the event.
 * The reply carries no data: it yields either an error event or an empty success event.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class SessionTrackerCommand : BasePlatformCommand
	{
		public SessionTrackerCommand(BaseCommand.BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.POST_METHOD;
		}
		public override string GetRequestBody(Event evt)
		{
			// This constant is sent as the request body for every call, whatever the event holds.
			return "SessionTrackerCommand";
		}
		public override string GetPath(Event evt)
		{
			TrackSessionEvent trackSessionEvent = (TrackSessionEvent)evt;
			// Path order is master session first, then the game instance session, e.g.
			// "v1/sessions/ms1/instances/gs2".
			return string.Format("v1/sessions/{0}/instances/{1}", trackSessionEvent.MasterSessionId, trackSessionEvent.GameSessionId);
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new TrackSessionResponseEvent(errors);
			}
			return new TrackSessionResponseEvent();
		}
	}
}
