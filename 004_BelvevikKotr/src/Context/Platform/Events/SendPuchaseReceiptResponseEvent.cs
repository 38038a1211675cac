/*
 * Result of receipt validation: the transaction id, message and validation code read from the
 * platform response, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class SendPuchaseReceiptResponseEvent : ResponseEvent
	{
		public string Message { get; protected set; }
		/// <summary>
		/// Holds the response's valid field; SendPurchaseReceiptCommand treats only 200 as a
		/// validated purchase.
		/// </summary>
		public int ValidationCode { get; protected set; }
		public string TransactionID { get; protected set; }

		public SendPuchaseReceiptResponseEvent(string transactionID, string message, int validationCode) : 
			base(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE)
		{
			TransactionID = transactionID;
			Message = message;
			ValidationCode = validationCode;
		}

		public SendPuchaseReceiptResponseEvent(List<KOTRError> errors) : base(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, errors)
		{
		}
	}
}
