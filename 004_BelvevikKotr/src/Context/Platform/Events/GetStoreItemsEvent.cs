/*
 * Request for the items of one store priced in one currency; GetStoreItemsCommand puts all four
 * values into the query, sending the instance session as session_id and the master session as
 * override_session_id.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetStoreItemsEvent : Event
	{
		public string StoreId { get; protected set; }
		public string CurrencyCode { get; protected set; }
		public string InstanceSessionId { get; protected set; }
		public string MasterSessionId { get; protected set; }

		public GetStoreItemsEvent(string storeId, string currencyCode, string instanceSessionId, string masterSessionId)  :
			base(EventTypes.GET_STORE_ITEMS_REQUEST)
		{
			StoreId = storeId;
			CurrencyCode = currencyCode;
			InstanceSessionId = instanceSessionId;
			MasterSessionId = masterSessionId;
		}
	}
}
