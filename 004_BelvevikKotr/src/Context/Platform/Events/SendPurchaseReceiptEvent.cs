/*
 * Holds everything SendPurchaseReceiptCommand needs to post a store receipt for validation. Each
 * property maps to one form field, and PrivetorUserId is sent only when it is non-empty.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class SendPurchaseReceiptEvent : Event
	{
		public string TransactionID { get; protected set; }
		public string StoreId { get; protected set; }
		public string Receipt { get; protected set; }
		public string MobileId { get; protected set; }
		public string AccountId { get; protected set; }
		public string LogData { get; protected set; }
		public string StoreLanguage { get; protected set; }
		public string StoreLocale { get; protected set; }
		public string StoreCurrency { get; protected set; }
		/// <summary>
		/// Optional: null or empty leaves privetor_user_identifier out of the request.
		/// </summary>
		public string PrivetorUserId { get; protected set; }

		/// <summary>
		/// Note that privetorUserId is the fifth argument but is assigned last.
		/// </summary>
		public SendPurchaseReceiptEvent (
			string transactionID,
			string storeId, 
			string receipt, 
			string mobileId, 
			string privetorUserId,
			string accountId,
			string logData,
			string storeLanguage,
			string storeLocale,
			string storeCurrency) : base(EventTypes.SEND_PURCHASE_RECEIPT_REQUEST)
		{
			// Callers must pass privetorUserId fifth, between mobileId and accountId; swapping it
			// with accountId still compiles because both are strings.
			TransactionID = transactionID;
			StoreId = storeId;
			Receipt = receipt;
			MobileId = mobileId;
			AccountId = accountId;
			LogData = logData;
			StoreLanguage = storeLanguage;
			StoreLocale = storeLocale;
			StoreCurrency = storeCurrency;
			PrivetorUserId = privetorUserId;
		}
	}
}
