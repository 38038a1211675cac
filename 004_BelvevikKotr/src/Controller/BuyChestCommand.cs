/*
 * Places a chest purchase order with the platform service as a JSON POST. The request path and
 * body are both built from the user account held by the accounts service at call time, so that
 * account must already carry an instance account id and a master session id; the event supplies
 * only the chest id. The reply becomes a BuyChestResponse carrying either the error list or a
 * parsed ChestOrder.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public class BuyChestCommand : BasePlatformCommand
	{
		public BuyChestCommand( BaseCommand.BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}


		public override string HttpMethod( global::Belvevik.RoboPuppy.Event evt )
		{
			return POST_METHOD;
		}

		public override string GetPath( global::Belvevik.RoboPuppy.Event evt )
		{
			// The account id comes from the shared accounts service rather than from the event, so
			// the order is placed for whichever account that service currently returns.
			IAccountsService service = (IAccountsService)KotrContext.Instance.Services.GetService( KotrContext.ServiceType.ACCOUNTS_SERVICE );
			UserAccount account = service.GetUserAccount();
			return string.Format( "v1/accounts/{0}/chests/orders", account.InstanceAccountId );
		}

		public override string GetRequestBody( global::Belvevik.RoboPuppy.Event evt )
		{
			BuyChest buyChestEvent = (BuyChest)evt;
			IAccountsService service = (IAccountsService)KotrContext.Instance.Services.GetService( KotrContext.ServiceType.ACCOUNTS_SERVICE );
			UserAccount account = service.GetUserAccount();
			// Builds a JSON object such as {"master_session_id": ..., "chest_id": 7}; IsJson below
			// returns true to match this body.
			JsonNode main = new JsonNode( JsonNode.Type.OBJECT );
			main.AddField( "master_session_id", account.MasterSessionId );
			main.AddField( "chest_id", buyChestEvent.ChestId );
			return main.print();
		}

		protected override bool IsJson()
		{
			return true;
		}

		protected override RequestTimeoutTolerance GetRequestTimeoutTolerance()
		{
			return RequestTimeoutTolerance.LONG;
		}

		protected override RequestRetryTolerance GetRequestRetryTolerance()
		{
			return RequestRetryTolerance.MED;
		}

		protected override ResponseEvent GetResponseEvent( JsonNode responseData, List<KOTRError> errors, global::Belvevik.RoboPuppy.Event trigger )
		{
			// A non-empty error list short-circuits any reading of responseData.
			if(errors != null && errors.Count > 0)
			{
				return new BuyChestResponse( errors );
			}
			else if(responseData.HasField( "order" ))
			{
				return new BuyChestResponse( ChestOrder.FromJson( responseData["order"] ));
			}
			else
			{
				// A success reply without an order block is treated as malformed and throws
				// instead of returning an empty response.
				throw new InvalidOperationException( "Invalid buy chest response json, must contain order block" );
			}
		}
	}
}
