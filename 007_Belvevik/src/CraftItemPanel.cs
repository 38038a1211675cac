/*
 * Shows one crafting recipe as a column of child widgets: title, level tabs, item details or
 * material info, crafting-stone picker, recipe row, craft controls and research controls. Awake
 * creates the child groups and wires their callbacks. The owning screen then calls SetData, which
 * reloads the recipe for the selected level from CraftingService and fills every child. The
 * selected level, stone and material are shared state; LevelPicked, AddCraftingStone and
 * MaterialSelected update them before refreshing the children. SetMode decides which widgets are
 * visible, and research requests pass upward through OnDoResearch and OnSpeedUpResearch.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class CraftItemPanel : MonoBehaviour
{
	/// <summary>
	/// Each mode maps to a set of visible widgets in SetMode; the two research variants hide the
	/// craft group and show the research group instead.
	/// </summary>
	public enum CraftItemPanelMode
	{
		ItemDetails = 0,
		PickCraftStone = 1,
		MaterialInfo = 2,
		MaterialInfoResearch = 3,
		CannotCraft = 4,
		Research = 5
	}

	public delegate void CraftItemTriggered(int itemId, int level, int craftingStoneLevel);

	public ResearchItemGroup.DoResearchDelegate OnDoResearch;

	public ResearchItemGroup.SpeedUpResearchDelegate OnSpeedUpResearch;

	[SerializeField]
	private UILabel _itemTitle;

	[SerializeField]
	private CraftSuccessPanel _craftChancePanel;

	[SerializeField]
	private CraftGroup _craftGroup;

	[SerializeField]
	private GameObject _titleGroup;

	[SerializeField]
	private ItemDetailsGroup _itemDetailsGroup;

	[SerializeField]
	private GameObject _tabButtonGroup;

	[SerializeField]
	private PrefabInstantiator _recipeRowInstantiator;

	[SerializeField]
	private List<CraftingLevelTabWidget> _radioButtons;

	[SerializeField]
	private PrefabInstantiator _craftingStoneRowsInstantiator;

	[SerializeField]
	private DigitWidgetContainer _column;

	[SerializeField]
	private PrefabInstantiator _researchItemGroupInstantiator;

	[SerializeField]
	private PrefabInstantiator _materialInfoGroupInstantiator;

	private MaterialInfoGroup _materialInfoGroup;

	private ResearchItemGroup _researchItemGroup;

	private RecipeRow _recipeRow;

	private CraftingStoneRows _craftingStoneRows;

	private bool _isAwake;

	private Recipe _recipe;

	/// <summary>
	/// One-based level; tab index and ItemLevels/Material index are always this value minus one.
	/// </summary>
	private int _selectedLevel = 1;

	private RecipeItem _selectedStone;

	private ItemInfo _currentSelectedMat;

	/// <summary>
	/// Position of the selected material in the recipe's RequiredMaterials, reused when the level
	/// changes.
	/// </summary>
	private int _currentSelectedMatIndex = 1;

	private bool _currentSelectedMatResearched = true;

	private List<GameObject> _widgets = new List<GameObject>();

	private CraftItemPanelMode _mode;

	private Resources _currentResources;

	/// <summary>
	/// Cached from the last SetData so LevelPicked can refill the research group without asking the
	/// screen again.
	/// </summary>
	private bool _currentResearchQueueFullState = true;

	private IUIStateManager _stateManager;

	private CraftItemTriggered _craftItemTriggeredDelegate;

	public event CraftItemTriggered CraftItemTriggeredDelegate
	{
		add
		{
			// Removing before combining keeps a handler registered at most once, so subscribing
			// twice still yields a single call per craft.
			_craftItemTriggeredDelegate = (CraftItemTriggered)Delegate.Remove(_craftItemTriggeredDelegate, value);
			_craftItemTriggeredDelegate = (CraftItemTriggered)Delegate.Combine(_craftItemTriggeredDelegate, value);
		}
		remove
		{
			_craftItemTriggeredDelegate = (CraftItemTriggered)Delegate.Remove(_craftItemTriggeredDelegate, value);
		}
	}

	private void DoResearch(Recipe recipe)
	{
		// Only forwards when the owning screen has subscribed; otherwise the request is dropped.
		if (OnDoResearch != null)
		{
			OnDoResearch(recipe);
		}
	}

	private void SpeedUpResearch(Recipe recipe)
	{
		if (OnSpeedUpResearch != null)
		{
			OnSpeedUpResearch(recipe);
		}
	}

	public UIEventListener GetViewMaterialsButtonEL()
	{
		return _craftGroup.GetViewMaterialsButtonEL();
	}

	public UIEventListener GetViewItemsButtonEL()
	{
		return _craftGroup.GetViewItemsButtonEL();
	}

	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_recipeRow = _recipeRowInstantiator.InstantiatePrefab<RecipeRow>();
		_recipeRow.OnCraftStonePressed += SetPickCraftStoneMode;
		_recipeRow.OnMaterialSelected += MaterialSelected;
		_craftingStoneRows = _craftingStoneRowsInstantiator.InstantiatePrefab<CraftingStoneRows>();
		_craftingStoneRows.OnStonePicked += AddCraftingStone;
		_materialInfoGroup = _materialInfoGroupInstantiator.InstantiatePrefab<MaterialInfoGroup>();
		_researchItemGroup = _researchItemGroupInstantiator.InstantiatePrefab<ResearchItemGroup>();
		_researchItemGroup.getResourcesButtonEL.onClick += GetResources;
		_researchItemGroup.OnDoResearch += DoResearch;
		_researchItemGroup.OnSpeedUpResearch += SpeedUpResearch;
		_craftGroup.GetCraftButtonEl().onClick += CraftPressed;
		_craftGroup.GetResourcesButtonEL().onClick += GetResources;
		// Unsubscribing first keeps each tab from calling LevelPicked twice if Awake wiring is
		// repeated.
		foreach (CraftingLevelTabWidget button in _radioButtons)
		{
			button.HandleLevelClick -= LevelPicked;
			button.HandleLevelClick += LevelPicked;
		}
		// This order sets the column layout; SetMode lists the same widgets in the same order when
		// toggling visibility.
		_widgets.Add(_titleGroup);
		_widgets.Add(_tabButtonGroup);
		_widgets.Add(_itemDetailsGroup.gameObject);
		_widgets.Add(_materialInfoGroup.gameObject);
		_widgets.Add(_craftingStoneRows.gameObject);
		_widgets.Add(_recipeRow.gameObject);
		_widgets.Add(_craftGroup.gameObject);
		_widgets.Add(_researchItemGroup.gameObject);
		_column.AddWidgetsInOrder(_widgets, true);
		// SetData checks this flag and only stores its arguments until the children above exist.
		_isAwake = true;
	}

	private void OnEnable()
	{
		// Subscribed only while enabled, so research completions arriving while hidden are not
		// handled.
		MilitaryEvents.OnCommanderEquipmentResearched += HandleOnCraftingResearchCompleteDelegate;
	}

	private void OnDisable()
	{
		MilitaryEvents.OnCommanderEquipmentResearched -= HandleOnCraftingResearchCompleteDelegate;
	}

	private void MaterialSelected(ItemInfo mat, int totalHave, int index, bool researched)
	{
		// Clicking a different material shows its info; clicking the same one again (or passing
		// null) toggles back to item details, or to research when the material is not researched.
		if (mat != null && _currentSelectedMat != mat)
		{
			_currentSelectedMat = mat;
			_currentSelectedMatIndex = index;
			_currentSelectedMatResearched = researched;
			_materialInfoGroup.SetData(_currentSelectedMat, totalHave, index, _currentSelectedMatResearched);
			SetMaterialInfoMode(researched);
		}
		else
		{
			SetItemDetailsMode(researched);
			_currentSelectedMat = null;
		}
	}

	private void CraftPressed(GameObject go)
	{
		// Stone level 0 stands for crafting without a stone.
		int stoneLevel = ((_selectedStone != null) ? _selectedStone.Item.Level : 0);
		GameObject ui = ClientSingleton.Instance.UIStateManager.InstantiateUI("CreateItemScreen", _recipe.Item.ItemId, _selectedLevel, (_selectedStone != null) ? _selectedStone.Item.Level : 0, _recipe.GetSuccessChance(_selectedLevel, stoneLevel), _recipe.Item);
		// The stone is cleared once the create screen has been built, then the panel on top of the
		// stack is hidden and the new screen shown.
		RemoveCraftingStone();
		ClientSingleton.Instance.UIStateManager.HideUI(ClientSingleton.Instance.UIStateManager.GetFromStack(ClientSingleton.Instance.UIStateManager.GetPanelIdOnTop()));
		ClientSingleton.Instance.UIStateManager.ShowUI(ui);
	}

	private void GetResources(GameObject go)
	{
		// Reuses the registered controller data when present, then forces it to a centred,
		// animated popup either way.
		Belvevik.StateManager.Client.ControllerData controllerData = _stateManager.GetDefaultControllerData("MarketTradeScreen");
		if (controllerData == null)
		{
			controllerData = new Belvevik.StateManager.Client.ControllerData("MarketTradeScreen");
		}
		controllerData.Anchor = Belvevik.StateManager.Client.SceneAnchor.CENTER;
		controllerData.Animated = true;
		controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
		GameObject ui = _stateManager.InstantiateUI("MarketTradeScreen", controllerData, 1);
		_stateManager.ShowUI(ui);
	}

	private void LevelPicked(CraftingLevelTabWidget button)
	{
		// Tab position maps to level by adding one, e.g. the third tab gives index 2, level 3, and
		// cost from ItemLevels[2].
		int buttonIndex = _radioButtons.IndexOf(button);
		_selectedLevel = buttonIndex + 1;
		CraftingService service = KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>();
		_recipe = service.GetRecipe(_recipe.Item, _selectedLevel);
		int craftResourceCost = _recipe.ItemLevels[_selectedLevel - 1].CraftResourceCost;
		_craftGroup.UpdateCosts(_recipe.CraftResourceType, craftResourceCost);
		_craftChancePanel.SetData(_selectedStone, _recipe, _selectedLevel);
		_recipeRow.SetData(_recipe, _selectedLevel, _selectedStone, _recipe.GetCraftability(_selectedLevel).CanCraftitem);
		_researchItemGroup.SetData(_recipe, _currentResources, _currentResearchQueueFullState);
		// Keeps the open material panel in step with the new level by re-reading the same material
		// slot at Material[level - 1] with that level's count.
		if (_currentSelectedMat != null && _currentSelectedMatIndex < _recipe.RequiredMaterials.Count)
		{
			_currentSelectedMat = _recipe.RequiredMaterials[_currentSelectedMatIndex].Material[_selectedLevel - 1];
			int materialCount = _recipe.RequiredMaterials[_currentSelectedMatIndex].GetMaterialCount(_selectedLevel);
			_materialInfoGroup.SetData(_currentSelectedMat, materialCount, _currentSelectedMatIndex, _currentSelectedMatResearched);
		}
		for (int i = 0; i < _radioButtons.Count; i++)
		{
			_radioButtons[i].IsSelected = i == buttonIndex;
		}
		UpdateCraftability();
		_itemDetailsGroup.SetupItem(_recipe, _mode == CraftItemPanelMode.Research, _selectedLevel);
	}

	private void UpdateCraftability()
	{
		CraftabilityReport craftability = _recipe.GetCraftability(_selectedLevel);
		// The second flag is false in PickCraftStone mode, so the craft controls are updated as
		// disabled while a stone is being chosen.
		_craftGroup.UpdateCraftability(craftability, _mode != CraftItemPanelMode.PickCraftStone);
	}

	private void SetMaterialInfoMode(bool researched)
	{
		SetMode(researched ? CraftItemPanelMode.MaterialInfo : CraftItemPanelMode.MaterialInfoResearch);
	}

	private void SetPickCraftStoneMode()
	{
		// Only toggles when the item is craftable at this level; pressing again while picking
		// returns to ItemDetails.
		if (_recipe.GetCraftability(_selectedLevel).CanCraftitem)
		{
			SetMode((_mode == CraftItemPanelMode.PickCraftStone) ? CraftItemPanelMode.ItemDetails : CraftItemPanelMode.PickCraftStone);
		}
	}

	private void SetItemDetailsMode(bool researched)
	{
		SetMode(researched ? CraftItemPanelMode.ItemDetails : CraftItemPanelMode.Research);
	}

	public void SetMode(CraftItemPanelMode mode)
	{
		List<DigitWidgetContainer.GameObjectBoolCombo> widgets = new List<DigitWidgetContainer.GameObjectBoolCombo>();
		// With no recipe loaded the call does nothing and _mode keeps its old value.
		if (_recipe == null)
		{
			return;
		}
		CraftabilityReport craftability = _recipe.GetCraftability(_selectedLevel);
		_craftGroup.UpdateCraftability(craftability, mode != CraftItemPanelMode.PickCraftStone);
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_titleGroup, true));
		// Example: Research mode shows title, tabs, item details, recipe row and research group,
		// and hides material info, stone rows and craft group.
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_tabButtonGroup, mode != CraftItemPanelMode.PickCraftStone));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_itemDetailsGroup.gameObject, mode == CraftItemPanelMode.ItemDetails || mode == CraftItemPanelMode.Research));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_materialInfoGroup.gameObject, mode == CraftItemPanelMode.MaterialInfo || mode == CraftItemPanelMode.MaterialInfoResearch));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_craftingStoneRows.gameObject, mode == CraftItemPanelMode.PickCraftStone));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_recipeRow.gameObject, true));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_craftGroup.gameObject, mode != CraftItemPanelMode.Research && mode != CraftItemPanelMode.MaterialInfoResearch));
		widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_researchItemGroup.gameObject, mode == CraftItemPanelMode.Research || mode == CraftItemPanelMode.MaterialInfoResearch));
		// The selected material is kept only in the two material-info modes, so a later click on
		// it is treated as a new selection.
		switch (mode)
		{
		case CraftItemPanelMode.ItemDetails:
			_currentSelectedMat = null;
			break;
		case CraftItemPanelMode.PickCraftStone:
			_currentSelectedMat = null;
			break;
		case CraftItemPanelMode.Research:
			_currentSelectedMat = null;
			break;
		}
		_column.SetWidgetsActive(widgets, false);
		_mode = mode;
	}

	public void RemoveCraftingStone()
	{
		// A null stone resets the chance panel and recipe row to "no stone" and returns to
		// ItemDetails.
		AddCraftingStone(null);
	}

	/// <summary>
	/// Re-renders with the current stone but keeps the current mode, unlike AddCraftingStone.
	/// </summary>
	public void RefreshCraftingStone()
	{
		_craftChancePanel.SetData(_selectedStone, _recipe, _selectedLevel);
		_recipeRow.SetData(_recipe, _selectedLevel, _selectedStone, _recipe.GetCraftability(_selectedLevel).CanCraftitem);
		SetMode(_mode);
	}

	public void AddCraftingStone(RecipeItem stone)
	{
		_selectedStone = stone;
		_craftChancePanel.SetData(_selectedStone, _recipe, _selectedLevel);
		_recipeRow.SetData(_recipe, _selectedLevel, _selectedStone, _recipe.GetCraftability(_selectedLevel).CanCraftitem);
		// Picking a stone always closes the stone list by returning to ItemDetails.
		SetMode(CraftItemPanelMode.ItemDetails);
	}

	/// <summary>
	/// Scans from the highest level down and keeps the first available one, e.g. availability
	/// [true, true, false] gives level 2; with none available the level stays 1. It only sets the
	/// level; the next SetData loads the matching recipe.
	/// </summary>
	public void PickHighestLevelAvailable(Recipe recipe)
	{
		_selectedLevel = 1;
		for (int level = recipe.ItemLevelAvailability.Count; level > 0; level--)
		{
			if (recipe.ItemLevelAvailability[level - 1])
			{
				_selectedLevel = level;
				break;
			}
		}
	}

	public void SetData(Recipe recipe, Resources res, bool researchQueueFull)
	{
		CraftingService service = KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>();
		// The passed recipe is replaced by the service's version for the current level, and this
		// is stored even before Awake has run.
		recipe = service.GetRecipe(recipe.Item, _selectedLevel);
		_recipe = recipe;
		_currentResearchQueueFullState = researchQueueFull;
		_currentResources = res;
		if (!_isAwake || _recipe == null)
		{
			return;
		}
		// Assumes ItemLevelAvailability has at least as many entries as there are tabs.
		for (int i = 0; i < _radioButtons.Count; i++)
		{
			_radioButtons[i].SetData(_recipe.ItemLevelAvailability[i]);
			_radioButtons[i].IsSelected = i == _selectedLevel - 1;
		}
		// The research group is only refilled while researching or not yet researched; a
		// researched recipe just resets the speed-up button.
		if (recipe.IsResearching || !recipe.IsResearched)
		{
			if (recipe.IsResearching)
			{
				_researchItemGroup.ResetStartResearchButton();
			}
			_researchItemGroup.SetData(_recipe, _currentResources, _currentResearchQueueFullState);
		}
		else
		{
			_researchItemGroup.ResetSpeedupButton();
		}
		_craftChancePanel.SetData(_selectedStone, _recipe, _selectedLevel);
		_craftingStoneRows.SetData(recipe.CraftingStones);
		int craftResourceCost = recipe.ItemLevels[_selectedLevel - 1].CraftResourceCost;
		_craftGroup.UpdateCosts(recipe.CraftResourceType, craftResourceCost);
		UpdateCraftability();
		// Title key uses the item id padded to four digits, e.g. id 42 gives
		// "crafting_item_name_0042"; when the item is neither item nor material the title is left
		// unchanged.
		if (recipe.Item.IsItem)
		{
			_itemTitle.text = L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", recipe.Item.ItemId));
		}
		else if (recipe.Item.IsMaterial)
		{
			_itemTitle.text = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", recipe.Item.ItemId));
		}
		_itemDetailsGroup.SetupItem(recipe, _mode == CraftItemPanelMode.Research, _selectedLevel);
		_recipeRow.SetData(recipe, _selectedLevel, _selectedStone, recipe.GetCraftability(_selectedLevel).CanCraftitem);
	}

	private void HandleOnCraftingResearchCompleteDelegate(int equipmentId)
	{
		// Any completed equipment research resets the button; the id is not checked against this
		// recipe.
		_researchItemGroup.ResetSpeedupButton();
	}

	private void SetupLevelTabs(List<bool> enabledList)
	{
	}
}
