/*
 * Runs the market screen, which has two modes picked by radio buttons. One mode trades resources
 * for silver in a column of TradeResourcesRow entries. The other buys fill packs for the selected
 * resource in up to four FillResourcesRow entries. A MarketTradeScreenMediator supplies data by
 * calling UpdateGetSilverUI, UpdateFillResourcesUI, SetTradeCap and SetTradeQuantities, and it
 * carries out purchases. The screen relays row clicks back to the mediator and toggles rows'
 * underway state around each purchase. The UI state manager shows, hides and caches the screen,
 * calling InitUIFromCache, ShowUI, HideUI and ReturnUIToCache.
 */
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using System.Collections.Generic;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.StateManager.API;
using System;
using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.Kotr.Services.Context;

public class MarketTradeScreen : MediatedUi, IUIManaged
{
	public delegate void SimpleEvent();
	
	[SerializeField] private List<RadioButton> _screenSelectionButtons; 
	[SerializeField] private GameObject _tradeResourcesGroup;
	[SerializeField] private UIImageButton _minusButton;
	[SerializeField] private UIImageButton _plusButton;
	[SerializeField] private DigitWidgetContainer _tradeColumnLeft;
	[SerializeField] private UILabel _tradeQtyLabel;
	[SerializeField] private UILabel _tradeCapLabel;
	
	[SerializeField] private GameObject _buyResourcesGroup;
	[SerializeField] private List<RadioButton> _resourceTypeButtons; 
	[SerializeField] private List<GameObject> _resourceTabBGs; 
	[SerializeField] private DigitWidgetContainer _column;
	
	[SerializeField] private UIImageButton _closeButton;
	[SerializeField] private TweenGroup _showHideGroup;
	
	[SerializeField] private ResourceTypes _selectedResourceType;
	[SerializeField] private UILabel _capacityLabel;
	[SerializeField] private UITexture _resourceTexture;
	[SerializeField] private UIAtlas _hudAtlas;
	public SimpleEvent OnResourceTypeChange;
	
	/// <summary>
	/// A resource-type button's index picks from this list: 0 is SILVER, 1 TIMBER, 2 STONE, 3 ORE
	/// and 4 FOOD. _resourceTabBGs uses the same indices.
	/// </summary>
	private List<ResourceTypes> _orderResourceTypes = new List<ResourceTypes>{
		ResourceTypes.SILVER,ResourceTypes.TIMBER,
		ResourceTypes.STONE,ResourceTypes.ORE,
		ResourceTypes.FOOD};
	
	private IUIStateManager _stateManager;
	/// <summary>
	/// This array holds the trade step sizes set by SetTradeQuantities. _tradeQuantityIndex points
	/// at the current step, and TradeQty mirrors that entry.
	/// </summary>
	private int[] _tradeQuantities;
	private int _tradeQuantityIndex;
	/// <summary>
	/// Holds the resource across the warning alert, so ConfirmTradeResourceForSilver knows what to
	/// trade once the user answers.
	/// </summary>
	private ResourceTypes _attemptResource;
	private List<GameObject> _getSilverColItems = new List<GameObject>();
	private bool	_fillResourcesRowsCreated = false;
	/// <summary>
	/// Keyed by resource type, so each type can have only one trade row.
	/// </summary>
	private Dictionary<ResourceTypes, TradeResourcesRow> _tradeResourcesRows = new Dictionary<ResourceTypes, TradeResourcesRow>();
    
	private readonly int MaxFillResourceRows = 4;
	/// <summary>
	/// Sized to match MaxFillResourceRows. The entries stay null until UpdateFillResourcesUI first
	/// builds the rows.
	/// </summary>
	private FillResourcesRow[] _fillResourcesRows = new FillResourcesRow[4];
	public int TradeQty{get; private set;}
	
