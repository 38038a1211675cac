using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Unibill;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Server.Core.Utils;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.Hud.Mediators
{
    public class BuyGoldHudUIMediator : BaseMediator
    {
        #region Private variables

        private bool                _specialOfferActive = false;
        private string              _mobileStoreLocale;
        private PremiumItems        _lastUpdatedPremiumItems = null;
        private float               _lastTimeNotifyUnityOfAllPendingTransactions = 0.0f;
        private float               _timeToWaitForNotify = 8.0f;
        private float               _timeToWaitForRetryNotify = 25.0f;
        // Never requested yet, so the first request goes out even in the app's first 10 seconds.
        private float               _lastTimeRequestedFreshPremiumItems = float.NegativeInfinity;
        private float               _lastTimeGotFreshPremiumItems;

        private InprogressPurchase  _inprogressPurchase;
        private BuyGoldHudUI        _ui; 
        private BuyGoldScreen       _buyGoldScreenUI;
        private PurchasableItem[]   _items;

        private static bool         UniBillerWasInited = false;

        private bool                _belvevikItemsReady;
        private bool                _thirdPartyItemsReady;

        private string              _mobileStoreLanguage;
        private string              _mobileStoreCurrency;
        //utc
        private DateTime            _saleEnd;

        #endregion

        public BuyGoldHudUIMediator(BuyGoldHudUI ui)
        {
            _ui = ui;
            _belvevikItemsReady = false;
            _thirdPartyItemsReady = false;

            RegisterEvents();
            CleanUpDelegates();

            Unibiller.onBillerReady                     += onBillerReady;
            Unibiller.onPurchaseRefunded                += onRefunded;
            Unibiller.onTransactionsRestored            += onTransactionsRestored;
            Unibiller.onPurchaseCancelled               += onCancelled;
            Unibiller.onPurchaseFailed                  += onFailed;
            Unibiller.onPurchaseCompleteEvent           += onPurchased;
            Unibiller.onListUnverifiedTransactions      += onListUnverifiedTransactions;
        }

        public int CountPurchasableItems()
        {
            return _items == null ? 0 : _items.Length;
        }

        private void CleanUpDelegates()
        {
            Unibiller.onBillerReady                     -= onBillerReady;
            Unibiller.onPurchaseRefunded                -= onRefunded;
            Unibiller.onTransactionsRestored            -= onTransactionsRestored;
            Unibiller.onPurchaseCancelled               -= onCancelled;
            Unibiller.onPurchaseFailed                  -= onFailed;
            Unibiller.onPurchaseCompleteEvent           -= onPurchased;
            Unibiller.onListUnverifiedTransactions      -= onListUnverifiedTransactions;
        }

        public bool IsASpecialOfferActive()
        {
            return _specialOfferActive;
        }

        public long GetSaleTimeRemaining()
        {
            if( _saleEnd == DateTime.MinValue )
            {
                return 0;
            }
            
            DateTime now = Belvevik.Kotr.Context.KotrContext.Instance.DateTimeFactory.UtcNow;
            return (long)Math.Max(0, (_saleEnd - now).TotalMilliseconds );
        }

        public void SetBuyGoldScreen(BuyGoldScreen ui)
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:SetBuyGoldScreen");
            _buyGoldScreenUI = ui;

            if(_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.UserId = SettlementService.GetUserId();

                if(!string.IsNullOrEmpty(_mobileStoreCurrency))
                {
                    _mobileStoreCurrency = _mobileStoreCurrency.ToUpper();
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:SetBuyGoldScreen _mobileStoreCurrency = " + _mobileStoreCurrency);
                    _ui.CurrencyCode = _mobileStoreCurrency;
                    _buyGoldScreenUI.SetupStore(_ui.StoreId, _mobileStoreCurrency);
                }
                else
                {
                    Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:SetBuyGoldScreen null _mobileStoreCurrency");
                    _buyGoldScreenUI.SetupStore(_ui.StoreId, _ui.CurrencyCode);
                }
            }
        }

        public void ClearBuyGoldScreen()
        {
            SetBuyGoldScreen(null);
        }

        public void NotifyUnityOfAllPendingTransactions()
        {
        }

        public void ForceFinishAllPendingTransactions()
        {
            Unibiller.finishAllPendingTransactions();
        }

        public void ForceRetryUnverifiedTransactions()
        {
            Unibiller.retryUnverifiedTransactions();
        }

        public void ListAllUnverifiedTransactions()
        {
            Unibiller.listUnverifiedTransactions();
        }

        public void FinishTransaction(string transactionIdentifier)
        {
            Unibiller.finishTransaction(transactionIdentifier); 
        }

        public void RequestStoreItems(string storeId, string currencyCode)
        {
            //throttle the amount of updates that we request by ensuring
            //we only update every 10 seconds
            if (string.IsNullOrEmpty(storeId) || string.IsNullOrEmpty(currencyCode))
            {
                Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:RequestStoreItems null storeId or currencyCode");
                return;
            }
            
            if (Time.time > _lastTimeRequestedFreshPremiumItems + 10.0f)
            {
                UserAccount userAccount = AccountsService.GetUserAccount();
                _lastTimeRequestedFreshPremiumItems = Time.time;
                PaymentGatewayService.RequestStoreItems(storeId, currencyCode, userAccount.GameSessionId, userAccount.MasterSessionId);
            }
            else
            {
                //if it has happened recently then lets just set the UI with the previously obtained items
                if(_lastUpdatedPremiumItems != null)
                {
                    float temp = _lastTimeGotFreshPremiumItems;
                    RefreshStoreItems(_lastUpdatedPremiumItems);
                    _lastTimeGotFreshPremiumItems = temp;
                }
            }
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            //refresh the screen when we get an update to the store items
            PaymentGatewayService.RegisterStoreItemsUpdateCallback(RefreshStoreItems);
            //show the buy gold screen once we get a response that our receipt for our purchase has been accepted on the backend
            PaymentGatewayService.RegisterReceiptSentCallback(ReceiptValidationReponded);
        }

        public override void OnDestroy()
        {
            CleanUpDelegates();

            if (PaymentGatewayService != null)
            {
                PaymentGatewayService.UnregisterStoreItemsUpdateCallback(RefreshStoreItems);
                PaymentGatewayService.UnRegisterReceiptSentCallback(ReceiptValidationReponded);
                PaymentGatewayService.ClearHandlers();
            }

            base.OnDestroy();
        }

        public void UpdateModel()
        {
            //IOC container is against updating the model with service directly and
            //might not be thread safe
            KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().ScheduleSync();
        }

        private void ReceiptValidationReponded(bool ok, bool duplicate, string transactionID, string errorMessage, int code)
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded");
            if (ok)
            {
                if (duplicate)
                {
                    ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.duplicate." + code);
                    Logger.LogUi(LogLevel.INFO, "BuyGoldScreenMediator:ReceiptValidationReponded was duplicate");
                    if(_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.ClearSpinners();
                    }

                    if (KotrContext.Instance.GameSettings.PaymentsFinishTransactionOnReceiptResponse)
                    {
                        FinishTransaction(transactionID);
                    }
                }
                else
                {
                    ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.validated." + code);
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:ReceiptValidationReponded was ok");
                    if(_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.PurchaseApplied = true;
                    }

                    if (KotrContext.Instance.GameSettings.PaymentsFinishTransactionOnReceiptResponse)
                    {
                        FinishTransaction(transactionID);
                    }
                }
            }
            else
            {
                if(_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.ClearSpinners();
                }

                if (code == 302)
                {
                    if(_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.ShowError(errorMessage);
                    }
                }
                else
                {
                    if(_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.ShowError(errorMessage);
                    }
                }

                ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.receipt.invalid." + code);
                Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:ReceiptValidationReponded was NOT ok");
            }

            if(_buyGoldScreenUI != null && 
               Time.time > _lastTimeNotifyUnityOfAllPendingTransactions + _timeToWaitForRetryNotify &&
               KotrContext.Instance.GameSettings.PaymentsRetryPendingPaymentsOnReceiptResponse)
            {
                _lastTimeNotifyUnityOfAllPendingTransactions = Time.time;
                _buyGoldScreenUI.ScheduleNotifyUnityOfAllPendingTransactions(_timeToWaitForNotify);
            }
        }

        private List<PremiumItem> CorrectPrices(PremiumItems items)
        {
            if (items == null || items.Items == null)
            {
                return null;
            }

            List<PremiumItem> newItems = new List<PremiumItem>();

            foreach (PremiumItem i in items.Items)
            {
                string priceString = null;
                string titleString = null;
                string descriptionString = null;
                
                foreach (PurchasableItem item in _items)
                {
                    // LocalId is nil if the local product definition is not found.
                    if (!string.IsNullOrEmpty(item.LocalId) && item.LocalId == i.ExternalId)
                    {
                        // Display the price that the app store has chosen.
                        if (!string.IsNullOrEmpty(item.localizedPriceString))
                        {
                            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:CorrectPrices have localizedPriceString:" + item.localizedPriceString);
                            priceString = item.localizedPriceString;
                        }
                        else
                        {
                            Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:CorrectPrices no localizedPriceString");
                            priceString = item.priceInLocalCurrency.ToString();
                        }
                        
                        titleString = item.localizedTitle;
                        descriptionString = item.localizedDescription;
                        newItems.Add(new PremiumItem(i, priceString, titleString, descriptionString));
                        break;
                    }
                }
            }
            
            newItems.Sort();
            return newItems;
        }

        public DateTime SaleEnd
        {
            set
            {
                _saleEnd = value;
            }
        }

        private List<ProductDefinition> ConvertPremiumItemsToProductDefinitions(PremiumItems items)
        {
            List<ProductDefinition> productDefinitions = new List<ProductDefinition>();
            foreach (PremiumItem item in items.Items)
            {
                ProductDefinition def = new ProductDefinition(item.ExternalId, PurchaseType.Consumable);
                productDefinitions.Add(def);
            }

            return productDefinitions;
        }

        private void RefreshStoreItems(PremiumItems items)
        {
            if (items != null)
            {
                _lastUpdatedPremiumItems = items;
                _lastTimeGotFreshPremiumItems = Time.time;

                _specialOfferActive = false;
                foreach (PremiumItem item in items.Items)
                {
                    if (item.TypeNum == 2)
                    {
                        _specialOfferActive = true;
                        if (!string.IsNullOrEmpty(item.ValidUntil))
                        {
                            //backend returns a date string in the utc.
                            _saleEnd = DateTimeUtils.ServerToLocalTime(DateTime.Parse(item.ValidUntil, null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal));
                        }
                        else
                        {
                            _saleEnd = DateTime.MinValue;
                        }

                        break;
                    }

                    _saleEnd = DateTime.MinValue;
                }

                _belvevikItemsReady = true;
                Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:RefreshStoreItems belvevik items are ready");
                
                if(UniBillerWasInited)
                {
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:BuyGoldScreenMediator UniBillerWasInited");
                    if (_items == null)
                    {
                        onBillerReady(UnibillState.SUCCESS);
                    }
                }
                else
                {
                    List<ProductDefinition> definitions = ConvertPremiumItemsToProductDefinitions(items);
                    
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:BuyGoldScreenMediator about to Initialise unibiller");
                    //request from Unibill to get a callback when prices are ready
                    Unibiller.Initialise(definitions);
                }
                
                if(UniBillerWasInited &&
                   !string.IsNullOrEmpty(_mobileStoreCurrency) &&
                    _belvevikItemsReady &&
                    _thirdPartyItemsReady)
                {
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:RefreshStoreItems thirdPartyItemsReady items are ready");
                    if (_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.HideWaitingText();
                        _buyGoldScreenUI.ItemsRetrieved = true;
                        _buyGoldScreenUI.ShowProducts(true);
                        _buyGoldScreenUI.CreateBuyGoldRows(CorrectPrices(items));
                    }
                }
            }
            else
            {
                Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:RefreshStoreItems items are null");
                if (_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.CreateBuyGoldRows(null);
                }
            }

            if (_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.ScheduleNotifyUnityOfAllPendingTransactions(_timeToWaitForNotify);
            }
        }

        private PurchasableItem GetItemForPurchaseId(int purchaseId)
        {
            List<PremiumItem> l = PaymentGatewayService.GetCurrentStoreItems().Items;
            string externalId = null;
            foreach(PremiumItem i in l)
            {
                if (i.PriceId == purchaseId)
                {
                    externalId = i.ExternalId;
                    Logger.LogUi(LogLevel.DEBUG, "ExternalId:" + externalId);
                    break;
                }
            }
            
            if(externalId != null)
            {
                foreach (PurchasableItem item in _items)
                {
                    // LocalId is nil if the local product definition is not found.
                    Logger.LogUi(LogLevel.DEBUG, "_items itemid:" + item.LocalId);
                    if (!string.IsNullOrEmpty(item.LocalId) && item.LocalId == externalId)
                    {
                        return item;
                    }
                }
            }
            
            Logger.LogUi(LogLevel.WARN, string.Format("GetItemForPurchaseId Could not match purchaseId:{0}", purchaseId));
            return null;
        }

        public void InitiatePurchase(int purchaseId)
        {
            InitiateIAPPurchase(GetItemForPurchaseId(purchaseId));
        }

        private void InitiateIAPPurchase(PurchasableItem item)
        {
            if(_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.PurchaseApplied = false;
            }

            if (UniBillerWasInited && item != null)
            {
                ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.started." + item.LocalId);
                Logger.LogUi(LogLevel.DEBUG, string.Format("starting purchase of ItemId: {0} , localizedPriceString:{1}", item.LocalId, item.localizedPriceString));
                Unibiller.initiatePurchase(item, String.Empty);
                //buy button changes to "Waiting..." and clears hellighos.
                if(_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.SetWaitingText(L10NUtils.Localize("payment_initiating"));
                }
            }
            else
            {
                ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.failed." + (item != null ? item.LocalId : "null"));
                Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:InitiatePurchase failed to start purchase");

                if (_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.CleanUpBeforeClose();
                    Utilities.ShowAlert(
                        Alert.AlertType.confirmOnly, 
                        L10NUtils.Localize("transaction_failed"),
                        L10NUtils.Localize("transaction_canceled_reason"),
                        _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                }
            }
        }

        #region All events

        void onBillerReady(UnibillState state)
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady");

            if (state == UnibillState.CRITICAL_ERROR)
            {
                List<UnibillError> errors = null;
                string errorString = String.Empty;
                if(Unibiller.Errors.Length > 0)
                {
                    errors = new List<UnibillError>(Unibiller.Errors);
                    errorString = string.Join(",", Unibiller.Errors.Select(x => x.ToString()).ToArray());
                    Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:onBillerReady CRITICAL_ERROR: " + errorString);
                }

                if (_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.CleanUpBeforeClose();
                }

                if (errors != null && errors.Contains(UnibillError.STOREKIT_BILLING_UNAVAILABLE))
                {
                    Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:onBillerReady IAP disabled STOREKIT_BILLING_UNAVAILABLE");
                    if (_buyGoldScreenUI != null)
                    {
                        Utilities.ShowAlert(
                            Alert.AlertType.confirmOnly,
                            L10NUtils.Localize("payment_service_error"),
                            L10NUtils.Localize("payment_service_disabled"),
                            _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                    }
                }
                else if (errors != null && errors.Contains(UnibillError.MISMATCH_PRODUCTS_FROM_STORE))
                {
                    if (_buyGoldScreenUI != null)
                    {
                        Utilities.ShowAlert(
                            Alert.AlertType.confirmOnly,
                            L10NUtils.Localize("payment_service_error"),
                            L10NUtils.Localize("payment_service_noproducts"),
                            _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                    }
                }
                else
                {
                    if (_buyGoldScreenUI != null)
                    {
                        Utilities.ShowAlert(
                            Alert.AlertType.confirmOnly,
                            L10NUtils.Localize("payment_service_error"),
                            string.Format(L10NUtils.Localize("payment_service_failure"), String.Format("Context:CriticalError {0}", errorString)),
                            _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                    }
                }

                _thirdPartyItemsReady = false;
                UniBillerWasInited = false;
            }
            else
            {
                UniBillerWasInited = true;

                if (state == UnibillState.SUCCESS_WITH_ERRORS)
                {
                    Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:onBillerReady Number of Errors:" + Unibiller.Errors.Length);
                    List<UnibillError> errors = null;
                    string errorString = string.Empty;
                    if (Unibiller.Errors.Length > 0)
                    {
                        errors = new List<UnibillError>(Unibiller.Errors);
                        foreach (UnibillError error in errors)
                        {
                            Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:onBillerReady ERRORS:" + error.ToString());
                        }
                            
                        errorString = string.Join(",", Unibiller.Errors.Select(x => x.ToString()).ToArray());
                    }

                    Logger.LogUi(LogLevel.WARN, "BuyGoldScreenMediator:onBillerReady SUCCESS_WITH_ERRORS:" + errorString);

                    if (Unibiller.Errors.Contains(UnibillError.MISSING_PRODUCTS_FROM_INVENTORY))
                    {
                        Utilities.ShowAlert(Alert.AlertType.confirmOnly,
                            L10NUtils.Localize("payment_service_error"),
                            L10NUtils.Localize("payment_missing_data"));
                    }
                }

                Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _thirdPartyItemsReady");
                if(_belvevikItemsReady)
                {
                    Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _belvevikItemsReady");
                }
                
                _items = Unibiller.AllPurchasableItems;
                
                if (_items.Length > 0)
                {
                    foreach(PurchasableItem p in _items)
                    {
                        Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady LocalId: " + p.LocalId);
                    }

                    _thirdPartyItemsReady = true;
                
                    _mobileStoreCurrency = _items[0].isoCurrencySymbol;
                    _mobileStoreLocale = _items[0].countryCode;

                    if (!string.IsNullOrEmpty(_mobileStoreCurrency))
                    {
                        _mobileStoreCurrency = _mobileStoreCurrency.ToUpper();
                        if (_ui != null)
                        {
                            _ui.CurrencyCode = _mobileStoreCurrency;
                        }
                        Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreenMediator:onBillerReady _mobileStoreCurrency:" + _mobileStoreCurrency);
                    }
                }
                else
                {
                    _thirdPartyItemsReady = false;

                    if (_buyGoldScreenUI != null)
                    {
                        _buyGoldScreenUI.CleanUpBeforeClose();
                        Utilities.ShowAlert(
                            Alert.AlertType.confirmOnly,
                            L10NUtils.Localize("payment_service_error"),
                            L10NUtils.Localize("payment_service_noproducts"),
                            _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                    }
                }
            }
        }

        void onRefunded(PurchasableItem item)
        {
            // A refund just came in for the specified item!
            Logger.LogUi(LogLevel.DEBUG, "Transaction Refunded: " + item.LocalId);
        }

        void onTransactionsRestored(bool success)
        {
            Logger.LogUi(LogLevel.DEBUG, "Transactions restored.");
        }

        void onListUnverifiedTransactions(string json)
        {
            if(!string.IsNullOrEmpty(json))
            {
                Logger.LogUi(LogLevel.WARN, "UnverifiedTransactions:" + json);
            }
        }

        void onPurchased(PurchaseEvent purchaseEvent)
        {
            PurchasableItem item = purchaseEvent.PurchasedItem;
            ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.completed." + item.LocalId);

            //pass to the Belvevik server to verify
            string signedData = purchaseEvent.Receipt;

            string store = "apple";
            #if UNITY_ANDROID
            store = "google_play";
            #endif
            
            //decoded for the Belvevik server we need it to be encoded
            
            //start spinning
            if(_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.WaitForDigitToApplyGoldResponse();
            }

            if(!string.IsNullOrEmpty(signedData))
            {
                #region store the receipt
                UserPrefs.StoreReceipt(item.Id, signedData);
                
                _inprogressPurchase = new InprogressPurchase();
                _inprogressPurchase.decimalPrice = item.priceInLocalCurrency.ToString("F2");
                _inprogressPurchase.transactionIdentifier = purchaseEvent.TransactionIdentifier;
                _inprogressPurchase.productId = item.Id;

                //if the setting to not FinishTransaction on Response is set then finish the transaction for now.
                if(!KotrContext.Instance.GameSettings.PaymentsFinishTransactionOnReceiptResponse)
                {
                    FinishTransaction(_inprogressPurchase.transactionIdentifier);
                }

                string instanceAccountId = AccountsService.GetUserAccount().InstanceAccountId;
                
                //spin one final time, fullscreen too since the purchase window is about to close
                if(_buyGoldScreenUI != null)
                {
                    //fullscreen
                    _buyGoldScreenUI.SetWaitingText(L10NUtils.Localize("payment_fulfilling"));
                }
                
                Logger.LogUi(LogLevel.DEBUG, "receipt length:" + signedData.Length);
                string receiptString = signedData;
                bool sendEncoded = true;
                
                if (sendEncoded)
                {
                    byte[] encoded = System.Text.Encoding.UTF8.GetBytes(signedData);
                    receiptString = Convert.ToBase64String(encoded);
                    Logger.LogUi(LogLevel.DEBUG, "encodedReceipt length:" + receiptString.Length);
                }

                _mobileStoreLanguage = CrossComs.GetUserLanguageForPayment();

                if (!string.IsNullOrEmpty(_mobileStoreLanguage))
                {
                    _mobileStoreLanguage = _mobileStoreLanguage.ToLower();
                }

                string privetorLocale = CrossComs.GetUserCountryForPayment();

                if (string.IsNullOrEmpty(privetorLocale))
                {
                    if(!string.IsNullOrEmpty(_mobileStoreLocale))
                    {
                        privetorLocale = _mobileStoreLocale.ToUpper();
                    }
                }
                else
                {
                    privetorLocale = privetorLocale.ToUpper();
                }
                
                Logger.LogUi(LogLevel.DEBUG, "privetorLocale:" + privetorLocale);
                
                if (string.IsNullOrEmpty(_mobileStoreCurrency))
                {
                    Logger.LogUi(LogLevel.WARN, "_mobileStoreCurrency is null or empty");
                }

                string storeData = String.Format("Got a receipt. language:{0} locale:{1} currency:{2}",
                                                 _mobileStoreLanguage, privetorLocale, _mobileStoreCurrency);

                Logger.LogUi(LogLevel.DEBUG, storeData);

                string model = CrossComs.GetDeviceId();
                string thirdpartyId = String.Empty;
                Logger.LogUi(LogLevel.DEBUG, "mobileId:" + model);
                Logger.LogUi(LogLevel.DEBUG, "thirdpartyId:" + thirdpartyId);
                ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.sending_receipt." + item.LocalId);
                
                PaymentGatewayService.SendPurchaseReceipt(purchaseEvent.TransactionIdentifier,
                                                          store, receiptString, model, thirdpartyId, 
                                                          instanceAccountId, storeData,
                                                          _mobileStoreLanguage, privetorLocale, _mobileStoreCurrency);

                Logger.LogUi(LogLevel.DEBUG, String.Format("{0} has now been purchased {1} times.", item.name, Unibiller.GetPurchaseCount(item)));
                #endregion
            }
            else
            {
                ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.no_receipt." + item.LocalId);
                Logger.LogUi(LogLevel.DEBUG, "No receipt for item: " + item.LocalId);

                if (_buyGoldScreenUI != null)
                {
                    _buyGoldScreenUI.CleanUpBeforeClose();
                    Utilities.ShowAlert(
                        Alert.AlertType.confirmOnly,
                        L10NUtils.Localize("transaction_failed"),
                        string.Format(L10NUtils.Localize("transaction_no_receipt"), item.LocalId),
                        _buyGoldScreenUI.CloseAfterErrorAlertCallback);
                }
            }
        }

        void onCancelled(PurchasableItem item)
        {
            ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.canceled." + item.LocalId);
            Logger.LogUi(LogLevel.DEBUG, "Purchase cancelled: " + item.LocalId);
            if (_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.CleanUpBeforeClose();
                Utilities.ShowAlert(
                    Alert.AlertType.confirmOnly,
                    L10NUtils.Localize("transaction_canceled"),
                    L10NUtils.Localize("transaction_canceled_reason"),
                    _buyGoldScreenUI.CloseAfterErrorAlertCallback);
            }
        }
        
        void onFailed(PurchasableItem item)
        {
            ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.purchase.failed." + item.LocalId);
            Logger.LogUi(LogLevel.WARN, "Purchase failed: " + item.LocalId);
            if (_buyGoldScreenUI != null)
            {
                _buyGoldScreenUI.CleanUpBeforeClose();

                Utilities.ShowAlert(
                    Alert.AlertType.confirmOnly,
                    L10NUtils.Localize("transaction_error"),
                    string.Format(L10NUtils.Localize("transaction_failure"), item.LocalId),
                    _buyGoldScreenUI.CloseAfterErrorAlertCallback);
            }
        }
        #endregion
    }
}
