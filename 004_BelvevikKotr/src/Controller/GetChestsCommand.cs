/*
 * Loads chest definitions in one of two modes, chosen by whether the event's ChestIds is null.
 * When it is null, the account's chest store is requested by POST, using ids from the shared
 * accounts service. When it holds a list, those specific chests are requested by GET. HttpMethod
 * and GetPath test the same condition, so the method and path stay paired. The reply's chests list
 * is turned into ChestDefinitions, and the triggering event is passed into the response in both
 * outcomes.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvevik.Kotr.Controller
{
	public class GetChestsCommand : BasePlatformCommand
	{
		public GetChestsCommand( BaseCommand.BaseNetContext context, string platformApiKey )
			: base( context, platformApiKey )
		{
		}

		public override string HttpMethod( global::Belvevik.RoboPuppy.Event evt )
		{
			var getChestsEvt = (GetChestsEvent)evt;
			if (getChestsEvt.ChestIds == null)
				return POST_METHOD;
			else
				return GET_METHOD;
		}

		public override string GetPath( global::Belvevik.RoboPuppy.Event evt )
		{
			var getChestsEvt = (GetChestsEvent)evt;

			IAccountsService service = (IAccountsService)KotrContext.Instance.Services.GetService( KotrContext.ServiceType.ACCOUNTS_SERVICE );
			UserAccount account = service.GetUserAccount();
			if (getChestsEvt.ChestIds == null)
			{
				return string.Format( "v1/accounts/{0}/chests/store?master_session_id={1}&language={2}",
					account.InstanceAccountId, account.MasterSessionId, getChestsEvt.LanguageCode );
			}
			else
			{ 
				// Duplicate ids are removed before joining, so [3, 5, 3] becomes "3,5" in
				// v1/chests/kotr/3,5.
				List<int> chestIds = getChestsEvt.ChestIds.Distinct().ToList();
				string chestIdsString = string.Join( ",", Array.ConvertAll<int, string>(chestIds.ToArray(), Convert.ToString));
				return string.Format( "v1/chests/kotr/{0}?language={1}", chestIdsString, getChestsEvt.LanguageCode );
			}
		}

		public override string GetRequestBody( global::Belvevik.RoboPuppy.Event evt )
		{
			// The same empty JSON object is sent in both modes.
			return "{}";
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
			if(errors != null && errors.Count > 0)
			{
				// The trigger is cast with as, so a trigger that is not a GetChestsEvent is passed
				// as null rather than throwing.
				return new GetChestsResponseEvent( errors, trigger as GetChestsEvent );
			}
			else
			{
				var chestDefinitions = new List<ChestDefinition>();
				foreach (JsonNode chestDefNode in responseData["chests"].list)
				{
					chestDefinitions.Add(ChestDefinition.FromJson(chestDefNode));
				}

				return new GetChestsResponseEvent(chestDefinitions, trigger as GetChestsEvent);
			}
		}
	}
}
