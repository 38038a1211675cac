/*
 * Carries the chest definitions returned for a GetChestsEvent back through event dispatch,
 * together with the event that triggered the request.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;

namespace Belvevik.Kotr.Context.Platform.Events
{
    public class GetChestsResponseEvent : Kotr.Context.Events.ResponseEvent
    {
        public List<ChestDefinition> Chests { get; private set; }
        public GetChestsEvent Trigger { get; private set; }

        public GetChestsResponseEvent(List<ChestDefinition> chests, GetChestsEvent triggerEvent) :
            base(EventTypes.GET_CHESTS_RESPONSE)
        {
            Chests = chests;
            Trigger = triggerEvent;
        }

        /// <summary>
        /// Error path: Chests is set to an empty list rather than left null, so consumers can
        /// iterate it without a null check.
        /// </summary>
        public GetChestsResponseEvent(List<KOTRError> errors, GetChestsEvent triggerEvent) :
            base(EventTypes.GET_CHESTS_RESPONSE, errors)
        {
            Chests = new List<ChestDefinition>();
            Trigger = triggerEvent;
        }
    }
}
