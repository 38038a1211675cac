/*
 * Drives the HUD's gold-store entry. On Start it creates the BuyGoldHudUIMediator, sets fixed
 * store and currency strings and starts a coroutine that ticks once per second. The coroutine asks
 * the mediator for store items when it starts, and again each time its counter passes the
 * configured interval. It also keeps a chest timer label showing the remaining special-offer time.
 * When an offer that was showing ends, the timer group is hidden and store items are requested
 * again at once.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class BuyGoldHudUI : MediatedUi
{
    [SerializeField] private GameObject _chestTimerGroup;
    [SerializeField] private UILabel _chestLabel;
    private bool _saleWasInProgress;
    private bool _started;

    /// <summary>
    /// Overwritten in Start from game settings before the coroutine first reads it.
    /// </summary>
    private int _requestStoreEverySeconds = 30;

    private void Start()
    {
        _requestStoreEverySeconds = KotrContext.Instance.GameSettings.PaymentsProductsRequestInterval;
        _mediator = new BuyGoldHudUIMediator(this);
        UpdateInterval = 1f;
        SetupStoreAndCurrency();
        StartCoroutine(UpdateLabel());
        _started = true;
    }

    private void OnEnable()
    {
        // Unity stops coroutines when an object is disabled, so the coroutine is restarted here;
        // the guard skips the first enable, which comes before Start has created the mediator.
        if (_started)
        {
            StartCoroutine(UpdateLabel());
        }
    }

    public string StoreId { get; protected set; }
    public string CurrencyCode { get; set; }

    #region "Store and Currency"

    private void SetupStoreAndCurrency()
	{
	    SetMyCurrencyCode("USD");
	    SetMyStore("google_play");
	}

    private void SetMyCurrencyCode(string currencyCode)
    {
        CurrencyCode = currencyCode;
    }

    private void SetMyStore(string storeId)
    {
        StoreId = storeId;
    }

    public BuyGoldHudUIMediator Mediator { get { return _mediator as BuyGoldHudUIMediator; } }

	#endregion

    //this is started on Start of Hud
    public IEnumerator UpdateLabel()
    {
        int secondsCount = 0;

        if (Mediator != null)
        {
            if (!string.IsNullOrEmpty(StoreId) && !string.IsNullOrEmpty(CurrencyCode))
            {
                Mediator.RequestStoreItems(StoreId, CurrencyCode);
            }
        }

        while (true)
        {
            if (Mediator != null)
            {
                // The counter is checked before it increments, so with an interval of 30 the
                // request goes out on the 31st tick; if the store or currency is empty the counter
                // is not reset, and the check repeats every second.
                if(secondsCount > _requestStoreEverySeconds)
                {
                    if (Mediator != null)
                    {
                        if (!string.IsNullOrEmpty(StoreId) && !string.IsNullOrEmpty(CurrencyCode))
                        {
                            Mediator.RequestStoreItems(StoreId, CurrencyCode);
                            secondsCount = 0;
                        }
                    }
                }

                bool specialOfferActive = Mediator.IsASpecialOfferActive();

                if (specialOfferActive)
                {
                    _chestTimerGroup.SetActive(true);

                    long offerTimeRemaining = Mediator.GetSaleTimeRemaining();
                    _saleWasInProgress = true;
                    if (offerTimeRemaining > 0)
                    {
                        _chestLabel.text = L10NUtils.LocalizeTime(offerTimeRemaining, true);
                    }
                    else
                    {
                        _chestLabel.text = L10NUtils.Localize("gold_special_offer");
                    }
                }
                else if (_saleWasInProgress)
                {
                    _chestTimerGroup.SetActive(false);
                    _saleWasInProgress = false;
                    if (!string.IsNullOrEmpty(StoreId) && !string.IsNullOrEmpty(CurrencyCode))
                    {
                        Mediator.RequestStoreItems(StoreId, CurrencyCode);
                    }
                }
            }
            secondsCount++;

            yield return new WaitForSeconds(1);
        }
    }
}