	protected override void Awake()
	{
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
		ResetMediator();
		
		_tradeQuantityIndex = 0;
		// Awake reads the first trade step. _tradeQuantities must therefore be non-null and
		// non-empty by now; the only call before this is the mediator construction in
		// ResetMediator.
		TradeQty = _tradeQuantities[_tradeQuantityIndex];
		_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		_minusButton.gameObject.GetComponent<UIEventListener>().onClick += MinusClicked;
		_plusButton.gameObject.GetComponent<UIEventListener>().onClick += PlusClicked;
		// The index starts at 0, so there is no smaller step to go to.
		_minusButton.enabled = false;
	
		foreach(RadioButton b in _screenSelectionButtons)
		{
			if(b != null)
			{
				b.onStateChange += ScreenModeChange;
			}
		}
		
		
		foreach(RadioButton b in _resourceTypeButtons)
		{
			if(b != null)
			{
				b.onStateChange -= ResourceTypeChange;
				b.onStateChange += ResourceTypeChange;
			}
		}
	}

	public void BuySilverUnderway()
	{
		foreach(TradeResourcesRow row in _tradeResourcesRows.Values)
		{
			row.BuyUnderway();
		}
		
	}

	public void BuySilverComplete()
	{
		foreach(TradeResourcesRow row in _tradeResourcesRows.Values)
		{
			row.BuyCompleted();
		}
		// The clip is loaded in InitUIFromCache, so it is null before the screen has been
		// initialised from the cache.
		ClientSingleton.Instance.AudioManager.PlaySoundClip(_sliverSfx);
	}
	
	public void FillResourcesUnderway()
	{
		foreach(RadioButton b in _resourceTypeButtons)
		{
			if(b != null)
			{
				// Turning off the tab colliders stops the selected resource type, which
				// InitatePurchase sends with the purchase, from changing until
				// FillResourcesComplete turns them back on.
				b.collider.enabled = false;
			}
		}
		
		foreach(FillResourcesRow row in _fillResourcesRows)
		{
			row.BuyUnderway();
		}
	}
	
	public void FillResourcesComplete()
	{
		foreach(RadioButton b in _resourceTypeButtons)
		{
			if(b != null)
			{
				b.collider.enabled = true;
			}
		}
		foreach(FillResourcesRow row in _fillResourcesRows)
		{
			row.BuyCompleted();
		}
	}
	
	public ResourceTypes ResourceTypeSelected
	{
		get
		{
			return _selectedResourceType;
		}
		private set
		{
			_selectedResourceType = value;
			
			// The asset name comes from the enum name in lower case; for example, ORE loads
			// "marketplace/market_resource_ore".
			string textureFilename = "marketplace/market_resource_" + _selectedResourceType.ToString().ToLower();

			_resourceTexture.mainTexture = ClientSingleton.Instance.AssetBundleManager.LoadAsset(textureFilename, typeof(Texture2D)) as Texture2D;
			
			if(OnResourceTypeChange != null)
			{
				OnResourceTypeChange();
			}
			
			
		}
	}
	

	protected void MinusClicked(GameObject button)
	{
		// Worked example with steps {100, 500, 1000} at index 1: minus moves to index 0 and sets
		// TradeQty to 100. That disables minus and enables plus, because 0 < 2.
		if(_tradeQuantityIndex > 0)
		{
			_tradeQuantityIndex--;
			TradeQty = _tradeQuantities[_tradeQuantityIndex];
			_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		}
		if(_tradeQuantityIndex == 0)
		{
			_minusButton.enabled = false;
		}
		if(_tradeQuantityIndex < _tradeQuantities.Length - 1)
		{
			_plusButton.enabled = true;
		}
		
		((MarketTradeScreenMediator)_mediator).RefreshTradeUI();
	}
	
	protected void PlusClicked(GameObject button)
	{
		// With the same steps at index 1, plus moves to index 2 and sets TradeQty to 1000. That
		// disables plus and keeps minus enabled.
		if(_tradeQuantityIndex < _tradeQuantities.Length - 1)
		{
			_tradeQuantityIndex++;
			TradeQty = _tradeQuantities[_tradeQuantityIndex];
			_tradeQtyLabel.text = L10NUtils.LocalizeNumber(TradeQty);
		}
		
		if(_tradeQuantityIndex >= _tradeQuantities.Length - 1)
		{
			_plusButton.enabled = false;
		}
		
		if(_tradeQuantityIndex > 0)
		{
			_minusButton.enabled = true;
		}
		
		((MarketTradeScreenMediator)_mediator).RefreshTradeUI();
		
	}
	

