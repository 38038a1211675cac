/*
 * Response to opening an instance session: it carries the game session id on success or the errors
 * otherwise. Error treats a first error with code 200 as no error, and the && means FirstError is
 * read only when the base reports an error.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateInstanceSessionResponseEvent : ResponseEvent
	{	
		public CreateInstanceSessionResponseEvent( string gameSessionId)
			: base(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE)
		{
			GameSessionId = gameSessionId;
		}

		public CreateInstanceSessionResponseEvent( List<KOTRError>  errors)
			: base(EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, errors)
		{
		}

		public string GameSessionId { get; protected set; }

		// We need to ignore non fatal errors on TOS not accepted case
		public override bool Error { get { return base.Error && FirstError.Code != 200; } }
			
		/// <summary>
		/// Neither constructor sets this; it stays null until a caller assigns it.
		/// </summary>
		public List<string> TOSUrls { get; set; }
	}
}
