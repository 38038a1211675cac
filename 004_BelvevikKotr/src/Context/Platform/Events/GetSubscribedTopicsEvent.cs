namespace Belvevik.Kotr.Context.Platform.Events
{
	using Belvevik.RoboPuppy;
	
    /// <summary>
    /// Push topics event whose three IDs are read straight from the message.
    /// </summary>
    public class GetSubscribedTopicsEvent : Event
    {
        public string AccountId { get { return this.message.AccountId; } }
        public string SessionId { get { return this.message.SessionId; } }
        public string PushDeviceId { get { return this.message.PushDeviceId; } }
    }
}
