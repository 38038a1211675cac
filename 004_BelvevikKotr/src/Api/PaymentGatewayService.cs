/*
 * Declares the store and receipt contract: callers register callbacks for store item changes and
 * receipt results, request store items for a store and currency, send a purchase receipt and read
 * the current items.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Api
{
    public delegate void OnStoreItemsChanged(PremiumItems items);
    /// <summary>
    /// The receipt callback gets a validity flag, a duplicate flag, the transaction id, an error
    /// message and a numeric code.
    /// </summary>
    public delegate void OnReceiptSent(bool valid, bool duplicate, string transactionID, string errorMessage, int code);

    public interface IPaymentGatewayService
    {
        void RegisterStoreItemsUpdateCallback(OnStoreItemsChanged callback);
        void UnregisterStoreItemsUpdateCallback(OnStoreItemsChanged callback);
        void RegisterReceiptSentCallback(OnReceiptSent callback);
        void UnRegisterReceiptSentCallback(OnReceiptSent callback);
        void RequestStoreItems(string storeId, string currencyCode, string instanceSessionId, string masterSessionId);
        void SendPurchaseReceipt(string transactionID, string storeId, string receipt, string mobileId, string privetorUserDeviceId, string accountId, string logData, string storeLanguage,
            string storeLocale, string storeCurrency);
        void ClearHandlers();
        PremiumItems GetCurrentStoreItems();
        void OverrideUrl(string url);
    }
}