	protected void OnCloseClick(GameObject go)
	{
		Close();
	}

	public void Close()
	{
		_stateManager.HideUI(this.gameObject);
	}


	public void InitUIFromCache (params object[] args)
	{
		if (args.Length < 1)
		{
			Logger.LogUi(LogLevel.WARN, string.Format("InitUIFromCache for MarketTradeScreen requires all the args describing the target Kingdom to open"));
			return;
		}
		if (_mediator == null)
		{
			ResetMediator();
		}
		
		// args[0] must be a boxed int screen index: 0 shows the trade group and 1 the buy group.
		int modeToUse = (int)args[0];
		
		// ScreenModeChange is subscribed to these buttons, so checking one switches the mode and
		// refreshes the content.
		_screenSelectionButtons[modeToUse].isChecked = true;
		
		_sliverSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/silver_collect",typeof(AudioClip)) as AudioClip;

	}
	
	private void ScreenModeChange(bool active, RadioButton button)
	{
		if(active)
		{
			// Clearing both columns makes the refresh that follows rebuild the rows for the chosen
			// mode.
			ResetUI();
			
			if(_screenSelectionButtons.IndexOf(button) == 0)
			{
				_tradeResourcesGroup.SetActive(true);
				_buyResourcesGroup.SetActive(false);
			}
			else if(_screenSelectionButtons.IndexOf(button) == 1)
			{
				_tradeResourcesGroup.SetActive(false);
				_buyResourcesGroup.SetActive(true);
			}

			((MarketTradeScreenMediator)_mediator).ManualRefresh();
		}
	}
	
	private void ResourceTypeChange(bool active, RadioButton button)
	{
		if(active)
		{
			// The changed button's index picks both the resource type and its tab background.
			ResourceTypeSelected = _orderResourceTypes[_resourceTypeButtons.IndexOf(button)];
			_resourceTabBGs[_resourceTypeButtons.IndexOf(button)].SetActive(true);
			// The mediator is checked for null because this can fire before the mediator exists or
			// after it has been removed.
			if(_mediator != null)
			{
				((MarketTradeScreenMediator)_mediator).RefreshTradeUI();
				((MarketTradeScreenMediator)_mediator).ManualRefresh();
			}
		}
		else
		{
			_resourceTabBGs[_resourceTypeButtons.IndexOf(button)].SetActive(false);
		}
		
		
	}
	
	/// <summary>
	/// FillResourcesRow calls this with the index of its item in the purchase list as purchaseId.
	/// </summary>
	private void InitatePurchase(int purchaseId, PremiumButton button)
	{
		FillResourcesUnderway();
		Logger.LogUi(LogLevel.DEBUG, "Buying Resources Fill Item:" + purchaseId);
		((MarketTradeScreenMediator)_mediator).FillResources(purchaseId, ResourceTypeSelected);
	}
	
	private void AttemptInitateTradeResourceForSilver(ResourceTypes forResource, int silverQty,  int resQty, UINetworkImageButton button)
	{
		_attemptResource = forResource;
		
		// The check is on silver: the warning shows if the silver received would go over the
		// silver cap.
		if(ShouldWarn(ResourceTypes.SILVER, silverQty) )
		{
			Utilities.ShowAlert(Alert.AlertType.continueOrCancel, L10NUtils.Localize("market_warning_title"), L10NUtils.Localize("market_warning"), ConfirmTradeResourceForSilver);
		}
		else
		{
			ConfirmTradeResourceForSilver(Alert.Action.confirmed);
		}
	}
	
	private void ConfirmTradeResourceForSilver(Alert.Action action)
	{
		// The rows are marked underway before branching. A cancel completes them straight away,
		// which turns the buy buttons back on. The trade sends TradeQty, not the quantities the
		// row passed in.
		BuySilverUnderway();
		if(action == Alert.Action.confirmed)
		{
			((MarketTradeScreenMediator)_mediator).BuySilver(_attemptResource, TradeQty);
		}
		else
		{
			BuySilverComplete();
		}
	}
	
