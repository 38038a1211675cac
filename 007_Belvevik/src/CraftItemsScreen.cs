/*
 * Lists recipes in a scroll list with a filter widget and a blacksmith level bar, and drives a
 * single CraftItemPanel for the selected recipe. CraftItemsScreenMediator loads recipes and calls
 * SetData back; research and craft requests from the panel are forwarded to it. The selected
 * index, last filter type and id, and last shown item id persist across refreshes.
 * InitWidgetMediator reapplies the stored filter. The item id lets SetupCraftItemPanel tell a new
 * item from a refresh of the same one: a new item resets level and stone, a refresh keeps them.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.StateManager.API;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class CraftItemsScreen : MediatedUi, IMediatedWidget
{
	[SerializeField]
	private UILabel _shownItemsDisplay;

	[SerializeField]
	private DigitScrollList _recipeList;

	[SerializeField]
	private PrefabInstantiator _scrollBarInstantiator;

	[SerializeField]
	private PrefabInstantiator _filterHolder;

	[SerializeField]
	private PrefabInstantiator _craftItemPanelInstantiator;

	[SerializeField]
	private PrefabInstantiator _researchRecipePanelInstantiator;

	private CraftItemPanel _craftItemPanel;

	private BlackSmithLevelGroup _smithLevel;

	private CraftFilterWidget _filterWidget;

	private RecipeFilter _currentFilter;

	private int _previouslySelectedRecipe = -1;

	private List<object> _displayData = new List<object>();

	private CraftFilterWidget.ListType _lastFilterType = CraftFilterWidget.ListType.ALL;

	private int _lastFilterId = -1;

	private int _lastSelectedRecipeItemId = -1;

	/// <summary>
	/// Only entries that are items with a matching id are marked, and each match runs the full
	/// selection path.
	/// </summary>
	public void SelectRecipe(int itemId)
	{
		for (int i = 0; i < _displayData.Count; i++)
		{
			RecipeListItemData recipeListItemData = (RecipeListItemData)_displayData[i];
			recipeListItemData.IsSelected = recipeListItemData.Recipe.Item.IsItem && recipeListItemData.Recipe.Item.ItemId == itemId;
			if (recipeListItemData.IsSelected)
			{
				HandleRecipeSelected(i, recipeListItemData.Recipe);
			}
		}
	}

	protected override void Awoken()
	{
		_recipeList.Init();
		foreach (GameObject widgetGameObject in _recipeList.GetWidgetGameObjects())
		{
			widgetGameObject.GetComponent<RecipeListItem>().SetupDragPanel(_recipeList.GetDraggablePanel());
		}
		_smithLevel = _scrollBarInstantiator.InstantiatePrefab<BlackSmithLevelGroup>();
		_craftItemPanel = _craftItemPanelInstantiator.InstantiatePrefab<CraftItemPanel>();
		_craftItemPanel.OnDoResearch += DoResearch;
		_craftItemPanel.OnSpeedUpResearch += SpeedUpResearch;
		// When data arrived before Awoken, the stored selection is shown as soon as the panel
		// exists.
		if (_previouslySelectedRecipe != -1)
		{
			Recipe recipe = ((RecipeListItemData)_displayData[_previouslySelectedRecipe]).Recipe;
			SetupCraftItemPanel(recipe);
		}
		_filterWidget = _filterHolder.InstantiatePrefab<CraftFilterWidget>();
		_filterWidget.SetMode = CraftFilterWidget.ItemSetMode.UNLOCKED;
		_filterWidget.onFilterChange -= OnRecipeFilterChange;
		_filterWidget.onFilterChange += OnRecipeFilterChange;
	}

	private void OnRecipeFilterChange(CraftFilterWidget.ListType listType, int id)
	{
		_recipeList.GetDraggablePanel().Scroll(1000f);
		_lastFilterType = listType;
		_lastFilterId = id;
		// The id means a slot type for ITEM and an item set for SET, and is ignored for ALL.
		switch (listType)
		{
		case CraftFilterWidget.ListType.ITEM:
			_currentFilter = new RecipeFilter(RecipeFilter.TypeFilter.SLOT_TYPE);
			_currentFilter.FilterSlot((SlotType)id);
			break;
		case CraftFilterWidget.ListType.SET:
			_currentFilter = new RecipeFilter(RecipeFilter.TypeFilter.ITEM_SET);
			_currentFilter.FilterItemSet(id);
			break;
		case CraftFilterWidget.ListType.ALL:
		default:
			_currentFilter = new RecipeFilter(RecipeFilter.TypeFilter.ALL);
			break;
		}
		// Forcing the mode refresh makes the next SetData run a full panel setup.
		RefreshRecipes(true);
	}

	public void SetData(List<Recipe> recipes, int availableRecipes, int totalRecipes, bool forceModeRefresh)
	{
		_shownItemsDisplay.text = $"{availableRecipes} / {totalRecipes}";
		_displayData.Clear();
		// Only true while no selection has ever been stored (initial -1).
		bool firstFill = _previouslySelectedRecipe < 0;
		// Out-of-range selections fall back to the first row, e.g. a stored index 5 with only 3
		// recipes becomes 0.
		if (_previouslySelectedRecipe < 0 || _previouslySelectedRecipe >= recipes.Count)
		{
			_previouslySelectedRecipe = 0;
		}
		for (int i = 0; i < recipes.Count; i++)
		{
			RecipeListItemData item = new RecipeListItemData
			{
				Recipe = recipes[i],
				IsSelected = (i == _previouslySelectedRecipe),
				RecipeIndex = i,
				Callback = HandleRecipeSelected
			};
			_displayData.Add(item);
		}
		_recipeList.SetDataList(_displayData);
		// The panel is null until Awoken, so early data only fills the list.
		if (_craftItemPanel != null && recipes.Count > 0 && _previouslySelectedRecipe >= 0 && _previouslySelectedRecipe <= recipes.Count - 1)
		{
			Recipe recipe = recipes[_previouslySelectedRecipe];
			// A full setup picks the level, resets the stone and sets the mode; otherwise only the
			// panel data is refreshed and its current mode kept.
			if (firstFill || forceModeRefresh)
			{
				SetupCraftItemPanel(recipe);
				return;
			}
			QueueData queueData = SettlementService.GetQueueData();
			int count = queueData.ResearcherQueue.Count;
			int numResearchers = queueData.NumResearchers;
			// Full when queued research is at or above the researcher count, e.g. 2 queued with 2
			// researchers.
			bool researchQueueFull = count >= numResearchers;
			Resources currentResources = SettlementService.GetCurrentResources();
			_craftItemPanel.SetData(recipe, currentResources, researchQueueFull);
		}
	}

	public void SetupCraftItemPanel(Recipe recipe)
	{
		bool isNewItem = false;
		// A different item id from the last setup counts as a new item.
		if (recipe == null || recipe.Item.ItemId != _lastSelectedRecipeItemId)
		{
			isNewItem = true;
		}
		if (isNewItem)
		{
			// Must run before SetData, which loads the recipe for the panel's selected level.
			_craftItemPanel.PickHighestLevelAvailable(recipe);
		}
		Resources currentResources = SettlementService.GetCurrentResources();
		QueueData queueData = SettlementService.GetQueueData();
		int count = queueData.ResearcherQueue.Count;
		int numResearchers = queueData.NumResearchers;
		bool researchQueueFull = count >= numResearchers;
		_lastSelectedRecipeItemId = recipe.Item.ItemId;
		_craftItemPanel.SetData(recipe, currentResources, researchQueueFull);
		// A new item drops any chosen stone; the same item keeps it and re-renders it.
		if (isNewItem)
		{
			_craftItemPanel.RemoveCraftingStone();
		}
		else
		{
			_craftItemPanel.RefreshCraftingStone();
		}
		// The final mode follows research state and overrides the ItemDetails mode set by the
		// stone calls above.
		if (recipe.IsResearching || !recipe.IsResearched)
		{
			_craftItemPanel.SetMode(CraftItemPanel.CraftItemPanelMode.Research);
		}
		else
		{
			_craftItemPanel.SetMode(CraftItemPanel.CraftItemPanelMode.ItemDetails);
		}
	}

	public UIEventListener GetViewMaterialsButtonEL()
	{
		return _craftItemPanel.GetViewMaterialsButtonEL();
	}

	public UIEventListener GetViewItemsButtonEL()
	{
		return _craftItemPanel.GetViewItemsButtonEL();
	}

	private void DoResearch(Recipe recipe)
	{
		if (_mediator != null)
		{
			(_mediator as CraftItemsScreenMediator).DoResearch(recipe);
		}
	}

	private void SpeedUpResearch(Recipe recipe)
	{
		if (_mediator != null)
		{
			(_mediator as CraftItemsScreenMediator).SpeedUpResearch(recipe);
		}
	}

	private void HandleRecipeSelected(int selectedRecipeIndex, Recipe selectedRecipe)
	{
		// Clears the old highlight, sets the new one and rebinds the list before setting up the
		// panel; the index is stored last.
		if (_previouslySelectedRecipe >= 0 && _previouslySelectedRecipe <= _displayData.Count - 1)
		{
			((RecipeListItemData)_displayData[_previouslySelectedRecipe]).IsSelected = false;
		}
		((RecipeListItemData)_displayData[selectedRecipeIndex]).IsSelected = true;
		_recipeList.SetDataList(_displayData);
		SetupCraftItemPanel(selectedRecipe);
		_previouslySelectedRecipe = selectedRecipeIndex;
	}

	public void RefreshRecipes(bool forceModeRefresh = false)
	{
		(_mediator as CraftItemsScreenMediator).GetRecipes(_currentFilter, forceModeRefresh);
		if (CraftingService != null && _smithLevel != null)
		{
			_smithLevel.SetData(CraftingService.Blacksmith.Level, CraftingService.GetBlackSmithLevelProgress(), CraftingService.GetBlackSmithXP(), CraftingService.GetBlackSmithNextLevelXP());
		}
	}

	public void InitWidgetMediator()
	{
		// The mediator is created once; later calls only rebuild the filter and reload.
		if (_mediator == null)
		{
			_mediator = new CraftItemsScreenMediator(this);
			base.UpdateInterval = 1f;
			_craftItemPanel.CraftItemTriggeredDelegate += (_mediator as CraftItemsScreenMediator).CraftItem;
			_smithLevel.SetData(CraftingService.Blacksmith.Level, CraftingService.GetBlackSmithLevelProgress(), CraftingService.GetBlackSmithXP(), CraftingService.GetBlackSmithNextLevelXP());
		}
		// The filter type is rebuilt from the last choice; when an id was stored,
		// OnRecipeFilterChange reapplies the full filter and triggers a second reload.
		RecipeFilter.TypeFilter type = RecipeFilter.TypeFilter.ALL;
		bool reapplyFilter = false;
		if (_lastFilterType != CraftFilterWidget.ListType.ALL)
		{
			if (_lastFilterType == CraftFilterWidget.ListType.ITEM)
			{
				type = RecipeFilter.TypeFilter.SLOT_TYPE;
			}
			else if (_lastFilterType == CraftFilterWidget.ListType.SET)
			{
				type = RecipeFilter.TypeFilter.ITEM_SET;
			}
			reapplyFilter = _lastFilterId != -1;
		}
		_currentFilter = new RecipeFilter(type);
		(_mediator as CraftItemsScreenMediator).GetRecipes(_currentFilter, false);
		if (reapplyFilter)
		{
			OnRecipeFilterChange(_lastFilterType, _lastFilterId);
		}
	}

	public void DestroyWidgetMediator()
	{
		RemoveMediator();
	}
}
