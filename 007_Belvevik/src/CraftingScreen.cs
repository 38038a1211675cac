/*
 * Runs the crafting screen as a cached UI with five tab panels. Awake wires the close, debug and
 * tab buttons and instantiates each panel once; InitUIFromCache then opens the tab named in its
 * arguments and applies any tab-specific selection. UpdateTab is the single switch point: it drops
 * an items back-state, sets the radio buttons, activates one panel and broadcasts the change
 * through CraftingScreenEvents. The current tab is not stored but read back from the radio
 * buttons, so the order of those writes matters.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using UnityEngine;

public class CraftingScreen : MonoBehaviour, IUIManaged
{
	#region Enums

	/// <summary>
	/// ASSIGN_ITEMS has no button of its own; UpdateTab marks the items radio button for it.
	/// </summary>
	public enum Tab { MATERIALS, ITEMS, BLACKSMITH, CHESTS, ASSIGN_ITEMS };

	#endregion

	#region Constants

	public static readonly string RES_ID = "CraftingScreen";

	/// <summary>
	/// History state ids a tab pushes while in its sell mode: going back from ITEMS_SCREEN leaves
	/// sell mode, and going back from MARKET_SCREEN closes the screen.
	/// </summary>
	public const int MARKET_SCREEN = 0;
	/// <summary>
	/// The value 1 is the id CheckBackButtonScreenStateOnTabSwitch compares against before popping
	/// a state.
	/// </summary>
	public const int ITEMS_SCREEN = 1;

	#endregion

	#region Unity Serialized Fields

	[SerializeField] private UIImageButton _closeButton = null;

	[SerializeField] private TweenGroup _showHideGroup = null;

	[SerializeField] private UIEventListener _debugBtn = null;

	[SerializeField] private UIEventListener _materialsButton = null;

	[SerializeField] private UIEventListener _blacksmithButton = null;

	[SerializeField] private UIEventListener _itemsButton = null;

	[SerializeField] private UIEventListener _chestsButton = null;

	[SerializeField] private PrefabInstantiator _craftMaterialsTabInstantiator = null;

	[SerializeField] private PrefabInstantiator _craftItemsTabInstantiator = null;

	[SerializeField] private PrefabInstantiator _assignItemsTabInstantiator = null;

	[SerializeField] private PrefabInstantiator _craftingItemsScreenInstantiator = null;

	[SerializeField] private PrefabInstantiator _craftChestsTabInstantiator = null;

	/// <summary>
	/// Its widget list is built once in Awake; mediators are created on each InitUIFromCache and
	/// reset in ReturnUIToCache.
	/// </summary>
	[SerializeField] private CachedUIMediatorManager _cacheMediatorManager = null;

    #endregion

    #region Private Member variables

    private IUIStateManager _stateManager = null;

    private CraftMaterialsTab _craftMaterialsTab;

    private CraftItemsTab _craftItemsTab;

    private CraftItemsScreen _craftingItemsScreen;

    private CraftChestsTab _craftChestsTab;

    private AssignCommanderItemsTab _assignItemsTab;

	private int _debugClickCounter = 0;

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// close button and debug button outside of tabs
		UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
		// Removing before adding keeps each handler registered at most once on a listener.
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;

		_debugBtn.onClick -= OnDebugClick;
		_debugBtn.onClick += OnDebugClick;

		// tab buttons
		_materialsButton.onClick -= OnMaterialsClick;
		_materialsButton.onClick += OnMaterialsClick;

		_blacksmithButton.onClick -= OnBlacksmithClick;
		_blacksmithButton.onClick += OnBlacksmithClick;

		_itemsButton.onClick -= OnItemsClick;
		_itemsButton.onClick += OnItemsClick;

		_chestsButton.onClick -= OnChestsClick;
		_chestsButton.onClick += OnChestsClick;

        _craftMaterialsTab = _craftMaterialsTabInstantiator.InstantiatePrefab<CraftMaterialsTab>();
        _craftItemsTab = _craftItemsTabInstantiator.InstantiatePrefab<CraftItemsTab>();
        _craftChestsTab = _craftChestsTabInstantiator.InstantiatePrefab<CraftChestsTab>();
		// The chests tab and the blacksmith screen carry their own view-materials and view-items
		// buttons, routed to the same tab switch.
		_craftChestsTab.GetViewMaterialsButtonEL().onClick += ShowMaterialsTab;
		_craftChestsTab.GetViewItemsButtonEL().onClick += ShowItemsTab;
        _craftingItemsScreen = _craftingItemsScreenInstantiator.InstantiatePrefab<CraftItemsScreen>();
		_craftingItemsScreen.GetViewMaterialsButtonEL().onClick += ShowMaterialsTab;
		_craftingItemsScreen.GetViewItemsButtonEL().onClick += ShowItemsTab;
        _assignItemsTab = _assignItemsTabInstantiator.InstantiatePrefab<AssignCommanderItemsTab>();

		_cacheMediatorManager.InitWidgetList();
    }

	private void ShowItemsTab(GameObject go)
	{
        UpdateTab(Tab.ITEMS);
	}

	private void ShowMaterialsTab(GameObject go)
	{
		UpdateTab(Tab.MATERIALS);
	}

	private void ShowBlacksmithTab(GameObject go)
	{
		UpdateTab(Tab.BLACKSMITH);
	}

	private void OnMaterialsClick(GameObject go)
	{
		UpdateTab(Tab.MATERIALS);
	}

	private void OnBlacksmithClick(GameObject go)
	{
		UpdateTab(Tab.BLACKSMITH);
	}

	private void OnItemsClick(GameObject go)
	{
        UpdateTab(Tab.ITEMS);
	}
    
    private void OnChestsClick(GameObject go)
    {
        UpdateTab(Tab.CHESTS);
    }

    /// <summary>
    /// Reads the old tab before anything changes: CheckBackButtonScreenStateOnTabSwitch uses
    /// CurrentTab, which comes from the radio buttons this method overwrites next, so calling it
    /// later would see the new tab.
    /// </summary>
    private void UpdateTab(Tab tab)
    {
        CheckBackButtonScreenStateOnTabSwitch();

        // Items and assign-items share one radio button, so after UpdateTab(ASSIGN_ITEMS)
        // CurrentTab reads ITEMS.
        _itemsButton.gameObject.GetComponent<RadioButton>().isChecked = (tab == Tab.ITEMS || tab == Tab.ASSIGN_ITEMS);
        _materialsButton.gameObject.GetComponent<RadioButton>().isChecked = tab == Tab.MATERIALS;
        _blacksmithButton.gameObject.GetComponent<RadioButton>().isChecked = tab == Tab.BLACKSMITH;
        _chestsButton.gameObject.GetComponent<RadioButton>().isChecked = tab == Tab.CHESTS;

        // Each of the five tab values leaves exactly one panel active.
        _craftMaterialsTab.gameObject.SetActive(tab == Tab.MATERIALS);
        _craftItemsTab.gameObject.SetActive(tab == Tab.ITEMS);
        _craftingItemsScreen.gameObject.SetActive(tab == Tab.BLACKSMITH);
        _craftChestsTab.gameObject.SetActive(tab == Tab.CHESTS);
        _assignItemsTab.gameObject.SetActive(tab == Tab.ASSIGN_ITEMS);

        // Listeners run after the panels are toggled, so the new panel is already active; the
        // materials camera refresh and items init come after the event.
        CraftingScreenEvents.TriggerOnScreenTabChange(tab);
        if (tab == Tab.MATERIALS)
        {
            _craftMaterialsTab.TriggerCameraRefresh();
        }
        else if (tab == Tab.ITEMS)
        {
            _craftItemsTab.Init();
        }
    }

    /// <summary>
    /// Checks the buttons in a fixed order and returns ASSIGN_ITEMS only when none is checked.
    /// Example: InitUIFromCache with ASSIGN_ITEMS unchecks the items button, so this then returns
    /// ASSIGN_ITEMS.
    /// </summary>
    private Tab CurrentTab 
    {
        get
        {
            if (_itemsButton.gameObject.GetComponent<RadioButton>().isChecked)
            {
                return Tab.ITEMS;
            }
            if (_materialsButton.gameObject.GetComponent<RadioButton>().isChecked)
            {
                return Tab.MATERIALS;
            }
            if (_blacksmithButton.gameObject.GetComponent<RadioButton>().isChecked)
            {
                return Tab.BLACKSMITH;
            }
            if (_chestsButton.gameObject.GetComponent<RadioButton>().isChecked)
            {
                return Tab.CHESTS;
            }
            
            return Tab.ASSIGN_ITEMS;
        }
    }

    private void CheckBackButtonScreenStateOnTabSwitch()
    {
        var currentTab = CurrentTab;
        // Only leaving a tab that reads as MATERIALS or ITEMS can pop a state; that includes
        // ASSIGN_ITEMS opened through UpdateTab, since it reads as ITEMS.
        if ((currentTab != Tab.MATERIALS) && (currentTab != Tab.ITEMS)) { return; }

        var stateObject = _stateManager.PeekTopmostScreenState();
        // Pops a single state and only when the top one is valid with id 1, the ITEMS_SCREEN
        // value; any other top state stays on the stack.
        if (stateObject.IsValid() && (stateObject.id == 1)) {
            _stateManager.PopTopmostScreenState();
        }
    }

    public void OpenAssignItems(ItemInfo item)
    {
        // The tab is switched first so the assign panel is active before a commander and then the
        // given item are selected in it.
        UpdateTab(Tab.ASSIGN_ITEMS);
        _assignItemsTab.SelectFirstAvailableCommander();
        _assignItemsTab.SelectGridItem(item);
    }

    public void OpenItems()
    {
        UpdateTab(Tab.ITEMS);
    }

    protected void OnDebugClick(GameObject go)
    {
        _debugClickCounter++;
        // The counter passes 10 on the eleventh press, so every eleventh press toggles the
        // crafting debug mode and the count starts over.
        if (_debugClickCounter > 10)
        {
			ClientSingleton.Instance.CraftItemManager.ToggleDebugMode();
            _debugClickCounter = 0;
        }
    }

    protected void OnCloseClick(GameObject go)
    {
        Close();
    }

    public void Close()
    {
        // Hiding goes through the state manager with this GameObject rather than deactivating it
        // here.
        _stateManager.HideUI(gameObject);
    }

    #endregion

    #region IUIManaged

    /// <summary>
    /// args[0] picks the tab; an optional args[1] is a recipe id for BLACKSMITH, a commander id for
    /// ASSIGN_ITEMS or an ItemInfo for ITEMS, and is ignored for other tabs. With no arguments it
    /// logs an error and returns before any mediators are created.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        _debugClickCounter = 0;
        if (args.Length < 1)
        {
            Logger.LogUi(LogLevel.ERROR, "InitUIFromCache for CraftingScreen requires all the args describing the tab to open");
            return;
        }

        // The cast unboxes, so args[0] must be a boxed Tab or int; the same holds for the int ids
        // read below.
        Tab whichTab = (Tab)args[0];

        _cacheMediatorManager.CreateMediators();

        // start on the requested tab
        UpdateTab(whichTab);
        // Repeats three of UpdateTab's radio writes; for ASSIGN_ITEMS this unchecks the items
        // button UpdateTab just checked, so CurrentTab then reads ASSIGN_ITEMS instead of ITEMS.
        _materialsButton.gameObject.GetComponent<RadioButton>().isChecked = (whichTab == Tab.MATERIALS);
        _blacksmithButton.gameObject.GetComponent<RadioButton>().isChecked = (whichTab == Tab.BLACKSMITH);
        _itemsButton.gameObject.GetComponent<RadioButton>().isChecked = (whichTab == Tab.ITEMS);

        // do the tab specific work
        if (whichTab == Tab.BLACKSMITH && args.Length >= 2)
        {
            int recipeId = (int)args[1];
            _craftingItemsScreen.SelectRecipe(recipeId);
        }
        else if (whichTab == Tab.ASSIGN_ITEMS && args.Length >= 2)
        {
            int commanderId = (int)args[1];
            _assignItemsTab.SelectCommander(commanderId);
        }
        else if (whichTab == Tab.ITEMS && args.Length >= 2)
        {
            var item = (ItemInfo)args[1];
            _craftItemsTab.ForceSelectItem(item);
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        if (_showHideGroup != null)
        {
            _showHideGroup.Play(true);
        }
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // Raises Crafting's item change with null before the hide tween plays.
        Crafting.TriggerOnChangeItem(null);

        if (_showHideGroup != null)
        {
            _showHideGroup.Play(false);
        }
    }

    public void ReturnUIToCache()
    {
        // Undoes the CreateMediators call made in InitUIFromCache.
        _cacheMediatorManager.ResetMediators();
    }
    #endregion

    /// <summary>
    /// Switches to the blacksmith tab first so its screen is active, then passes itemId on as the
    /// recipe id.
    /// </summary>
    public void OpenRecipe(int itemId)
    {
        ShowBlacksmithTab(null);
        _craftingItemsScreen.SelectRecipe(itemId);
    }
}
