/*
 * Posts a store purchase receipt for validation and reports the outcome both as a response event
 * and through PlatformEvents transaction-validation events. On errors the transaction id comes
 * from the triggering event; on success it comes from the reply, and success is announced only
 * when the valid field equals 200.
 */
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events.Platform;
using Belvevik.Kotr.Service;


namespace Belvevik.Kotr.Controller
{
	public partial class SendPurchaseReceiptCommand : BasePlatformCommand
	{
		public SendPurchaseReceiptCommand(BaseNetContext context, string platformApiKey) : base(context, platformApiKey)
		{
		}

		override public string GetPath(Event evt)
		{
			SendPurchaseReceiptEvent addAuthEvent = (SendPurchaseReceiptEvent)evt;
			return string.Format("v1/stores/{0}/receipts", addAuthEvent.StoreId);
		}

		override public string HttpMethod(Event evt) 
		{
			return POST_METHOD;
		}

		override public string GetRequestBody(Event evt)
		{
			SendPurchaseReceiptEvent addAuthEvent = (SendPurchaseReceiptEvent)evt;

			Dictionary<string, string> parameters = new Dictionary<string, string>();

			parameters.Add("transaction_id", addAuthEvent.TransactionID);
			parameters.Add("store_id", addAuthEvent.StoreId);
			parameters.Add("receipt", addAuthEvent.Receipt);
			parameters.Add("uniqid", addAuthEvent.MobileId);
			parameters.Add("account_id", addAuthEvent.AccountId);
			parameters.Add("log_data", addAuthEvent.LogData);
			parameters.Add("language", addAuthEvent.StoreLanguage);
			parameters.Add("locale", addAuthEvent.StoreLocale);
			parameters.Add("currency", addAuthEvent.StoreCurrency);

            // The privetor_user_identifier field is sent only when the id is non-empty.
            if (!string.IsNullOrEmpty(addAuthEvent.PrivetorUserId))
            {
                parameters.Add("privetor_user_identifier", addAuthEvent.PrivetorUserId);
            }

			return Utils.GetUrlEncodedString(parameters);
		}

		override protected ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				// Failure path: logs the first error and announces a failed validation with that
				// error's code.
				SendPurchaseReceiptEvent sendPurEvent = (SendPurchaseReceiptEvent)trigger;
				AccountsService.LogEvent(Constants.EventType.ERROR_IN_RECEIPT_VALIDATION, "Error sending purchase receipt to platform: {0}", errors[0].ToString());
				PlatformEvents.TriggerTransactionValidateCompleteEvent(false, sendPurEvent.TransactionID,errors[0].Code);
				return new SendPuchaseReceiptResponseEvent(errors);
			}
			else
			{
                AccountsService.LogEvent(Constants.EventType.PURCHASE_REMOTE_VALIDATION_VALID_RESPONSE);

				string message = GetStringValue(responseData, "message");
				int validationCode = (int)GetIntValue(responseData, "valid");
				string transactionID = GetStringValue(responseData, "transaction_id");
				// A reply without errors but with another valid value, such as 400, fires no
				// transaction event, while the response event still carries that code.
				if (validationCode == 200)
				{
    				PlatformEvents.TriggerTransactionValidateCompleteEvent(true, transactionID);
				}
				return new SendPuchaseReceiptResponseEvent(transactionID, message, validationCode);
			}
		}
		
		/// <summary>
		/// Marks the request as JSON in the Content-Type header, while the body is still built by
		/// GetUrlEncodedString.
		/// </summary>
		override protected bool IsJson()
		{
			return true;
		}


	}
}
