/*
 * Response to mobile account creation: it holds the returned account on success and null when
 * built from errors. Its Error override reports a failure only when the base does and the first
 * error's code is not 200.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateMobileAccountsResponseEvent : ResponseEvent
	{	
		public CreateMobileAccountsResponseEvent(UserAccount accountInfos) : base(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE)
		{
			this.ResponseDetails = accountInfos;
		}
        
		public CreateMobileAccountsResponseEvent(List<KOTRError>  errors) : base(EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, errors)
		{
			this.ResponseDetails = null;
		}
        
		public UserAccount ResponseDetails { get; private set; }
        
		// We need to ignore non fatal errors on TOS not accepted case
		public override bool Error { get { return base.Error && FirstError.Code != 200; } }
			
	}
    
}
