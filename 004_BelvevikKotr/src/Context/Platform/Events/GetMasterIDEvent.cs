/*
 * Request to look up the master account id that belongs to a master session id, sent by
 * GetMasterIDCommand as a GET query.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetMasterIDEvent : Event
	{
		public string MasterSessionID { get; protected set; }

		public GetMasterIDEvent (string masterSessionID) : 
			base (EventTypes.GET_MASTER_ID_REQUEST)
		{
			MasterSessionID = masterSessionID;
		}
	}
}
