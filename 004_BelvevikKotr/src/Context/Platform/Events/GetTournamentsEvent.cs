using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Model.Platform
{
	/// <summary>
	/// Lists the tournaments of one instance for one user; IncludePast adds finished ones.
	/// </summary>
	public class GetTournamentsEvent : Event
	{
		public bool IncludePast { get; protected set; }
		public int InstanceId { get; protected set; }
		public string UserId { get; protected set; }

		public GetTournamentsEvent(bool includePast, int instanceId, string userId) :
			base(EventTypes.GET_TOURNAMENTS_REQUEST)
		{
			IncludePast = includePast;
			InstanceId = instanceId;
			UserId = userId;
		}
	}
}
