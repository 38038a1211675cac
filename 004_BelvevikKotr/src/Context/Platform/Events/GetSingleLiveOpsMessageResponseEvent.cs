/*
 * Wraps one live-ops message, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using System.Collections.Generic;



namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetSingleLiveOpsMessageResponseEvent : ResponseEvent
	{
		/// <summary>
		/// Written only through the protected setter; this class exposes no getter, so the message
		/// cannot be read back from outside it or its subclasses.
		/// </summary>
		private Message message;

		protected Message Message { set { message = value; } }

		public GetSingleLiveOpsMessageResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_SINGLE_LIVEOPS_MESSAGE_RESPONSE, errors)
		{
		}
		
		public GetSingleLiveOpsMessageResponseEvent(Message message):
			base(EventTypes.GET_SINGLE_LIVEOPS_MESSAGE_RESPONSE)

		{
			Message = message;
		}

	}
}