	/// <summary>
	/// Returns true when the current amount plus the incoming amount exceeds the cap for that type.
	/// For example, silver 900 with cap 1000 and an amount of 200 gives 1100 &gt; 1000, so it
	/// returns true.
	/// </summary>
	private bool ShouldWarn(ResourceTypes type, int amount)
	{
		bool result = false;
		switch(type)
		{
		case ResourceTypes.FOOD:
			if(SettlementService.GetCurrentResources().Food + amount > SettlementService.GetCurrentResources().ResourceCaps.Food)
			{
				result = true;
			}
			break;
		case ResourceTypes.ORE:
			if(SettlementService.GetCurrentResources().Ore + amount > SettlementService.GetCurrentResources().ResourceCaps.Ore)
			{
				result = true;
			}
			break;
		case ResourceTypes.STONE:
			if(SettlementService.GetCurrentResources().Stone + amount > SettlementService.GetCurrentResources().ResourceCaps.Stone)
			{
				result = true;
			}
			break;
		case ResourceTypes.TIMBER:
			if(SettlementService.GetCurrentResources().Timber + amount > SettlementService.GetCurrentResources().ResourceCaps.Timber)
			{
				result = true;
			}
			break;
		case ResourceTypes.SILVER:
			if(SettlementService.GetCurrentResources().Silver + amount > SettlementService.GetCurrentResources().ResourceCaps.Silver)
			{
				result = true;
			}
			break;
		}
		
		return result;
	}
	
	public void UpdateGetSilverUI(List<MarketResource> tradeResources, ResourceQuery query)
	{
		// Rows are built only when the item list is empty, which is the case at first use and
		// after ResetUI. Each row is followed by a divider, and Add throws if two entries share a
		// resource type.
		if(_getSilverColItems != null && _getSilverColItems.Count == 0)
		{
			_tradeResourcesRows.Clear();
			
			foreach(MarketResource res in tradeResources)
			{
				TradeResourcesRow row = Utilities.InstantiatePrefab("TradeBackResourcesRow").GetComponent<TradeResourcesRow>();
				
				_getSilverColItems.Add(row.gameObject);
				_tradeResourcesRows.Add(res.ResourceType, row);
				Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
				divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
				divider.SizePixelSize(330, 2, false, 500, Divider.FivePointPivot.Left);
				_getSilverColItems.Add(divider.gameObject);
			}

			_tradeColumnLeft.AddWidgetsInOrder(_getSilverColItems);
		}

		int rowIndex = 0;
		
		foreach(MarketResource res in tradeResources)
		{
			// The lookup needs every resource type in this call to have been present when the rows
			// were built.
			TradeResourcesRow row = _tradeResourcesRows[res.ResourceType];
			bool canAffordResource = false;
			// SILVER has no case here, so its canAffordResource stays false.
			switch(res.ResourceType)
			{
			case ResourceTypes.TIMBER:
				canAffordResource = query.HasTimber;
				break;
			case ResourceTypes.STONE:
				canAffordResource = query.HasStone;
				break;
			case ResourceTypes.ORE:
				canAffordResource = query.HasOre;
				break;
			case ResourceTypes.FOOD:
				canAffordResource = query.HasFood;
				break;
			}
			
			// The row shows res.ToSilver as its silver quantity and TradeQty as its resource
			// quantity; silver affordability is always passed as true.
			row.SetupRow(rowIndex, res.ResourceType, res.ToSilver, TradeQty, AttemptInitateTradeResourceForSilver, true, canAffordResource);
			rowIndex++;
		}

	}
	
	public void SetTradeCap(int cap, int count)
	{
		// The localized format gets the current count first and the cap second.
		_tradeCapLabel.text = String.Format(L10NUtils.Localize("market_screen_cap_label"), L10NUtils.LocalizeNumber(count), L10NUtils.LocalizeNumber(cap));
	}
	
