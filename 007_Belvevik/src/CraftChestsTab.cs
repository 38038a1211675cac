/*
 * Crafting tab that shows a grid of chests beside a panel describing the selected chest. Awoken
 * builds both widgets from their prefab holders and wires grid selection to the panel. Enabling
 * creates a CraftChestsTabMediator bound to this tab and has it update items; disabling removes
 * it. Opening a chest goes through that mediator with the selected chest's Uuid, and the public
 * methods push chest lists, waiting errors and opening results into the widgets.
 */
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;

public class CraftChestsTab : MediatedUi, IMediatedWidget
{
	[SerializeField]
    private PrefabInstantiator _chestsGridWidgetHolder;

	[SerializeField]
	private PrefabInstantiator _chestContentsWidgetHolder;

	private IUIStateManager _stateManager;
    
	private ChestInfoGrid _chestInfoGrid;
	private CraftingChestContentsWidget _chestContentsWidget;

    public CraftChestsTab() { }

	public UIEventListener GetViewMaterialsButtonEL()
	{
		return _chestContentsWidget.ViewMaterialsButton;
	}

	public UIEventListener GetViewItemsButtonEL()
	{
		return _chestContentsWidget.ViewItemsButton;
	}

    protected override void Awoken()
    {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;
		_chestInfoGrid = _chestsGridWidgetHolder.InstantiatePrefab<ChestInfoGrid>();
		// Removing before adding keeps the handler registered once even if Awoken runs again.
		_chestInfoGrid.OnItemSelected -= OnItemSelected;
		_chestInfoGrid.OnItemSelected += OnItemSelected;
		_chestInfoGrid.GetMoreChestsButton.onClick -= HandleGetMoreChestsClick;
		_chestInfoGrid.GetMoreChestsButton.onClick += HandleGetMoreChestsClick;

		_chestContentsWidget = _chestContentsWidgetHolder.InstantiatePrefab<CraftingChestContentsWidget>();
		_chestContentsWidget.OpenChestButton.onClick += OpenChest;
		_chestContentsWidget.InventoryUpgradeRequiredDelegate += InventoryUpdateRequired;
    }

	private void OpenChest(GameObject go)
	{
		(_mediator as CraftChestsTabMediator).OpenChest(_chestInfoGrid.SelectedItemInfo.Uuid);
	}

	private void HandleGetMoreChestsClick(GameObject go)
	{
		// Starts from the state manager's default controller data for the chests screen, or a
		// fresh one if none exists, then forces a top-left animated panel before instantiating and
		// showing it.
		ControllerData cd = _stateManager.GetDefaultControllerData(ChestsScreen.RES_ID);
		if (cd == null)
		{
			cd = new ControllerData(ChestsScreen.RES_ID);
		}
		cd.Anchor = SceneAnchor.TOP_LEFT;
		cd.Animated = true;
		cd.TypeOfUI = UITypes.PANEL;
		
		GameObject uigo = _stateManager.InstantiateUI(ChestsScreen.RES_ID, cd);
		_stateManager.ShowUI(uigo);
	}

	private void OnItemSelected(Chest item)
	{
		_chestContentsWidget.SetData(item);
	}

	private void OnEnable()
	{
		InitWidgetMediator();

		if (_mediator != null)
		{
	    	(_mediator as CraftChestsTabMediator).UpdateItems();
		}
	}

	private void OnDisable()
	{
		DestroyWidgetMediator();
	}

	/// <summary>
	/// While chests are still being fetched the grid shows its blocker and the panel gets the
	/// waiting form SetData(null, true); once all are fetched the first chest is selected and shown
	/// (three chests show chests[0]), and an empty or null list clears the panel.
	/// </summary>
	public void SetChestsList(List<Chest> chests, int numChestsWeShouldHave, bool allChestsFetched)
	{
		_chestInfoGrid.SetData(chests);
		_chestInfoGrid.SetInventoryDetails(numChestsWeShouldHave);
		_chestInfoGrid.ShowBlocker(!allChestsFetched);

		if (allChestsFetched)
		{
			if (chests == null || chests.Count == 0)
			{
				_chestContentsWidget.SetData(null);
			}
			else
			{
				_chestInfoGrid.SelectChest(0);
				_chestContentsWidget.SetData(chests[0]);
			}
		}
		else
		{
			_chestContentsWidget.SetData(null, true);
		}
	}

	public void NotifyWaitingError()
	{
		_chestContentsWidget.SetWaitingErrorState();
	}

	public void ChestOpeningSuccess()
	{
		_chestContentsWidget.ChestOpeningSuccess();
	}

	/// <summary>
	/// Besides resetting the panel, a failed opening makes the mediator resync to get the latest
	/// chests.
	/// </summary>
	public void ChestOpeningFailed()
	{
		_chestContentsWidget.ChestOpeningFailed();
		(_mediator as CraftChestsTabMediator).ReSyncToGetLatestChests();
	}

	/// <summary>
	/// Raised by the contents widget; it does nothing when no mediator is set.
	/// </summary>
	private void InventoryUpdateRequired()
	{
		if (_mediator != null)
		{
	    	(_mediator as CraftChestsTabMediator).UpdateItems();
		}
	}

    public void InitWidgetMediator()
    {
        if (_mediator == null)
        {
			_mediator = new CraftChestsTabMediator(this);
            // UpdateInterval is set to 1.0 each time a new mediator is created here.
            UpdateInterval = 1.0f;
        
			if (_mediator != null)
			{
		    	(_mediator as CraftChestsTabMediator).UpdateItems();
			}
       	}
    }

    public void DestroyWidgetMediator()
    {
       RemoveMediator();
    }
}
