/*
 * Event carrying the account, session and push device identifiers, tagged with the
 * GET_SUBSCRIBED_TOPICS_REQUEST type through the base constructor.
 */
namespace Belvevik.Kotr.Context.Platform.Events
{
	using Belvevik.RoboPuppy;
	
    /// <summary>
    /// Push topics request for one account session and push device.
    /// </summary>
    public class GetSubscribedTopicsEvent : Event
    {
        /// <summary>
        /// Setters are protected, so only this class and its subclasses can change these
        /// identifiers after construction.
        /// </summary>
        public string AccountId { get; protected set; }
        public string SessionId { get; protected set; }
        public string PushDeviceId { get; protected set; }

        public GetSubscribedTopicsEvent(string accountId, string sessionId, string pushDeviceId) :
            base(EventTypes.GET_SUBSCRIBED_TOPICS_REQUEST)
        {
            AccountId = accountId;
            SessionId = sessionId;
            PushDeviceId = pushDeviceId;
        }
    }
}
