/*
 * Shows details of one selected crafting item in either commander or defenses mode, and turns
 * touches and drag-panel movement into ItemInfoWidgetEvents notifications. Awake wires the touch
 * handler, builds the empty-roster warning, applies the serialized mode and shows the empty state.
 * Callers then use Init and SetData to change the mode and item, and CommandersAvailable to switch
 * between the assign button and the warning.
 */
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ItemInfoWidget : MonoBehaviour {
	
	public enum ItemType
	{
		Commander,
		Defenses
	}
	
	/// <summary>
	/// Localization keys; the _FMT entries take an item id or slot type padded to four digits.
	/// </summary>
	private static readonly string ASSIGN_COMMANDER_KEY = "crafting_inv_assign_commander";
	private static readonly string ASSIGN_DEFENSES_KEY = "crafting_inv_assign_walls";
	private static readonly string TITLE_KEY_FMT = "crafting_item_name_{0:D4}";
	private static readonly string SLOT_TYPE_KEY_FMT = "crafting_item_type_{0:D4}";
	private static readonly string REQUIRE_COMMANDER_KEY = "crafting_inv_commander_lvl_req";
	private static readonly string LEVEL_KEY = "building_panel_district_level";
	private static readonly string ONE_HANDED_KEY = "crafting_item_type_one_handed";
	private static readonly string TWO_HANDED_KEY = "crafting_item_type_two_handed";
	private static readonly string WARNING_PREFIX = "crafting_cmdr_assign_warning_cannot_assign";
	private static readonly string WARNING_POSTFIX = "crafting_cmdr_assign_warning_roster_empty";
	
	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private UILabel _typeLevel;
	[SerializeField]
	private UILabel _targetValue;
	[SerializeField]
	private UILabel _situationValue;
	[SerializeField]
	private UILabel _buff;
	[SerializeField]
	private UILabel _requiresCommander;
	
	[SerializeField]
	private UIEventListener _assignButton;
	[SerializeField]
	private UILabel _assignLabel;
	
	[SerializeField]
	private GameObject _battleGroup;
	[SerializeField]
	private UILabel _battleLabel;
    [SerializeField]
    private ItemType _type;
	
    [SerializeField]
    private GameObject _selectedGroup;
    [SerializeField]
    private GameObject _unselectedGroup;

    [SerializeField]
    private UIDraggablePanel _dragPanel;

    [SerializeField]
    private UIEventListener _touch;

    [SerializeField]
    private UILabel _noCommandersRosteredLabel;
    
    /// <summary>
    /// Drag panel position from the previous frame, which Update uses to compute movement.
    /// </summary>
    private Vector3 _oldDragPosition = Vector3.zero;

    /// <summary>
    /// Write-only: true shows the assign button, while false hides it and shows the no-commanders
    /// warning.
    /// </summary>
    public bool CommandersAvailable
    {
        set
        {
            _noCommandersRosteredLabel.gameObject.SetActive(!value);
            _assignButton.gameObject.SetActive(value);
        }
    }
    
	public UIEventListener AssignButton
	{
		get
		{
			return _assignButton;
		}
	}
	
	private void Awake()
	{
        // Removing the handler before adding it keeps it subscribed at most once.
        _touch.onPress -= OnTouchPress;
        _touch.onPress += OnTouchPress;

        // The warning text is the two localized strings joined by a colon and a space.
        _noCommandersRosteredLabel.text = string.Format("{0}: {1}",
                                                                                                          L10NUtils.Localize(WARNING_PREFIX),
                                                                                                          L10NUtils.Localize(WARNING_POSTFIX));
        CommandersAvailable = true;
		
		Init(_type);
		// Passing null shows the unselected group and returns before any label is touched.
		SetData(null);
	}
	
	public void Init(ItemType type)
	{
		_type = type;

		// The battle group is visible only in defenses mode.
		_battleGroup.SetActive(_type == ItemType.Defenses);
		
		_assignLabel.text = L10NUtils.Localize(_type == ItemType.Commander ? ASSIGN_COMMANDER_KEY : ASSIGN_DEFENSES_KEY);
	}

    private void OnTouchPress(GameObject go, bool press)
    {
        ItemInfoWidgetEvents.TriggerOnTouchItem(press);
    }

    public void SetData(ItemInfo item)
	{
		// Null shows the unselected view and stops. A non-null item must carry CommanderItemInfo,
		// which is read before the mode check.
		_selectedGroup.SetActive(item != null);
		_unselectedGroup.SetActive(item == null);
		
		if (item == null) return;
		
		_title.text = L10NUtils.Localize(string.Format(TITLE_KEY_FMT, item.ItemId));
		_requiresCommander.text = string.Format(L10NUtils.Localize(REQUIRE_COMMANDER_KEY), L10NUtils.LocalizeNumber(item.CommanderItemInfo.CommanderLevel));
		
		if (_type == ItemType.Defenses) 
		{
		} 
		else if (_type == ItemType.Commander)
		{
			string level = string.Format(L10NUtils.Localize(LEVEL_KEY), L10NUtils.LocalizeNumber(item.Level));
			string type = string.Empty;
			// Hand slots are labeled one- or two-handed. Any other slot looks up a key by the slot
			// type's numeric value, so 3 gives crafting_item_type_0003.
			if (item.CommanderItemInfo.SlotType == SlotType.HAND)
			{
				type = item.CommanderItemInfo.IsTwoHanded ? L10NUtils.Localize(TWO_HANDED_KEY) : L10NUtils.Localize(ONE_HANDED_KEY);
			}
			else
			{
				type = L10NUtils.Localize(string.Format(SLOT_TYPE_KEY_FMT, (int)item.CommanderItemInfo.SlotType));
			}
			_typeLevel.text = string.Format("{0} - {1}", type, level);
			
			// Only the first buff entry is displayed.
			BuffInfo buffInfo = item.CommanderItemInfo.Buffs[0];
			
			_targetValue.text = Utilities.CraftingBuffAppliesToLocale(buffInfo, true);
			_situationValue.text = Utilities.CraftingBuffScenarioToLocale(buffInfo, true);
			_buff.text = Utilities.CraftingBuffValueToLocale(buffInfo, true);
		}
	}

    void Update()
    {
        // Compares the drag panel's local position with last frame's. A move from y 10 to y 25
        // raises a drag event with (0, 15), and no event is raised while the panel stays still.
        Vector3 localPosition = _dragPanel.transform.localPosition;
        Vector3 diff = localPosition - _oldDragPosition;
        _oldDragPosition = localPosition;

        if (diff.sqrMagnitude > 0f)
        {
            ItemInfoWidgetEvents.TriggerOnItemDrag(new Vector2(diff.x, diff.y));
        }
    }
}
