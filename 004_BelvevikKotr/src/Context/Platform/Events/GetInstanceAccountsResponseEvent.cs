/*
 * Result of the instance-account lookup: the account name plus the first instance's id and account
 * id, or a list of errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace  Belvevik.Kotr.Context.Platform.Events
{
	public class GetInstanceAccountsResponseEvent : ResponseEvent
	{
		public string AccountName { get; protected set; }
		public int InstanceId { get; protected set; }
		public string InstanceAccountId { get; protected set; }

		public GetInstanceAccountsResponseEvent(string accountName, int instanceId, string instanceAccountId) : 
			base(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE)
		{
			AccountName = accountName;
			InstanceId = instanceId;
			InstanceAccountId = instanceAccountId;
		}

		public GetInstanceAccountsResponseEvent(List<KOTRError> errors) : base(EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, errors)
		{
		}

		/// <summary>
		/// An error list whose first entry carries the platform SUCCESS code is not reported as an
		/// error; any other first code keeps the base result.
		/// </summary>
		public override bool Error 
		{
			get { return base.Error && !(FirstError.Code == (int)ServerErrorEnums.Platform.SUCCESS);}
		}
	}
}
