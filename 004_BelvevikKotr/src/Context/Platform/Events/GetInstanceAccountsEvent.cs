/*
 * Request event naming a master account and its master session; GetInstanceAccountsCommand formats
 * both into the instance-account lookup path.
 */
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetInstanceAccountsEvent : Event
	{
		public string MasterSessionID { get; protected set; } 
		public string MasterID { get; protected set; }

		public GetInstanceAccountsEvent(string masterId, string masterSessionId) : base(EventTypes.GET_INSTANCE_ACCOUNT_REQUEST) 
		{
			MasterID = masterId;
			MasterSessionID = masterSessionId;
		}
	}
}
