/*
 * Requests chest definitions for an instance and parses them with ParseCHestDefinition. GetPath
 * stores the event's SessionId in a field that GetResponseEvent reads later, so the path must be
 * built before the reply is handled, and the field holds the value from the most recent GetPath
 * call.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Controller.Platform
{
    public partial class GetChestsCommand : BasePlatformCommand
    {
        static readonly string CHEST_PATH_FORMAT = "v1/items/chests/{0}/{1}?compact=true&language={2}";
        private string sessionId;

        public GetChestsCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
        {
        }

        override public string HttpMethod(Event evt)
        {
            return "GET";
        }

        override public string GetPath(Event evt)
        {
            GetChestsEvent chestEvent = (GetChestsEvent) evt;
            // Kept for parsing only; SessionId is not part of the URL.
            sessionId = chestEvent.SessionId;
            return string.Format(CHEST_PATH_FORMAT, chestEvent.InstanceId, chestEvent.InstanceSessionId, chestEvent.Language);
        }

        override public string GetRequestBody(Event evt)
        {
            return string.Empty;
        }

        protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
        {
            if (errors != null && errors.Count > 0)
            {
                // The triggering event is attached to both results, which lets listeners match the
                // reply to its request.
                return new GetChestsResponseEvent(errors, (GetChestsEvent) trigger);
            }

            List<ChestDefinition> chests = ParseCHestDefinition(responseData, sessionId);

            return new GetChestsResponseEvent(chests, (GetChestsEvent) trigger);
        }
    }
}
