/*
 * Request event to rename the player. Besides the new name, it copies the master session, master
 * id, instance account and instance ids from the current user account at construction.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class ChangeNameRequest : Event
	{
		public string NewName { get; protected set; }
		public string MasterSessionId { get; protected set; }
		public string MasterId { get;  protected set; }
		public string AccountId { get;  protected set; }
		public int InstanceId { get;  protected set; }

		public ChangeNameRequest( string newName ) : base( Context.Platform.Events.EventTypes.CHANGE_NAME_REQUEST )
		{
			NewName = newName;

			// Reads from the KotrContext singleton, so SetupPlatform must have registered the
			// accounts service first; the ids are a snapshot and do not follow later account
			// changes.
			IAccountsService accountsService = (IAccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);

			MasterSessionId = accountsService.GetUserAccount().MasterSessionId;
			MasterId = accountsService.GetUserAccount().MasterId;
			AccountId = accountsService.GetUserAccount().InstanceAccountId;
			InstanceId = accountsService.GetUserAccount().InstanceId;
		}
	}
}
