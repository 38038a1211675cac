/*
 * Response to a rename: success carries the accepted UserName, failure carries the errors and a
 * numeric code. ErrorCode stays 0 on success and UserName stays null on failure.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class ChangeNameResponse : ResponseEvent
	{
		private string userName;
		private int errorCode;
		
		public ChangeNameResponse(string userName) 
			:  base(Context.Platform.Events.EventTypes.CHANGE_NAME_RESPONSE)
		{
			UserName = userName;
		}

		public ChangeNameResponse( List<KOTRError> errors , int code)
			:  base(Context.Platform.Events.EventTypes.CHANGE_NAME_RESPONSE, errors)
		{
			ErrorCode = code;
		}

		public string UserName
		{
			get { return this.userName; }
			protected set { this.userName = value; }
		}

		public int ErrorCode
		{
			get { return this.errorCode; }
			protected set { this.errorCode = value; }
		}
	}
}
