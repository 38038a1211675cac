/*
 * Shows one gold package row and forwards taps on its buy button, together with the package's
 * price id, to the callback given at setup.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model.Platform;

public class BuyGoldRow : MonoBehaviour
{
#pragma warning disable 0649
	[SerializeField]	private UILabel		_qtyLabel;
    [SerializeField] private UILabel _freeQtyLabel;
	[SerializeField]	private UILabel		_priceLabel;
	[SerializeField]	private UINetworkImageButton		_buyButton;
    [SerializeField] private UIEventListener    _buyButtonListener;
#pragma warning restore 0649

    private int _id;

    public delegate void PurchaseGoldCallback(int id, UINetworkImageButton button);
    private PurchaseGoldCallback _purchaseGoldCallback;

    public void SetupRow(PremiumItem item, PurchaseGoldCallback buttonCallback)
    {
        // A store-supplied localized price is used when present; otherwise Price and Currency are
        // localized here. An empty BonusValue leaves the offer text null, which hides the
        // free-quantity label.
        string localPrice = item.LocalizedPrice ?? L10NUtils.LocalizeMoney(item.Price, item.Currency);
        string bonusPercent = string.IsNullOrEmpty(item.BonusValue) ? null : string.Format(L10NUtils.Localize("offer_includes"), item.BonusValue);
        SetupRow(item.PriceId, item.VirtualGoodQuantity, localPrice, item.LocalizedTitle, item.LocalizedDescription, bonusPercent, buttonCallback);
    }

    private void ButtonPressed(GameObject button)
    {
        if (_purchaseGoldCallback != null)
        {
            // Passes the PriceId stored at setup, not anything taken from the tapped object.
            _purchaseGoldCallback(_id, _buyButton);
        }
	}

    private void SetupRow(int id, int qty, string combinedPriceAndCurrency, string localizedTitle, string localizedDescription, string offerText, PurchaseGoldCallback buttonCallback)
	{
        _id = id;
        // Removing the callback and then adding it keeps a repeated setup with the same callback
        // from firing it twice per tap.
        _purchaseGoldCallback -= buttonCallback; //clean up
        _purchaseGoldCallback += buttonCallback;
        _qtyLabel.text = L10NUtils.LocalizeNumber(qty);
        _priceLabel.text = combinedPriceAndCurrency;

        if (!string.IsNullOrEmpty(offerText))
        {
            _freeQtyLabel.gameObject.SetActive(true);
            _freeQtyLabel.text = offerText;
        }
        else
        {
            _freeQtyLabel.gameObject.SetActive(false);
        }

        _buyButtonListener.onClick -= this.ButtonPressed; //clean up
		_buyButtonListener.onClick += this.ButtonPressed;
        // Returns the button to its normal state and ends its network activity, so any busy state
        // left from an earlier tap is cleared.
        _buyButton.SetState(UINetworkImageButton.State.kNormal);
        _buyButton.OnNetworkActivityComplete();
	}
}
