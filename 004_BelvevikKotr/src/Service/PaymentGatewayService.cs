/*
 * Connects the client store to a payments server through an event bus. Requests for store items
 * and purchase receipts are dispatched on an EventBus whose commands carry the payments URL. The
 * responses come back as events mapped on the shared KotrContext and are routed to registered
 * callbacks. OverrideUrl creates the bus and must run before any request; the constructor runs it
 * with the context's payments address. Store items from the last successful response are cached
 * and passed to the items-changed callbacks.
 */
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Service
{
    public class PaymentGatewayService : BaseService, IPaymentGatewayService
    {
        /// <summary>
        /// Holds the last successful store items response; null until one arrives.
        /// </summary>
        private PremiumItems StoreItems { get; set; }
        /// <summary>
        /// Multicast delegates built up by the Register and Unregister methods and emptied by
        /// ClearHandlers.
        /// </summary>
        private OnStoreItemsChanged _onItemsChanged;
        private OnReceiptSent _onReceiptSent;

        public EventBus EventBus { get; set; }

        public PaymentGatewayService(KotrContext context) : base(context)
        {
            ClearHandlers();
            OverrideUrl(context.PaymentsServerAddress);
        }

        /// <summary>
        /// Builds a fresh bus on each call, so requests go through the commands mapped for the new
        /// URL and the previous bus is no longer used by this service.
        /// </summary>
        public void OverrideUrl(string url)
        {
            // recreate the eventbus
            EventBus = new EventBus();

            // unsubscribe handlers so we don't have duplicates attached
            KotrContext.Instance.UnmapHandler(EventTypes.GET_STORE_ITEMS_RESPONSE,
                SetCurrentStoreItems);
            KotrContext.Instance.UnmapHandler(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, SentPurchaseReceipt);

            // now subscribe them again
            KotrContext.Instance.MapHandler(EventTypes.GET_STORE_ITEMS_RESPONSE, SetCurrentStoreItems);
            KotrContext.Instance.MapHandler(EventTypes.SEND_PURCHASE_RECEIPT_RESPONSE, SentPurchaseReceipt);

            // make sure that the eventbus that we use has these event commands
            EventBus.MapCommand(EventTypes.GET_STORE_ITEMS_REQUEST,
                new StoreItemsCommand(new BaseCommand.BaseNetContext(
                    KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));

            EventBus.MapCommand(EventTypes.SEND_PURCHASE_RECEIPT_REQUEST,
                new SendPurchaseReceiptCommand(new BaseCommand.BaseNetContext(
                    KotrContext.Instance.RequestMaker, url, KotrContext.Instance.ClientVersion)));
        }

        public void ClearHandlers()
        {
            _onItemsChanged = null;
            _onReceiptSent = null;
        }

        /// <summary>
        /// Turns a receipt response into one callback call with (success, second flag, transaction
        /// id, message, code): success without code 32 gives (true, false, id, message, 200); code
        /// 32 in either the validation code or the first error gives (true, true, id, message, 32);
        /// any other error gives (false, false, id, "general error", 500).
        /// </summary>
        private void SentPurchaseReceipt(Event evt)
        {
            LogUtils.LogInfo("Got SentPurchaseReceipt");

            // The cast throws if a different event type is routed to this handler.
            SendPuchaseReceiptResponseEvent ev = (SendPuchaseReceiptResponseEvent) evt;

            if (!ev.Error)
            {
                LogUtils.LogInfo("SentPurchaseReceipt has no error");
                // With no callback registered, the response is only logged.
                if (_onReceiptSent != null)
                {
                    if (ev.ValidationCode == 32)
                    {
                        LogUtils.LogInfo("SentPurchaseReceipt has a duplicate");
                        _onReceiptSent.Invoke(true, true, ev.TransactionID, ev.Message, 32);
                    }
                    else
                    {
                        _onReceiptSent.Invoke(true, false, ev.TransactionID, ev.Message, 200);
                    }
                }
            }
            else
            {
                if (_onReceiptSent != null)
                {
                    // FirstError is null-checked before its code is read, so an error with no
                    // error entries falls to the general-error branch.
                    if (ev.FirstError != null && ev.FirstError.Code == 32)
                    {
                        LogUtils.LogInfo("SentPurchaseReceipt has a duplicate");
                        _onReceiptSent.Invoke(true, true, ev.TransactionID, ev.Message, 32);
                    }
                    else
                    {
                        LogUtils.LogError("SentPurchaseReceipt has an error");
                        _onReceiptSent.Invoke(false, false, ev.TransactionID, "general error", 500);
                    }
                }
            }
        }

        private void SetCurrentStoreItems(Event evt)
        {
            // A failed response leaves the previously cached items in place and notifies no one.
            if (!((GetStoreItemsResponseEvent) evt).Error)
            {
                StoreItems = ((GetStoreItemsResponseEvent) evt).PremiumItems;
                if (_onItemsChanged != null)
                {
                    _onItemsChanged(StoreItems);
                }
            }
        }


        /*
         * Public Interface
         */
        public void RegisterReceiptSentCallback(OnReceiptSent callback)
        {
            // Removing first makes registration idempotent: registering the same callback twice
            // still invokes it only once.
            _onReceiptSent -= callback;
            _onReceiptSent += callback;
        }

        public void UnRegisterReceiptSentCallback(OnReceiptSent callback)
        {
            _onReceiptSent -= callback;
        }

        public void RegisterStoreItemsUpdateCallback(OnStoreItemsChanged callback)
        {
            // The same remove-then-add pattern keeps a callback from being invoked twice per
            // update.
            _onItemsChanged -= callback;
            _onItemsChanged += callback;
        }

        public void UnregisterStoreItemsUpdateCallback(OnStoreItemsChanged callback)
        {
            _onItemsChanged -= callback;
        }

        /// <summary>
        /// Returns the cache without making a request; null before the first successful response.
        /// </summary>
        public PremiumItems GetCurrentStoreItems()
        {
            return StoreItems;
        }

        public void RequestStoreItems(string storeId, string currencyCode, string instanceSessionId,
            string masterSessionId)
        {
            // The result is delivered through SetCurrentStoreItems and the items callbacks, not
            // returned here.
            EventBus.Dispatch(new GetStoreItemsEvent(storeId, currencyCode, instanceSessionId, masterSessionId));
        }

        public void SendPurchaseReceipt(string transactionID, string storeId, string receipt, string mobileId,
            string privetorUserDeviceId, string accountId, string logData, string storeLanguage, string storeLocale,
            string storeCurrency)
        {
            // The outcome is reported later through SentPurchaseReceipt and the receipt callbacks.
            EventBus.Dispatch(new SendPurchaseReceiptEvent(transactionID, storeId, receipt, mobileId, privetorUserDeviceId,
                accountId, logData, storeLanguage, storeLocale, storeCurrency));
        }
    }
}
