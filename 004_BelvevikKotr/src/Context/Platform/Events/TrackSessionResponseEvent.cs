/*
 * Outcome of session tracking with no payload; the parameterless constructor means success and the
 * other carries the collected errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class TrackSessionResponseEvent : ResponseEvent
	{
		public TrackSessionResponseEvent (List<KOTRError> errors) : base(EventTypes.TRACK_SESSION_RESPONSE, errors)
		{
		}

		public TrackSessionResponseEvent() : base(EventTypes.TRACK_SESSION_RESPONSE)
		{
		}
	}
}
