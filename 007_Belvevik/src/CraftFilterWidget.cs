/*
 * Drives two linked popup lists: the first picks a mode (all, items by slot type, or item sets)
 * and the second is refilled with that mode's choices. Every change, from either popup or from
 * SetListFilter, ends in onFilterChange with the current ListType and an id derived from the
 * second popup's selection. SetMode decides which item sets fill the set list and, for MINE,
 * whether the item and set modes are offered. Labels are localization lookups, and selections are
 * matched back by comparing localized text.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;

public class CraftFilterWidget : MediatedUi
{
    /// <summary>
    /// The id depends on ListType: for SET it is the matched set's Id or -1, for ITEM the slot's
    /// position among SlotType values, for ALL the selection index; switches to ITEM or ALL mode
    /// report 0.
    /// </summary>
    public delegate void OnFilterChange(ListType listType, int id);
    public OnFilterChange onFilterChange;

    private static readonly string ITEM_KEY = "crafting_inv_filter_type";
    private static readonly string ITEM_SET_KEY = "crafting_craft_filter_set";
    private static readonly string ALL_KEY = "crafting_inv_filter_all";
    /// <summary>
    /// {0:D4} zero-pads to four digits: slot value 3 yields crafting_item_type_0003, and set id 7
    /// with the next format yields crafting_sets_name_0007.
    /// </summary>
    private static readonly string SLOT_TYPE_KEY_FMT = "crafting_item_type_{0:D4}";
    private static readonly string SET_TYPE_KEY_FMT = "crafting_sets_name_{0:D4}";

    public enum ListType
    {
        ITEM,
        SET,
        ALL
    }

    public enum ItemSetMode
    {
        ALL,
        MINE,
        UNLOCKED
    }

    [SerializeField]
    private UIPopupList _listFilter;
    [SerializeField]
    private UISprite _listDownArrow;
    [SerializeField]
    private UIPopupList _typeFilter;
    [SerializeField]
    private UISprite _typeDownArrow;
    [SerializeField]
    private Color _labelColor;


    /// <summary>
    /// Display order of the slot type list; ITEM selections are mapped back through this array by
    /// list index, so it must match what UseCommanderItemTypeFilter adds.
    /// </summary>
    private static readonly SlotType[] UX_ITEM_ORDER = { SlotType.HAND, SlotType.HELM, SlotType.BODY, SlotType.TRINKET, SlotType.NONE};
    
    private ListType _listType;
    private ItemSetMode _setMode;
    public ItemSetMode SetMode 
    {
        get { return _setMode; }
        // Setting the mode rebuilds the mode list via SetFilterBasedOnItemsAvailable; the type
        // list is refilled only on the next switch to set mode.
        set {
            _setMode = value;
            SetFilterBasedOnItemsAvailable();
        }
    }

    public UIPopupList TypePopupList
    {
        get { return _typeFilter; }
    }

    protected override void Awoken()
    {
        base.Awoken();

        // Runs before the mode list is assigned below; with ALL the availability check does
        // nothing, and the full three-entry list is then set.
        SetMode = ItemSetMode.ALL;

        _listFilter.items = new List<string>()
        {
            L10NUtils.Localize(ALL_KEY),
            L10NUtils.Localize(ITEM_KEY),
            L10NUtils.Localize(ITEM_SET_KEY)
        };

        _listFilter.onSelectionChange -= OnListFilterSelectionChange;
        _listFilter.onSelectionChange += OnListFilterSelectionChange;

        _typeFilter.onSelectionChange -= OnTypeFilterSelectionChange;
        _typeFilter.onSelectionChange += OnTypeFilterSelectionChange;
        
        UseCommanderItemTypeFilter();

        _typeFilter.textLabel.color = _labelColor;
        _listFilter.textLabel.color = _labelColor;
    }

    private void TriggerFilterChanged(int id)
    {
        if (onFilterChange != null)
        {
            onFilterChange(_listType, id);
        }
    }

    private void OnTypeFilterSelectionChange(string item)
    {
        int id = -1;
        if (_listType == ListType.SET)
        {
            // The sets are fetched again on each selection and scanned for the first whose
            // localized name equals the chosen text; with no match id stays -1.
            List<ItemSet> sets = SetMode == ItemSetMode.MINE ? CraftingService.GetMyItemSets() : CraftingService.GetAvailableItemSets();

            if (SetMode == ItemSetMode.MINE)
            {
                // Orders my sets by ascending Id, which only decides the winner when two sets
                // localize to the same name.
                sets.Sort((x, y) =>
                {
                    if (x.Id > y.Id) { return 1; }
                    if (x.Id < y.Id) { return -1; }
                    return 0;
                });
            }

            foreach (ItemSet set in sets)
            {
                string setName = L10NUtils.Localize(string.Format(SET_TYPE_KEY_FMT, set.Id));
                if (setName.Equals(item))
                {
                    id = set.Id;
                    break;
                }
            }
        }
        else if (_listType == ListType.ITEM)
        {
            // The list index picks the slot from UX_ITEM_ORDER, and id counts the Enum.GetValues
            // entries, which come sorted by value, before that slot; text not in the list leaves
            // id at 0.
            int idx = _typeFilter.items.IndexOf(item);
            id = 0;
            if (idx >= 0)
            {
                foreach (SlotType slot in Enum.GetValues(typeof(SlotType)))
                {
                    if (slot == UX_ITEM_ORDER[idx])
                    {
                        break;
                    }
                    id++;
                }
            }
        }
        else
        {
            // In ALL mode the list holds only "-", so that selection gives 0.
            id = _typeFilter.items.IndexOf(item);
        }
        
        TriggerFilterChanged(id);
    }

    /// <summary>
    /// Sets the mode from code without touching the mode popup, then fires a filter change as a
    /// user switch would.
    /// </summary>
    public void SetListFilter(ListType type)
    {
        _listType = type;

        if (type == ListType.ITEM)
        {
            UseCommanderItemTypeFilter();
        }
        else if (type == ListType.SET)
        {
            UseItemSetTypeFilter();
        }
        else
        {
            UseAllFilter();
        }

        // Mode switches report the id of the set shown for sets, and 0 otherwise.
        if (_listType == ListType.SET)
        {
            OnTypeFilterSelectionChange(_typeFilter.selection);
        }
        else
        {
            TriggerFilterChanged(0);
        }
    }

    private void OnListFilterSelectionChange(string item)
    {
        // Modes are recognized by their localized labels; text matching none keeps the current
        // mode but still fires a change.
        if (item.Equals(L10NUtils.Localize(ITEM_KEY)))
        {

            UseCommanderItemTypeFilter();

        }
        else if (item.Equals(L10NUtils.Localize(ITEM_SET_KEY)))
        {
            
            UseItemSetTypeFilter();

        }
        else if (item.Equals(L10NUtils.Localize(ALL_KEY)))
        {

            UseAllFilter();

        }

        if (_listType == ListType.SET)
        {
            OnTypeFilterSelectionChange(_typeFilter.selection);
        }
        else
        {
            TriggerFilterChanged(0);
        }
    }

    private void UseCommanderItemTypeFilter()
    {
        _listType = ListType.ITEM;
        // The list is emptied and refilled in UX_ITEM_ORDER order, and the first label becomes the
        // selection.
        _typeFilter.items.Clear();
        bool first = true;
        foreach (SlotType type in UX_ITEM_ORDER)
        {
            string key = L10NUtils.Localize(string.Format(SLOT_TYPE_KEY_FMT, (int)type));
            if (first)
            {
                _typeFilter.selection = key;
                first = false;
            }
            _typeFilter.items.Add(key);
        }

        SetTypeFilterEnabled(true, _typeDownArrow);
    }

    private void UseItemSetTypeFilter()
    {
        _listType = ListType.SET;
        _typeFilter.items.Clear();
       
        // MINE and UNLOCKED use the service's set lists in returned order; with no sets the list
        // stays empty and the selection is not reassigned.
        if (SetMode == ItemSetMode.MINE || SetMode == ItemSetMode.UNLOCKED) {
            List<ItemSet> sets = SetMode == ItemSetMode.MINE ? CraftingService.GetMyItemSets() : CraftingService.GetAvailableItemSets();

            if (sets.Count != 0) {
                bool first = true;
                foreach (ItemSet set in sets)
                {
                    string setName = L10NUtils.Localize(string.Format(SET_TYPE_KEY_FMT, set.Id));
                    if (first)
                    {
                        _typeFilter.selection = setName;
                        first = false;
                    }
                    _typeFilter.items.Add(setName);
                }
            }
        } else {
            // ALL mode lists every set in the dictionary's enumeration order, selecting the first.
            Dictionary<int, ItemSet> itemSets = CraftingService.GetAllItemSets();
            bool first = true;

            foreach (KeyValuePair<int, ItemSet> kvp in itemSets) {
                string setName = L10NUtils.Localize(string.Format(SET_TYPE_KEY_FMT, kvp.Value.Id));
                if (first) {
                    _typeFilter.selection = setName;
                    first = false;
                }
                _typeFilter.items.Add(setName);
            }
        }
        
        SetTypeFilterEnabled(true, _typeDownArrow);
    }

    public void SetFilterBasedOnItemsAvailable()
    {
        // Only MINE mode changes anything: without owned sets just the All label is offered and
        // the type popup shows it too; otherwise all three modes are listed.
        if (SetMode == ItemSetMode.MINE)
        {
            if (CraftingService.GetMyItemSets().Count == 0)
            {
                _listFilter.items = new List<string>()
                {
                    L10NUtils.Localize(ALL_KEY)
                };
                _typeFilter.selection = L10NUtils.Localize(ALL_KEY);
            }
            else
            {
                _listFilter.items = new List<string>()
                {
                    L10NUtils.Localize(ALL_KEY),
                    L10NUtils.Localize(ITEM_KEY),
                    L10NUtils.Localize(ITEM_SET_KEY)
                };
            }
        }
    }

    private void UseAllFilter()
    {
        _listType = ListType.ALL;
        _typeFilter.items = new List<string>()
        {
            "-"
        };
        _typeFilter.selection = "-";

        SetTypeFilterEnabled(false, _typeDownArrow);
    }

    private void SetTypeFilterEnabled(bool enabled, UISprite arrow)
    {
        // Toggles the popup component, its BoxCollider and UIButton together with the arrow, and
        // greys the label when off; both components must be on the popup's object for GetComponent
        // to find them.
        _typeFilter.enabled = enabled;
        _typeFilter.GetComponent<BoxCollider>().enabled = enabled;
        _typeFilter.GetComponent<UIButton>().enabled = enabled;
        arrow.gameObject.SetActive(enabled);

        _typeFilter.textLabel.color = enabled ? _labelColor : Utilities.KOTR_Grey_Color;
    }
}
