/*
 * A market row that trades one resource for silver. It shows both amounts with their icons and
 * colours each amount red when it cannot be afforded. A press passes the type, both quantities and
 * the button to the owner's callback. BuyUnderway and BuyCompleted disable and restore the button
 * around a trade.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class TradeResourcesRow: MonoBehaviour
{
	[SerializeField] private UILabel _qtySilverLabel;
	[SerializeField] private UILabel _qtyRestSilverLabel;
	[SerializeField] private UINetworkImageButton _buyButton;
	[SerializeField] private UIEventListener _buyButtonListener; 
	[SerializeField] private SingleResource _silverSingleResource;
	[SerializeField] private SingleResource _resSingleResource;
	private int _silverQty;
	private int _resQty;
	private ResourceTypes _resType;
	public delegate void TradeResourcesCallback(ResourceTypes resType, int silverQty,  int resQty, UINetworkImageButton button);
	private TradeResourcesCallback _tradeCallback;
	private bool _buyUnderway;
	private bool _canAffordSilver;
	private bool _canAffordResource;
	private bool _started;
	
	private void ButtonPressed(GameObject button)
	{
		if(_tradeCallback != null)
		{
			_tradeCallback(_resType, _silverQty, _resQty, _buyButton);	
		}
	}
	
	private void Start()
	{
		// Calls to BuyUnderway or BuyCompleted made before Start only record the flag; Start and
		// OnEnable then apply it along with the affordability colours.
		_started = true;
		CorrectButtonState();
	}
	
	private void OnEnable()
	{
		CorrectButtonState();
	}
	
	public void BuyCompleted()
	{
		_buyUnderway = false;
		if(_started)
		{
			CorrectButtonState();
		}
	}
	
	public void BuyUnderway()
	{
		_buyUnderway = true;
		if(_started)
		{
			CorrectButtonState();
		}
	}
	
	private void CorrectButtonState()
	{
		if(!_buyUnderway)
		{
			_buyButton.OnNetworkActivityComplete();
			// The silver label is coloured by _canAffordSilver and the resource label by
			// _canAffordResource.
			_qtySilverLabel.color = _canAffordSilver ? Color.white : Utilities.KOTR_Red_Color;
			_qtyRestSilverLabel.color = _canAffordResource ? Color.white : Utilities.KOTR_Red_Color;
			_buyButton.ForceState(_canAffordSilver && _canAffordResource ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kNormal);
		}
		else
		{
			_buyButton.ForceState(UINetworkImageButton.State.kDisabled);
		}
	}
	
	public void SetupRow(int id, ResourceTypes resType, int silverQty, int resQty, TradeResourcesCallback buttonCallback, bool canAffordSilver, bool canAffordResource)
    {
		_silverQty = silverQty;
		_resQty = resQty;
		_resType = resType;
		// Removing the callback before adding it keeps one subscription when the row is set up
		// again with the same callback.
		_tradeCallback -= buttonCallback;
		_tradeCallback += buttonCallback;
		_canAffordSilver = canAffordSilver;
		_canAffordResource = canAffordResource;
		
		// The silver icon is always SILVER; only the second icon follows resType.
		_silverSingleResource.Init(ResourceTypes.SILVER, SingleDistrictGridItem.Variant.ACTIVE, SingleDistrictGridItem.Size.LARGE, 0, true);
		_qtySilverLabel.text = L10NUtils.LocalizeNumber(silverQty);
		
		_resSingleResource.Init(resType, SingleDistrictGridItem.Variant.ACTIVE, SingleDistrictGridItem.Size.LARGE, 0, true);
		_qtyRestSilverLabel.text = L10NUtils.LocalizeNumber(resQty);

		_buyButtonListener.onClick -= ButtonPressed;
		_buyButtonListener.onClick += ButtonPressed;
		
		if(_started)
		{
			CorrectButtonState();
		}
    }  
}
