/*
 * Request event holding the master session and id, a token or a username and password, a source
 * and a language for adding a sign-in method to a master account; all values are fixed at
 * construction.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class AddAuthenticationMethodToMasterAccountEvent : Event
	{
		public string MasterId { get; private set; }

		public string MasterSessionId { get; private set; }

		public string Token { get; private set; }

		public string Username { get; private set; }

		public string Password { get; private set; }

		public string Source {get; private set;}

		public string Language {get; private set;}

		/// <summary>
		/// The session id comes before the master id here, the reverse of the property order, so
		/// positional callers must follow this sequence.
		/// </summary>
		public AddAuthenticationMethodToMasterAccountEvent(string masterSessionId, string masterId, string token, string username, string password, string source, string language) : base(EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST)
		{
			MasterSessionId = masterSessionId;
			MasterId = masterId;
			Token = token;
			Username = username;
			Password = password;
			Source = source;
			Language = language;
		}
	}
}
