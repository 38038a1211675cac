/*
 * Shows the details of one piece of equipment (name, description, icon) plus a panel chosen by
 * Mode: equip, cannot research, purchase with cost and actions, or research in progress. Awake
 * creates every sub-widget from its PrefabInstantiator and starts in CAN_EQUIP, so the Register
 * methods and SetData rely on Awake having run. SetData picks the mode from the arguments and
 * fills the matching panel; assigning CurrentMode shows only that mode's group.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Resources = Belvevik.Kotr.Model.Resources;

public class EquipmentInfoColumn : MonoBehaviour
{
	public enum Mode
	{
        CAN_EQUIP,
        CANNOT_RESEARCH,
        PURCHASE,
        IN_PROGRESS
	}
    
	private static readonly string EQUIP_NAME_LOC_KEY = "eq_{0}_title";
	private static readonly string EQUIP_DESC_LOC_KEY = "eq_{0}_desc";
	private static readonly string MILITARY_SCREEN_LOC_KEY = "military_screen_equipment";

	private static readonly string EQUIP_ICON = "equipment_tile_icon_{0}";

	/// <summary>
	/// The setter goes through UpdateModeState, so exactly one of the four groups is active after
	/// every assignment.
	/// </summary>
	private Mode CurrentMode
	{
        get { return _mode; }
        set 
        { 
            _mode = value;
            UpdateModeState();
        }
	}

    [SerializeField]
    private UISprite _icon;
    [SerializeField] 
    private UILabel _name;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private GameObject _canEquipGroup;
    [SerializeField]
    private GameObject _cannotResearchGroup;
    [SerializeField] 
    private GameObject _purchaseGroup;
    [SerializeField]
    private PrefabInstantiator _costWidgetHolder;
    [SerializeField]
    private PrefabInstantiator _buyResourcesButtonHolder;
    [SerializeField]
    private PrefabInstantiator _viewQueueButtonHolder;
    [SerializeField]
    private PrefabInstantiator _timeButtonHolder;
    [SerializeField]
    private GameObject _inProgressGroup;
    [SerializeField]
    private PrefabInstantiator _inProgressHolder;
    
    private ResourcesWidget _costWidget;
    private BuyResourcesButton _buyResourcesButton;
    private ViewQueuesButton _viewQueuesButton;
    private TimeButton _timeButton;
    private ResearchInProgress _researchWidget;
    private Mode _mode;

    /// <summary>
    /// Removing before adding keeps one registration when the same callback is passed repeatedly.
    /// </summary>
    public void RegisterPremiumButtonClick(PremiumButton.OnPremiumButtonClick callback)
    {
        _researchWidget.GetPremiumButton().OnClick -= callback;
        _researchWidget.GetPremiumButton().OnClick += callback;
    }

    public void RegisterResearchButtonClick(UIEventListener.VoidDelegate callback)
    {
        _timeButton.GetEventListener().onClick -= callback;
        _timeButton.GetEventListener().onClick += callback;
    }

    public UIAtlas EquipmentAtlas 
    { 
        set { _icon.atlas = value; } 
        get { return _icon.atlas; }
    }

    private void Awake()
    {
        _costWidget = _costWidgetHolder.InstantiatePrefab<ResourcesWidget>();
        // The cost widget gets only its first resource flag on and no title.
        _costWidget.SetFlags(true, false, false, false, false);
        _costWidget.SetState(true);
        _costWidget.SetTitleActive(false);

        _buyResourcesButton = _buyResourcesButtonHolder.InstantiatePrefab<BuyResourcesButton>();

        _viewQueuesButton = _viewQueueButtonHolder.InstantiatePrefab<ViewQueuesButton>();
        _viewQueuesButton.LocalizedLabelText = L10NUtils.Localize("view_queues_researchers_description");

        _timeButton = _timeButtonHolder.InstantiatePrefab<TimeButton>();
        _timeButton.SetButtonText(L10NUtils.Localize(MILITARY_SCREEN_LOC_KEY));
        _timeButton.SetTimeRemaining(0);

        _researchWidget = _inProgressHolder.InstantiatePrefab<ResearchInProgress>();
        _researchWidget.SetData(0, 0, 0);

		CurrentMode = Mode.CAN_EQUIP;
    }

    private void UpdateModeState()
    {
        _canEquipGroup.SetActive(_mode == Mode.CAN_EQUIP);
        _cannotResearchGroup.SetActive(_mode == Mode.CANNOT_RESEARCH);
        _purchaseGroup.SetActive(_mode == Mode.PURCHASE);
        _inProgressGroup.SetActive(_mode == Mode.IN_PROGRESS);
    }

    /// <summary>
    /// Spinner state is reset first so a new item does not inherit a busy button. Mode precedence:
    /// a queue item gives IN_PROGRESS, else upgradeable gives PURCHASE, else a locked item gives
    /// CANNOT_RESEARCH, else CAN_EQUIP. Keys are formatted from the Id, so Id 7 reads "eq_7_title"
    /// and "eq_7_desc".
    /// </summary>
    public void SetData(Equipment equipment, Resources kingdomResources, bool unlocked, bool upgradeable, int freeSlotsCount, int collectSlotsCount, QueueItem item = null)
    {
        ResetNetworkSpinnerState();

        _name.text = L10NUtils.Localize(string.Format(EQUIP_NAME_LOC_KEY, equipment.Id));
        _description.text = L10NUtils.Localize(string.Format(EQUIP_DESC_LOC_KEY, equipment.Id));

        Utilities.ChangeSprite(_icon, string.Format(EQUIP_ICON, equipment.Type.ToString().ToLower()));

        // Only the first of the six bundle values is set, from SilverCost.
        ResourceBundle cost = new ResourceBundle(equipment.SilverCost, 0, 0, 0, 0, 0);
        if (item != null)
        {
            CurrentMode = Mode.IN_PROGRESS;
            _costWidget.SetCosts(cost, false);

            _researchWidget.SetData(item.TimeRemaining, item.Progress, item.GoldCompletionCost);
        }
        else if (upgradeable)
        {
            CurrentMode = Mode.PURCHASE;
            _costWidget.SetCosts(cost, false);

            // With free slots, the time button shows when affordable and the buy button when not;
            // with zero free slots both hide and the view-queues button shows instead, flagged
            // collectable when collectSlotsCount is above zero.
            bool canAfford = _costWidget.UpdateCanAfford(kingdomResources);
            _timeButton.gameObject.SetActive(canAfford && freeSlotsCount > 0);
            _buyResourcesButton.gameObject.SetActive(!canAfford && freeSlotsCount > 0);
            if(canAfford)
            {
                // ResearchTime is scaled by 1000 before being passed; when the cost is not
                // affordable the time button keeps whatever value it showed before.
                _timeButton.SetTimeRemaining(equipment.ResearchTime * 1000);
            }
            _viewQueuesButton.gameObject.SetActive(freeSlotsCount == 0);
            _viewQueuesButton.CanCollect = collectSlotsCount > 0;
        }
        else if (!unlocked)
        {
            CurrentMode = Mode.CANNOT_RESEARCH;
        }
        else
        {
            CurrentMode = Mode.CAN_EQUIP;
        }
    }

    /// <summary>
    /// Clears the network state of the time button and resets the premium button in the research
    /// widget.
    /// </summary>
    public void ResetNetworkSpinnerState()
    {
        _timeButton.GetButton().OnNetworkActivityComplete();
        _researchWidget.GetPremiumButton().ResetButton();
    }
}
