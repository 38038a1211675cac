/*
 * Shows details for a commander item selection in one of four states: nothing selected, an empty
 * slot, a single item with its bonus or level requirement, or a pair of items. SetData chooses
 * which groups are visible from the selection flag and the item list; the single-item overload
 * wraps its item in a one-element list. ForInventory picks which of the remove and swap buttons is
 * shown and returned by Button, and switches the nothing-selected hint text. Awake starts the
 * widget in inventory mode with nothing selected.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CommanderItemStatsWidget : MonoBehaviour
{
  private static readonly string INVENTORY_KEY = "crafting_cmdr_assign_select_inv_item_details";

  private static readonly string ASSIGN_KEY = "crafting_cmdr_assign_select_assigned_item_details";

  /// <summary>
  /// The _FMT keys take an id padded to four digits; for example, item id 12 gives
  /// crafting_item_name_0012.
  /// </summary>
  private static readonly string SLOT_TYPE_KEY_FMT = "crafting_item_type_{0:D4}";

  private static readonly string ITEM_NAME_KEY_FMT = "crafting_item_name_{0:D4}";

  private static readonly string REQUIRE_CMDR_KEY = "troops_recruit_requires_commander_level";

  private static readonly string SET_TYPE_KEY_FMT = "crafting_sets_name_{0:D4}";

  private static readonly string TWO_ITEMS_TITLE = "crafting_cmdr_assign_two_slots_selected";

  [SerializeField]
  private UILabel _title;

  [SerializeField]
  private GameObject _requiresCommanderGroup;

  [SerializeField]
  private UILabel _requiresCommanderLabel;

  [SerializeField]
  private GameObject _nothingSelectedGroup;

  [SerializeField]
  private UILabel _nothingLabel;

  [SerializeField]
  private GameObject _emptySlotSelectedGroup;

  [SerializeField]
  private GameObject _itemSelectedGroup;

  [SerializeField]
  private UIPanel _buttonsPanel;

  [SerializeField]
  private UILabel _appliesToLabel;

  [SerializeField]
  private UILabel _situationLabel;

  [SerializeField]
  private UILabel _effectLabel;

  [SerializeField]
  private UIEventListener _removeButton;

  [SerializeField]
  private UIEventListener _swapButton;

  [SerializeField]
  private UISprite _twoHandedIcon;

  [SerializeField]
  private GameObject _twoItemsSelectedGroup;

  [SerializeField]
  private UILabel _itemTwoLabel;

  private bool _forInventory;

  public ItemInfo Item { get; set; }

  public UIEventListener Button
  {
    get
    {
      // Swap in inventory mode and remove otherwise; OtherButton is always the other one.
      return ForInventory ? _swapButton : _removeButton;
    }
  }

  private UIEventListener OtherButton
  {
    get
    {
      return ForInventory ? _removeButton : _swapButton;
    }
  }

  /// <summary>
  /// Write-only; it does the same as SetActionButtonActive.
  /// </summary>
  public bool CanEditCommander
  {
    set
    {
      _buttonsPanel.gameObject.SetActive(value);
    }
  }

  public bool ForInventory
  {
    get
    {
      return _forInventory;
    }

    set
    {
      _forInventory = value;
      _nothingLabel.text = L10NUtils.Localize(value ? CommanderItemStatsWidget.INVENTORY_KEY : CommanderItemStatsWidget.ASSIGN_KEY);
      // The other button is hidden before this mode's button is shown, so exactly one of the two
      // is active after each set.
      OtherButton.gameObject.SetActive(false);
      Button.gameObject.SetActive(true);
    }
  }

  void Awake()
  {
    Item = null;
    ForInventory = true;
    // A one-element list holding null, with selected false, gives the nothing-selected state.
    SetData(false, SlotType.NONE, new List<ItemInfo> { null }, 0);
  }

  public void SetActionButtonActive(bool active)
  {
    _buttonsPanel.gameObject.SetActive(active);
  }

  public void SetData(bool selected, SlotType slot, ItemInfo item, int commanderLevel)
  {
    SetData(selected, slot, new List<ItemInfo> { item }, commanderLevel);
  }

  private string GetItemText(ItemInfo item)
  {
    if (item == null)
    {
      return string.Empty;
    }

    // Produces text like "set name: item name (level)", with the level as a localized number.
    string itemName = string.Format("{0} ({1})", L10NUtils.Localize(string.Format(ITEM_NAME_KEY_FMT, item.ItemId)), L10NUtils.LocalizeNumber(item.Level));
    return string.Format("{0}: {1}", L10NUtils.Localize(string.Format(SET_TYPE_KEY_FMT, item.CommanderItemInfo.Set.Id)), itemName);
  }

  public void SetData(bool selected, SlotType slot, List<ItemInfo> items, int commanderLevel)
  {
    // Item is the first non-null entry, so in a pair whose first entry is null it becomes the
    // second.
    Item = items.Find((i) =>
    {
      return i != null;
    });
    // The title is hidden exactly when there is no item and no slot is selected.
    _nothingSelectedGroup.SetActive(Item == null && !selected);
    _title.gameObject.SetActive(!_nothingSelectedGroup.activeSelf);
    _emptySlotSelectedGroup.SetActive(Item == null && selected);

    if (_emptySlotSelectedGroup.activeSelf)
    {
      _title.text = L10NUtils.Localize(string.Format(SLOT_TYPE_KEY_FMT, (int)slot));
    }

    if (_emptySlotSelectedGroup.activeSelf || _nothingSelectedGroup.activeSelf)
    {
      _requiresCommanderGroup.SetActive(false);
      _itemSelectedGroup.SetActive(false);
      _twoItemsSelectedGroup.SetActive(false);
    }

    // A two-entry list with at least one item takes priority over the single-item view, even when
    // selected is false. A null entry adds no text, and the newline follows the first item
    // whenever it is present.
    if (items.Count == 2 && (items[0] != null || items[1] != null))
    {
      _twoItemsSelectedGroup.SetActive(true);
      _itemSelectedGroup.SetActive(false);
      _requiresCommanderGroup.SetActive(false);
      _title.text = L10NUtils.Localize(TWO_ITEMS_TITLE);
      _itemTwoLabel.text = GetItemText(items[0]);

      if (items[0] != null)
      {
        _itemTwoLabel.text += "\n";
      }

      _itemTwoLabel.text += GetItemText(items[1]);
    }
    else if (Item != null && selected)
    {
      _twoItemsSelectedGroup.SetActive(false);
      // The item is locked when it needs a higher commander level than the one given. For example,
      // item level 10 with commander level 8 is locked, while 10 with 10 is not.
      bool isLocked = Item.CommanderItemInfo.CommanderLevel > commanderLevel;
      _requiresCommanderGroup.SetActive(isLocked);
      _itemSelectedGroup.SetActive(!isLocked);
      _title.text = GetItemText(Item);

      if (isLocked)
      {
        _requiresCommanderLabel.text = string.Format(L10NUtils.Localize(CommanderItemStatsWidget.REQUIRE_CMDR_KEY), L10NUtils.LocalizeNumber(Item.CommanderItemInfo.CommanderLevel));
      }
      else
      {
        // Only the item's first buff is shown.
        BuffInfo info = Item.CommanderItemInfo.Buffs[0];
        _appliesToLabel.text = Utilities.CraftingBuffAppliesToLocale(info, true);
        _situationLabel.text = Utilities.CraftingBuffScenarioToLocale(info, true);
        _effectLabel.text = Utilities.CraftingBuffValueToLocale(info, true);
        _twoHandedIcon.gameObject.SetActive(Item.CommanderItemInfo.IsTwoHanded);
      }
    }
  }
}