	public void UpdateFillResourcesUI(List<ResourcePurchaseItem> items)
	{
		if (!_fillResourcesRowsCreated)
		{
			List<GameObject> col = new List<GameObject>();
			for (int i = 0; i < MaxFillResourceRows; i++)
			{
				FillResourcesRow row = Utilities.InstantiatePrefab("FillResourcesRow").GetComponent<FillResourcesRow>();
				_fillResourcesRows[i] = row;
				col.Add(row.gameObject);
				
				Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
				divider.SpriteAtlas = _hudAtlas;
				divider.GetComponentInChildren<UISprite>().transform.localPosition = new Vector3(0, 0, -4);
				divider.SizePixelSize(330, 2, false, 500, Divider.FivePointPivot.Left);
				col.Add(divider.gameObject);
			}
			_column.AddWidgetsInOrder(col);
			_fillResourcesRowsCreated = true;
		}


		int rowIndex = 0;
		int previousCost = -1;

		if (items != null)
		{
			// The loop walks the items from last to first. It shows an item only if its amount and
			// cost are positive and its cost is strictly lower than the last item shown. For
			// example, costs [30, 20, 25] show 25, then 20, and skip 30.
			for (int i = items.Count - 1 ; i >= 0; i--)
			{
				ResourcePurchaseItem item = items[i];
				if (item.NumResources > 0 && item.GoldCost > 0)
				{
					if (previousCost == -1 || item.GoldCost < previousCost)
					{
						FillResourcesRow row = _fillResourcesRows[rowIndex];
						// Only set the last GoldCost if we do an update with the item.
						// This way we show the most up to date.
						// Or, we show the last one that was lower than the one before.
						previousCost = item.GoldCost;
						if (row != null)
						{
							if (!row.gameObject.activeSelf)
							{
								row.gameObject.SetActive(true);
							}
							// The item's index in the list, not the row index, becomes the
							// purchase id passed back through InitatePurchase.
							row.SetupRow(i, ResourceTypeSelected, item, InitatePurchase);
						}
						rowIndex++;
					}
				}
			}
		}

		// Pin off these rows.
		for (int i = rowIndex; i < MaxFillResourceRows; i++)
		{
			FillResourcesRow row = _fillResourcesRows[i];
			if (row != null)
			{
				if (row.gameObject.activeSelf)
				{
					row.gameObject.SetActive(false);
				}
			}
		}


		// The capacity text shows only when no item qualified. Its key is built from the type
		// name; for example, FOOD gives "fill_resources_cap_food".
		_capacityLabel.gameObject.SetActive(rowIndex == 0);
		if(rowIndex == 0)
		{
			_capacityLabel.text = L10NUtils.Localize("fill_resources_cap_"+ResourceTypeSelected.ToString().ToLower());
		}

	}
	
	public void SetTradeQuantities(int[] tradeQuantities)
	{
		_tradeQuantities = tradeQuantities;
	}

	private void ResetMediator()
	{
		// Every call creates a new mediator bound to this screen. InitUIFromCache calls this again
		// if the mediator was removed when the screen was returned to the cache.
		_mediator = new MarketTradeScreenMediator(this);
		UpdateInterval = 30f;
	}
	
	private void ResetUI()
	{
		// A new, empty list makes UpdateGetSilverUI rebuild the trade rows, and clearing the flag
		// does the same for the fill rows.
		_getSilverColItems = new List<GameObject>();
		_tradeColumnLeft.ClearWidgets();
		_fillResourcesRowsCreated = false;
		_column.ClearWidgets();
	}

	/// <summary>
	/// The content is cleared and refreshed before the show tween plays. The callback is rebuilt as
	/// the tween group's delegate type with the same target and method, because the two delegate
	/// types cannot be assigned to each other.
	/// </summary>
	public void ShowUI (OnAnimationCompleted callback)
	{
		ResetUI();
		((MarketTradeScreenMediator)_mediator).ManualRefresh();

		// Show UI
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(true);
	}

	public void HideUI (OnAnimationCompleted callback)
	{
		// Hide UI
		_showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideGroup.Play(false);
	}
	
	private AudioClip _sliverSfx;

	public void ReturnUIToCache ()
	{
		// Unloads the sound clip that InitUIFromCache loaded, so each cache cycle loads and
		// releases it once.
		RemoveMediator();
		ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_sliverSfx);
		_sliverSfx = null;
	}
	
	
}
