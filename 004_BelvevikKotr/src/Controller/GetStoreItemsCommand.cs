/*
 * Requests a store's item list in one currency and hands the reply to ParsePremiumItems, then
 * wraps the result, or the collected errors, in a GetStoreItemsResponseEvent.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Controller
{
	public partial class GetStoreItemsCommand : BasePlatformCommand
	{
		/// <summary>
		/// compact=true is always sent; session_id gets the instance session and
		/// override_session_id the master session.
		/// </summary>
		static readonly string STORE_ITEMS_PATH_FORMAT = "v1/stores/{0}/items?currency={1}&session_id={2}&override_session_id={3}&compact=true";

		public GetStoreItemsCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string HttpMethod(Event evt)
		{
			return GET_METHOD;
		}

		override public string GetPath(Event evt)
		{
			GetStoreItemsEvent storeEvent = (GetStoreItemsEvent)evt;
			return string.Format(STORE_ITEMS_PATH_FORMAT, storeEvent.StoreId, storeEvent.CurrencyCode, storeEvent.InstanceSessionId, storeEvent.MasterSessionId);
		}

		override public string GetRequestBody(Event evt)
		{
			return string.Empty;
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetStoreItemsResponseEvent(errors);
			}

			// Parsing happens only when no errors were collected, so this method never passes an
			// error reply to ParsePremiumItems.
			PremiumItems items = ParsePremiumItems(responseData);

			return new GetStoreItemsResponseEvent(items);
		}
	}
}
