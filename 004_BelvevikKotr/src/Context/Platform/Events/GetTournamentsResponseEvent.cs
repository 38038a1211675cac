/*
 * Carries the reply to a get-tournaments request: built either from a list of errors, which go to
 * ResponseEvent and leave Tournaments null, or from the tournaments found.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Platform
{
	/// <summary>
	/// Tournaments is set only on success.
	/// </summary>
	public class GetTournamentsResponseEvent : ResponseEvent
	{
		public Tournaments Tournaments { get; protected set; }

		public GetTournamentsResponseEvent(List<KOTRError> errors) :
			base(EventTypes.GET_TOURNAMENTS_RESPONSE, errors)
		{
		}

		public GetTournamentsResponseEvent(Tournaments tournaments) :
			base(EventTypes.GET_TOURNAMENTS_RESPONSE)
		{
			Tournaments = tournaments;
		}
	}
}
