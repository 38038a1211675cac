/*
 * Terms-of-service acceptance request that fills itself at construction from the current user
 * account held by the accounts service, so that account should be set up before the request is
 * created.
 */
using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class TOSAcceptRequest : Event
	{
		private int instanceId;

		public string MasterSessionId { get; protected set; }
		public string MasterId { get; protected set; }
		public string AccountId { get; protected set; }
		protected int InstanceId { set { instanceId = value; } }

		public TOSAcceptRequest() : 
			base(EventTypes.TOS_ACCEPT_REQUEST)
		{
		    // GetUserAccount is called four times, and each field comes from whatever account it
		    // returns at that moment.
		    IAccountsService accountsService = (IAccountsService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
            MasterSessionId = accountsService.GetUserAccount().MasterSessionId;
            MasterId = accountsService.GetUserAccount().MasterId;
            AccountId =  accountsService.GetUserAccount().InstanceAccountId;
            InstanceId =  accountsService.GetUserAccount().InstanceId;
        }
	}
}
