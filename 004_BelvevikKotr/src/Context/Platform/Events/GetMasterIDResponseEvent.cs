/*
 * Carries the master id found for a session, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace  Belvevik.Kotr.Context.Platform.Events
{
	public class GetMasterIDResponseEvent : ResponseEvent
	{
		public string MasterID { get; protected set; }

		public GetMasterIDResponseEvent (string masterId) : 
			base(EventTypes.GET_MASTER_ID_RESPONSE)
		{
			MasterID = masterId;
		}

		public GetMasterIDResponseEvent(List<KOTRError> errors) : base(EventTypes.GET_MASTER_ID_RESPONSE, errors)
		{
		}

		/// <summary>
		/// Same rule as the instance-account response: a first error whose code equals the platform
		/// SUCCESS value does not count as an error.
		/// </summary>
		public override bool Error 
		{
			get { return base.Error && !(FirstError.Code == (int)ServerErrorEnums.Platform.SUCCESS);}
		}
	}
}
