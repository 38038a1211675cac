/*
 * Returns the live-ops messages grouped by topic, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;



namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetLiveOpsMessagesResponseEvent : ResponseEvent
	{
		public LiveOpsMessages Messages { get; protected set; }

		/// <summary>
		/// Messages stays null on this path, so readers should check Error before using it.
		/// </summary>
		public GetLiveOpsMessagesResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_LIVEOPS_MESSAGES_RESPONSE, errors)
		{
		}
		
		public GetLiveOpsMessagesResponseEvent(LiveOpsMessages messages):
			base(EventTypes.GET_LIVEOPS_MESSAGES_RESPONSE)

		{
			Messages = messages;
		}

	}
}
