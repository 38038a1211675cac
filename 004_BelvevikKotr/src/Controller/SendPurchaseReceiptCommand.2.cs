/*
 * Submits a store purchase receipt to the platform as a JSON POST and reports the outcome.
 * GetRequestBody builds a JSON object holding the transaction, receipt, device, account and store
 * locale fields, plus a "log_data" object. Execute posts it with JSON headers. This command
 * overrides the base timeout and retry settings with longer and medium values. GetResponseEvent
 * logs the reply and pulls out the transaction id, message and status code.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using Belvevik.Server.Core.Utils;
using System;
using System.Collections.Generic;
namespace Belvevik.Kotr.Controller
{
	public class SendPurchaseReceiptCommand : BasePlatformCommand
	{
		public SendPurchaseReceiptCommand(BaseCommand.BaseNetContext context) : base(context, string.Empty)
		{
		}
		public override string HttpMethod(Event evt)
		{
			return BasePlatformCommand.POST_METHOD;
		}
		public override void Execute(Event evt)
		{
			// GetHeaders(true) marks the body as JSON, which matches the JsonNode text built by
			// GetRequestBody.
			this.context.RequestMaker.DoPost(this.context.BaseUrl + this.GetPath(evt), this.GetRequestBody(evt), base.GetHeaders(true), new ResponseHandlerDelegate(this.ResponseHandler), this.GetRequestTimeoutTolerance(), this.GetRequestRetryTolerance(), new object[0]);
		}
		public override string GetPath(Event evt)
		{
			SendPurchaseReceiptEvent sendPurchaseReceiptEvent = (SendPurchaseReceiptEvent)evt;
			// This path starts with "/", unlike the "v1/..." paths of most other commands, and is
			// concatenated directly onto BaseUrl.
			return string.Format("/v1/privetor/{0}/receipt", sendPurchaseReceiptEvent.StoreId);
		}
		/// <summary>
		/// LONG timeout and MED retry replace the base defaults for this request only.
		/// </summary>
		protected override RequestTimeoutTolerance GetRequestTimeoutTolerance()
		{
			return RequestTimeoutTolerance.LONG;
		}
		protected override RequestRetryTolerance GetRequestRetryTolerance()
		{
			return RequestRetryTolerance.MED;
		}
		public override string GetRequestBody(Event evt)
		{
			SendPurchaseReceiptEvent sendPurchaseReceiptEvent = (SendPurchaseReceiptEvent)evt;
			JsonNode jsonNode = new JsonNode(JsonNode.Type.OBJECT);
			jsonNode.AddField("transaction_id", sendPurchaseReceiptEvent.TransactionID);
			jsonNode.AddField("receipt", sendPurchaseReceiptEvent.Receipt);
			jsonNode.AddField("mobile_id", sendPurchaseReceiptEvent.MobileId);
			jsonNode.AddField("account_id", sendPurchaseReceiptEvent.AccountId);
			jsonNode.AddField("language", sendPurchaseReceiptEvent.StoreLanguage);
			jsonNode.AddField("locale", sendPurchaseReceiptEvent.StoreLocale);
			jsonNode.AddField("currency", sendPurchaseReceiptEvent.StoreCurrency);
			jsonNode.AddField("privetor_user_id", sendPurchaseReceiptEvent.PrivetorUserId);
			// "log_data" is always present as an object. It holds "comment" only when LogData is
			// non-null and non-empty; otherwise it is sent as {}.
			JsonNode jsonNode2 = new JsonNode(JsonNode.Type.OBJECT);
			if (!string.IsNullOrEmpty(sendPurchaseReceiptEvent.LogData))
			{
				jsonNode2.AddField("comment", sendPurchaseReceiptEvent.LogData);
			}
			jsonNode.AddField("log_data", jsonNode2);
			return jsonNode.print();
		}
		protected override ResponseEvent GetResponseEvent(JsonNode responseData, List<KOTRError> errors, Event trigger)
		{
			if (errors != null && errors.Count > 0)
			{
				LogUtils.LogError("SendPurchaseReceiptCommand had error", new object[0]);
				return new SendPuchaseReceiptResponseEvent(errors);
			}
			// The full reply is logged at info level before any field is read.
			LogUtils.LogInfo("{0}", new object[]
			{
				responseData.print()
			});
			// A missing "transaction_id" leaves an empty string, and a missing "code" leaves 200,
			// so a reply with only "msg" yields ("", msg, 200).
			string transactionID = string.Empty;
			if (responseData.HasField("transaction_id"))
			{
				transactionID = responseData.GetField("transaction_id").str;
			}
			int status = 200;
			if (responseData.HasField("code"))
			{
				status = responseData.GetField("code").i;
			}
			// "msg" is read without a HasField check, so a successful reply must contain it.
			return new SendPuchaseReceiptResponseEvent(transactionID, responseData.GetField("msg").str, status);
		}
	}
}
