/*
 * Request event carrying the user account for a mobile master session. A null account is logged as
 * an error, but the event is still built with it.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateMasterSessionExEvent : Event
	{
		public CreateMasterSessionExEvent(UserAccount account) : base(EventTypes.CREATE_MOBILE_MASTER_SESSION_REQUEST)
		{
			Accountinfo = account;

			if (account == null)
			{
				Logger.LogCommand (LogLevel.ERROR, "CreateMasterSessionExEvent account is NULL but shouldn't");
			}
		}

		public UserAccount Accountinfo { get; protected set; }
	}
}
