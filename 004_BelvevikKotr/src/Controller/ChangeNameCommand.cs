/*
 * Renames an instance account by POSTing form-encoded fields to the account's instance_accounts
 * path, with all ids taken from the event. Success is decided by the numeric code field of the
 * reply, not by the error list. Both outcomes are broadcast through AccountEvents before a
 * ChangeNameResponse is returned.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;
using Belvevik.Lumberjack;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Controller
{
	public class ChangeNameCommand : BasePlatformCommand
	{
		public ChangeNameCommand( BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string HttpMethod( Event evt )
		{
			return POST_METHOD;
		}

		public override string GetPath( Event evt )
		{
			ChangeNameRequest request = (ChangeNameRequest)evt;
			return string.Format( "v1/accounts/{0}/instance_accounts/{1}", request.MasterId, request.AccountId );
		}

		public override string GetRequestBody( Event evt )
		{
			ChangeNameRequest request = (ChangeNameRequest)evt;
			var fieldsToSend = new Dictionary<string, string>();
			fieldsToSend.Add( "name", request.NewName );
			fieldsToSend.Add( "session_id", request.MasterSessionId );
			fieldsToSend.Add( "instance_id", request.InstanceId.ToString() );
			return Utils.GetUrlEncodedString( fieldsToSend );
		}

		/// <summary>
		/// Any code other than 200 counts as failure; for example, 409 goes to the error branch
		/// even when the error list is empty.
		/// </summary>
		private bool HasErrors( JsonNode responseData )
		{
			int responseCode = responseData["code"].i;

			return responseCode != 200;
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, Event trigger )
		{
			if( HasErrors( responseData ) )
			{
				AccountEvents.TriggerNameChangeError( errors, responseData["code"].i );
				return new ChangeNameResponse( errors, responseData["code"].i );
			}
			else
			{
				// The name reported is the one read back from instance_account.name in the reply,
				// not request.NewName.
				AccountEvents.TriggerNameChanged( responseData.GetField( "instance_account" ).GetField( "name" ).str );
				return new ChangeNameResponse( responseData.GetField( "instance_account" ).GetField( "name" ).str );
			}
		}

	}
}
