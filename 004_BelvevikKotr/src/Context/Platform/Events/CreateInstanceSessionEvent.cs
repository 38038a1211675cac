/*
 * Request event opening a game-instance session for an account, holding the master session id and
 * a push device token.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class CreateInstanceSessionEvent : Event
	{
		public string AccountId { get; protected set; }

		public string MasterSessionId { get; protected set; }

		public string PushDeviceToken { get; protected set; }

		public CreateInstanceSessionEvent(string accountId, string masterSessionId, string pushDeviceToken) : base(EventTypes.CREATE_INSTANCE_SESSION_REQUEST)
		{
			this.AccountId = accountId;
			this.MasterSessionId = masterSessionId;
			this.PushDeviceToken = pushDeviceToken;
		}
	}
}
