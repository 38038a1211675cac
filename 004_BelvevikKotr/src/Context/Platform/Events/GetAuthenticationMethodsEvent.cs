/*
 * Request event carrying the user account whose sign-in methods are asked for. A null account is
 * logged as an error, but the event is still built.
 */
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Platform;


namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetAuthenticationMethodsEvent : Event
	{
		public GetAuthenticationMethodsEvent(UserAccount account) : base(EventTypes.GET_AUTHENTICATION_METHODS_REQUEST)
		{
			Accountinfo = account;

			if (account == null)
			{
				Logger.LogCommand (LogLevel.ERROR, "GetAuthenticationMethodsEvent account is NULL but shouldn't");
			}
		}

		public UserAccount Accountinfo { get; protected set; }
	}
}
