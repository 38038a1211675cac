/*
 * Shows one fill-resources offer, with a resource icon, an amount and a percent of capacity. It
 * also holds a premium gold button that the row creates on its first setup and reuses afterwards.
 * Taps go to the callback given at setup, along with the row's id. BuyUnderway and BuyCompleted
 * switch the button between a spinner and normal, and later setups keep that state.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;

public class FillResourcesRow : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private UILabel _qtyLabel;
    [SerializeField] private UILabel _percentLabel;
    [SerializeField] private SingleResource _singleResource;
#pragma warning restore 0649
	
	private PremiumButton _buyButton;
    private bool _buyUnderway;

    private int _id;

    public delegate void PurchaseFillCallback(int id, PremiumButton button);
    private PurchaseFillCallback _purchaseFillCallback;

    public void SetupRow(int id, ResourceTypes resType, ResourcePurchaseItem item, PurchaseFillCallback buttonCallback)
    {
        // Unpacks the item's amount, capacity percentage and gold cost into the private overload.
        this.SetupRow(id, resType, item.NumResources, item.PercentageCapacity, item.GoldCost, buttonCallback);
    }

    public void BuyCompleted()
    {
        _buyUnderway = false;

        if(_buyButton != null)
        {
            _buyButton.ResetButton();
        }
    }

    public void BuyUnderway()
    {
        _buyUnderway = true;

        if (_buyButton != null)
        {
            _buyButton.ForceSpinner();
        }
    }

    private void ButtonPressed(GameObject button)
    {
        if(_purchaseFillCallback != null)
        {
            _purchaseFillCallback(_id, _buyButton);
        }
    }

    private void SetupRow(int id, ResourceTypes resType, int numResources, int percentageCapacity, int goldCost, PurchaseFillCallback buttonCallback)
	{
        // Created only once per row and parented to it at a fixed local position; later setups
        // reuse the button and only update its price.
        if (_buyButton == null)
        {
            _buyButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", this.gameObject, true).GetComponent<PremiumButton>();
            _buyButton.transform.localPosition = new Vector3(239, -32, -5);
            _buyButton.PremiumValue = goldCost;
            _buyButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
        }

        _id = id;
        // Removing the callback and then adding it keeps repeated setups with the same callback
        // from calling it twice per tap.
        _purchaseFillCallback -= buttonCallback; //clean up
        _purchaseFillCallback += buttonCallback;
        _singleResource.Init(resType, SingleDistrictGridItem.Variant.ACTIVE, SingleDistrictGridItem.Size.LARGE, 0, true);
		_qtyLabel.text = L10NUtils.LocalizeNumber(numResources);
        _percentLabel.text = string.Format(L10NUtils.Localize("fill_resources_percent_cap"), L10NUtils.LocalizeNumber(percentageCapacity));

        _buyButton.PremiumValue = goldCost;
        _buyButton.OnClick -= this.ButtonPressed; //clean up
        _buyButton.OnClick += this.ButtonPressed;

        // While a purchase is underway, the spinner forced by BuyUnderway is kept, so a setup
        // during a purchase does not reset the button.
        if (!_buyUnderway)
        {
            _buyButton.ResetButton();
        }
	}
}
