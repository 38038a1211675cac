/*
 * Request event carrying the user account for mobile account creation, in a public field that
 * stays writable after construction.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateMobileAccountsEvent : Event
	{
		public UserAccount Account = null;

		public CreateMobileAccountsEvent(UserAccount accountInfo) : base(EventTypes.CREATE_MOBILE_ACCOUNTS_REQUEST)
		{
			this.Account = accountInfo;
		}
	}
    
}
