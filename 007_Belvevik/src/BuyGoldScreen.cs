/*
 * Runs the gold purchase screen under the UI state manager. InitUIFromCache borrows the mediator
 * from the HUD's BuyGoldHudUI, and ShowUI plays the show tween and calls Setup. Setup requests
 * store items once both the store id and the currency are set. Product loading and purchase
 * application each have a named timeout coroutine, of 15 and 25 seconds. Each shows an error and
 * closes the screen unless ItemsRetrieved or PurchaseApplied is set true first. CreateBuyGoldRows
 * rebuilds the product column, a once-per-second invoke keeps the offer expiry text current, and
 * ReturnUIToCache detaches the mediator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class BuyGoldScreen : MonoBehaviour, IUIManaged
{
#pragma warning disable 0649
    [SerializeField] private UILabel _waitingSpinnerText;
    [SerializeField] private GameObject _waitingSpinnerGroup;

    [SerializeField] private GameObject _noSpecialOfferGroup;
    [SerializeField] private GameObject _specialOfferGroup;

	[SerializeField]	private DigitWidgetContainer	 _column;

    [SerializeField]    private UILabel _errorText;
	[SerializeField]	private	UIImageButton	_closeButton;
    [SerializeField] private TweenGroup _showHideGroup;
    [SerializeField] private UIAtlas _atlas;
    [SerializeField] private UILabel _offerExpiresText;
#pragma warning restore 0649

    private IUIStateManager _stateManager;
    private List<PremiumItem> _premiumItems;
    private BuyGoldHudUIMediator _mediator;
    
    private bool _showDebugButtons;
    
    private bool _itemsRetrieved;
    /// <summary>
    /// Setting this true stops the product-loading timeout and, when game settings ask for it, has
    /// the mediator retry pending payments; setting it false starts nothing.
    /// </summary>
    public bool ItemsRetrieved
    {
        get { return _itemsRetrieved; }
        set
        {
            _itemsRetrieved = value;

            if (_itemsRetrieved)
            {
                // StopCoroutine with a name only stops coroutines started by StartCoroutine with
                // that same name, which is why every timeout here is started by string.
                StopCoroutine("ProblemGettingProductsEncountered");

                if (KotrContext.Instance.GameSettings.PaymentsRetryPendingPaymentsOnGotProducts)
                {
                    CallNotifyUnityOfAllPendingTransactions();
                }
            }
        }
    }

    /// <summary>
    /// Stops all three named coroutines; the spinner group is left as it is.
    /// </summary>
    public void ClearSpinners()
    {
        StopCoroutine("CheckNetwork");
        StopCoroutine("ProblemGettingProductsEncountered");
        StopCoroutine("ProblemDoingPurchaseEncountered");
    }

    private bool _purchaseApplied;
    /// <summary>
    /// Setting this true stops the purchase timeout and shows a success alert whose confirm closes
    /// the screen.
    /// </summary>
    public bool PurchaseApplied
    {
        get { return _purchaseApplied; }
        set
        {
            _purchaseApplied = value;

            if (_purchaseApplied)
            {
                StopCoroutine("ProblemDoingPurchaseEncountered");

                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("payment_service_purchase_tile"), L10NUtils.Localize("payment_service_purchase_body"), this.CloseAfterErrorAlertCallback);
            }
        }
    }

    /// <summary>
    /// Sent with the init_checkout external call and written to the purchase log; nothing in this
    /// class assigns it.
    /// </summary>
    public string UserId;

    private string _storeId;
    public string StoreId
    {
        get { return _storeId; }
        private set { _storeId = value; }
    }

    private string _currencyCode;
    public string CurrencyCode
    {
        get { return _currencyCode; }
        private set { _currencyCode = value; }
    }

    public void ShowProducts(bool show)
    {
        _column.gameObject.SetActive(show);
    }

    /// <summary>
    /// Reads the dev-tools flag, caches the state manager and wires the close button; Awake runs
    /// once per object, so the click listener is not added twice.
    /// </summary>
    private void Awake()
    {
        var config = ClientSingleton.Instance.GameConfig;

        if (config.ShowDevTools)
        {
            _showDebugButtons = true;
        }

        _stateManager = ClientSingleton.Instance.UIStateManager;
        
        UIEventListener.Get(_closeButton.gameObject).onClick += this.OnCloseClick;
    }

    /// <summary>
    /// The mediator updates the model before the screen hides; without a mediator that step is
    /// skipped.
    /// </summary>
    protected void OnCloseClick(GameObject go)
    {
        if (_mediator != null)
        {
            _mediator.UpdateModel();
        }

        this.Close();
    }

	/// <summary>
	/// Each transaction handler takes one string, and only TransactionFailed uses it, as the alert
	/// body; the completed, failed and canceled handlers all end by asking the mediator to update
	/// the model.
	/// </summary>
	public void TransactionCompleted(string emptyParm)
	{
        Logger.LogUi(LogLevel.DEBUG, "Transaction Completed");
        if (_mediator != null)
        {
            _mediator.UpdateModel();
        }
	}
	
	public void TransactionFailed(string reason)
	{
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_failed"), reason);
        if (_mediator != null)
        {
            _mediator.UpdateModel();
        }
	}
	
	public void TransactionCanceled(string emptyParm)
	{
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("transaction_canceled"), L10NUtils.Localize("transaction_canceled_reason"));
        if (_mediator != null)
        {
            _mediator.UpdateModel();
        }
	}
	
	public void TransactionStarted(string emptyParm)
	{
        Logger.LogUi(LogLevel.DEBUG, "Transaction started");
	}

	public void CloseGoldStore()
	{
        if (_mediator != null)
        {
            _mediator.UpdateModel();
        }
		this.Close();
	}

    public void Close()
    {
        _stateManager.HideUI(this.gameObject);
	}

    /// <summary>
    /// The screen closes once the alert is confirmed.
    /// </summary>
    public void ShowError(string message)
    {
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("payment_service_error"), message, this.CloseAfterErrorAlertCallback);
    }

    /// <summary>
    /// Waits 25 seconds; if PurchaseApplied was not set in that time, it hides the spinner and
    /// products and shows a timeout error that closes the screen on confirm.
    /// </summary>
    private IEnumerator ProblemDoingPurchaseEncountered()
    {
        yield return new WaitForSeconds(25);

        if (!PurchaseApplied)
        {
            this.HideWaitingText();
            this.ShowProducts(false);
            Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:ProblemDoingPurchaseEncountered");
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("payment_service_error"), string.Format(L10NUtils.Localize("payment_service_failure"), "Context:ProblemDoingPurchaseEncountered Timeout"), this.CloseAfterErrorAlertCallback);
        }
        yield return null;
    }

    /// <summary>
    /// Invoke by name needs the string to match the method name exactly; the delay is in seconds.
    /// </summary>
    public void ScheduleNotifyUnityOfAllPendingTransactions(float delay)
    {
        Invoke("CallNotifyUnityOfAllPendingTransactions", delay);
    }

    private void CallNotifyUnityOfAllPendingTransactions()
    {
        if(_mediator != null)
        {
            _mediator.NotifyUnityOfAllPendingTransactions();
        }
    }

    public void CleanUpBeforeClose()
    {
        this.HideWaitingText();
        this.ShowProducts(false);

        StopCoroutine("ProblemGettingProductsEncountered");
        StopCoroutine("ProblemDoingPurchaseEncountered");
    }

    /// <summary>
    /// Yields one frame and ends.
    /// </summary>
    private IEnumerator CheckNetwork()
    {
        yield return null;
	}

    /// <summary>
    /// Waits 15 seconds after Setup requests items; if ItemsRetrieved is still false, it replaces
    /// the spinner with a timeout error alert that closes the screen.
    /// </summary>
    private IEnumerator ProblemGettingProductsEncountered()
    {
        yield return new WaitForSeconds(15);

        if (!ItemsRetrieved)
        {
            this.HideWaitingText();
            this.ShowProducts(false);
            Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:ProblemGettingProductsEncountered");
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("payment_service_error"), string.Format(L10NUtils.Localize("payment_service_failure"), "Context:ProblemGettingProductsEncountered Timeout"), this.CloseAfterErrorAlertCallback);
        }
        yield return null;
    }

    public void CloseAfterErrorAlertCallback(Alert.Action action)
    {
        this.Close();
    }

    /// <summary>
    /// Resets both flags, hides the products behind the "getting products" spinner and attaches the
    /// mediator if this screen has none.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        this.ItemsRetrieved = false;
        this.PurchaseApplied = false;
        this.ShowProducts(false);
        this.SetWaitingText(L10NUtils.Localize("payment_getting_products"));
        this.AddMediatorIfNeeded();
    }

    /// <summary>
    /// The button's activity ends at once; waiting for the purchase result is handled separately,
    /// by WaitForDigitToApplyGoldResponse.
    /// </summary>
    private void InitatePurchase(int purchaseId, UINetworkImageButton button)
    {
        Logger.LogUi(LogLevel.DEBUG, "init_checkout this.UserId:" + this.UserId + "purchaseId:" + purchaseId);

        if (_mediator != null)
        {
            _mediator.InitiatePurchase(purchaseId);
        }

        button.OnNetworkActivityComplete();
    }

    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, hence the activeInHierarchy check;
    /// when the object is inactive, no purchase timeout runs.
    /// </summary>
    public void WaitForDigitToApplyGoldResponse()
    {
        this.PurchaseApplied = false;

        if(gameObject.activeInHierarchy)
        {
            StartCoroutine("ProblemDoingPurchaseEncountered");
        }
    }

    /// <summary>
    /// Setting both values reruns Setup, so the call that fills the last missing value triggers the
    /// store request.
    /// </summary>
    public void SetupStore(string store, string currency)
    {
        StoreId = store;
        CurrencyCode = currency;
        Setup();
    }

    /// <summary>
    /// Only logs until both the currency and the store id are non-empty. The "privetor" store id
    /// goes through Application.ExternalCall with the user id. Any other store starts the 15-second
    /// product timeout when the object is active and asks the mediator for items.
    /// </summary>
    private void Setup()
    {
        if (!string.IsNullOrEmpty(this.CurrencyCode) && !string.IsNullOrEmpty(this.StoreId))
        {
            if (this.StoreId.Equals("privetor"))
            {
                Application.ExternalCall("init_checkout", this.UserId, null);
            }
            else if (_mediator != null)
            {
                if(gameObject.activeInHierarchy)
                {
                    StartCoroutine("ProblemGettingProductsEncountered");
                }

                Logger.LogUi(LogLevel.DEBUG, "RequestStoreItems() called");
                Logger.LogUi(LogLevel.DEBUG, "CurrencyCode:" + this.CurrencyCode + " StoreId:" + this.StoreId);
                _mediator.RequestStoreItems(this.StoreId, this.CurrencyCode);
            }
            else
            {
                Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen:Setup _mediator is null");
            }
        }
        else
        {
            Logger.LogUi(LogLevel.DEBUG, "Setup() not ready yet. CurrencyCode:" + this.CurrencyCode + " StoreId:" + this.StoreId);
        }
    }

    public void SetWaitingText(string text)
    {
        _waitingSpinnerText.text = text;
        _waitingSpinnerGroup.SetActive(true);
	}

	public void HideWaitingText()
	{
        if (this._waitingSpinnerGroup != null)
        {
            this._waitingSpinnerGroup.SetActive(false);
        }
	}

	/// <summary>
	/// Rebuilds the column from scratch. The first item with TypeNum 2 becomes a big special-offer
	/// row and starts the expiry ticker. Every other item, later TypeNum 2 items included, becomes
	/// a normal row followed by a 2-pixel divider. A 1-pixel divider goes before the first normal
	/// row only if no special offer came earlier. For [offer, a, b] the order is Big, a, div, b,
	/// div; for [a, offer, b] it is thin div, a, div, Big, b, div. A null list leaves the column
	/// empty and shows the no-offer group.
	/// </summary>
	public void CreateBuyGoldRows(List<PremiumItem> items)
	{
		_column.ClearWidgets(true);
        _premiumItems = items;

        var widgets = new List<GameObject>();
        bool firstGroup = false;
        bool specialOfferFound = false;

        if (items != null)
        {
            foreach (var item in _premiumItems)
            {
                if (!specialOfferFound && item.TypeNum == 2/*special offer*/)
                {
                    CancelInvoke("UpdateofferExipryTime");
                    InvokeRepeating("UpdateofferExipryTime", 0, 1);

                    var row = Utilities.InstantiatePrefab("BigBuyGoldRow").GetComponent<BuyGoldRow>();
                    row.SetupRow(item, this.InitatePurchase);
                    row.name = item.VirtualName;
                    widgets.Add(row.gameObject);
                    specialOfferFound = true;
                }
                else
                {
                    if (!specialOfferFound && !firstGroup)
                    {
                        Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
                        divider.SpriteAtlas = _atlas;
                        divider.SizePixelSize(458, 1, false, 500, Divider.FivePointPivot.Left);
                        divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -2);
                        widgets.Add(divider.gameObject);
                        firstGroup = true;
                    }

                    var row = Utilities.InstantiatePrefab("BuyGoldRow").GetComponent<BuyGoldRow>();
                    row.SetupRow(item, this.InitatePurchase);
                    row.name = item.VirtualName;
                    widgets.Add(row.gameObject);

                    Divider divider2 = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
                    divider2.SpriteAtlas = _atlas;
                    divider2.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
                    divider2.SizePixelSize(458, 2, false, 500, Divider.FivePointPivot.Left);
                    widgets.Add(divider2.gameObject);
                }
            }
        }

        _specialOfferGroup.SetActive(specialOfferFound);
        _noSpecialOfferGroup.SetActive(!specialOfferFound);
		_column.AddWidgetsInOrder(widgets, true);
	}

    /// <summary>
    /// Shows the expiry text only while time remains and cancels its own repeat once the time
    /// reaches zero; without a mediator it keeps repeating without changing anything.
    /// </summary>
    private void UpdateofferExipryTime()
    {
        if (_mediator != null)
        {
            long offerTimeRemaining = _mediator.GetSaleTimeRemaining();
            _offerExpiresText.gameObject.SetActive(offerTimeRemaining > 0);
            if (offerTimeRemaining > 0)
            {
                _offerExpiresText.text = string.Format(L10NUtils.Localize("offer_expires_in"), L10NUtils.LocalizeTime(offerTimeRemaining, true));
            }
            else
            {
                CancelInvoke("UpdateofferExipryTime");
            }
        }
    }

	/// <summary>
	/// Relies on an object named GoldChestHud carrying a BuyGoldHudUI whose Start has already
	/// created the mediator, then registers this screen with that mediator.
	/// </summary>
	private void AddMediatorIfNeeded()
	{
        if (_mediator == null)
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:AddMediatorIfNeeded Creating mediator");
            _mediator = GameObject.Find("GoldChestHud").GetComponent<BuyGoldHudUI>().Mediator;
            _mediator.SetBuyGoldScreen(this);
        }
        else
        {
            Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:AddMediatorIfNeeded Already have mediator");
        }
	}
    
    #region IUIManaged

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Cancelling first keeps a second repeating invoke from stacking on one left running by
        // CreateBuyGoldRows or an earlier show.
        CancelInvoke("UpdateofferExipryTime");
        InvokeRepeating("UpdateofferExipryTime", 0, 1);

        Logger.LogUi(LogLevel.DEBUG, "BuyGoldScreen:ShowUI called");
        ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.screen.opened");

        this.ShowProducts(false);
        if (Application.isWebPlayer) { ClientSingleton.Instance.ScreenManager.ChangeFullscreen(active: false); }

        // Rebinds the state manager's callback, with the same target and method, as the tween
        // group's delegate type; this works only if both delegate types share a signature.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play(true);

        if (!this.gameObject.activeSelf)
        {
            Logger.LogUi(LogLevel.ERROR, "BuyGoldScreen must be active");
        }

        // The flags and spinner are reset on every show, so the timeouts started by Setup judge
        // only this visit's results.
        this.ItemsRetrieved = false;
        this.PurchaseApplied = false;
        this.SetWaitingText(L10NUtils.Localize("payment_getting_products"));

        // Without a mediator, no store request or timeout starts here.
        if (_mediator != null)
        {
            this.Setup();

            if (gameObject.activeInHierarchy)
            {
                StartCoroutine("CheckNetwork");
            }
        }
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        CancelInvoke("UpdateofferExipryTime");
        ClientSingleton.Instance.MetricsManager.SendMetricsEvent("iap.screen.closed");

        this.CleanUpBeforeClose();

        // Uses the same delegate conversion as ShowUI; Play(false) is the counterpart of ShowUI's
        // Play(true).
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play(false);
    }

    public void ReturnUIToCache()
    {
        // Requires a mediator to be attached, as InitUIFromCache ensures; the mediator drops its
        // link to this screen before this screen drops its own.
        _mediator.ClearBuyGoldScreen();
        _mediator = null;
    }

    #endregion
}
