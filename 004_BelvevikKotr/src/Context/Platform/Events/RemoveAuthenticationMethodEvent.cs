/*
 * Request to detach one authentication method from a master account;
 * RemoveAuthenticationMethodCommand puts MasterId into the path and posts the session id, user
 * name and method as session_id, username and authtype.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class RemoveAuthenticationMethodEvent : Event
	{
		public string MasterId { get; protected set; }
		public string MethodToRemove { get; protected set; }
		public string UserName { get; protected set; }
		public string MasterSessionId { get; protected set; }

		public RemoveAuthenticationMethodEvent(string masterId, string methodToRemove, string userName, string masterSessionId): 
			base(EventTypes.REMOVE_AUTHENTICATION_METHOD_REQUEST)
		{
			MasterId = masterId;
			MethodToRemove = methodToRemove;
			UserName = userName;
			MasterSessionId = masterSessionId;
		}
	}
}
