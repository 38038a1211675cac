/*
 * Fetches the items offered by one store for a given currency and pair of sessions. All parameters
 * are placed in the path's query string, and the body is an empty JSON object. The command uses
 * longer timeout and medium retry settings than the base defaults. GetResponseEvent hands the
 * whole reply to PremiumItems.FromJson, or passes server errors through unchanged.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class StoreItemsCommand : BasePlatformCommand
	{
		public StoreItemsCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.GET_METHOD;
		}
		public override string GetPath(Event evt)
		{
			GetStoreItemsEvent getStoreItemsEvent = (GetStoreItemsEvent)evt;
			// The query string is built into the path by string.Format, so the values are inserted
			// exactly as given and not run through Utils.GetUrlEncodedString as in the other
			// commands.
			return string.Format("/v1/stores/{0}/items?currency={1}&instance_session_id={2}&master_session_id={3}", new object[]
			{
				getStoreItemsEvent.StoreId,
				getStoreItemsEvent.CurrencyCode,
				getStoreItemsEvent.InstanceSessionId,
				getStoreItemsEvent.MasterSessionId
			});
		}
		public override string GetRequestBody(Event evt)
		{
			// The body is a constant empty JSON object; every parameter travels in the path above.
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
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				return new GetStoreItemsResponseEvent(errors);
			}
			// The entire response node is parsed, not a named subfield.
			return new GetStoreItemsResponseEvent(PremiumItems.FromJson(responseData));
		}
	}
}
