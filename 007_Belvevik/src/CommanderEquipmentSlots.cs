/*
 * Builds the commander's equipment slot widgets from two instantiator lists and keeps one extra
 * hand slot for two-handed items. Awake keys each widget by the slot type parsed from its
 * instantiator's object name. A right-side type that is already taken becomes the second hand
 * slot. SetData places items into widgets in the order of _allSlots. Selection changes that come
 * through ItemSelected are reported there; it then deselects the other slots and copies the
 * selection to the other hand for two-handed items. _selectionAutoChanged marks the next report
 * after ForceSelectSlot as forced.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using UnityEngine;

public class CommanderEquipmentSlots : MonoBehaviour {
    public delegate void EquipmentSelectedChanged(ItemInfo item, bool selected, SlotType slot, bool wasForce);
    [SerializeField] private List<PrefabInstantiator> _leftSlots;
    [SerializeField] private List<PrefabInstantiator> _rightSlots;

    /// <summary>
    /// Holds one widget per slot type. The second hand widget is kept only in _allSlots and
    /// _secondHandSlot.
    /// </summary>
    private Dictionary<SlotType, EquipItemWidget> _slots = new Dictionary<SlotType, EquipItemWidget>();
    /// <summary>
    /// Left widgets come first, then right ones, and SetData indexes its item list in this same
    /// order.
    /// </summary>
    private List<EquipItemWidget> _allSlots = new List<EquipItemWidget>();
    public EquipmentSelectedChanged OnEquipmentSelectedChanged;

    private EquipItemWidget _secondHandSlot;
    private bool _selectionAutoChanged;

    private void Awake()
    {
        foreach (PrefabInstantiator slot in _leftSlots)
        {
            // The instantiator's object name must match a SlotType member exactly, or Enum.Parse
            // throws.
            SlotType slotType = (SlotType) System.Enum.Parse(typeof (SlotType), slot.gameObject.name);
            EquipItemWidget widget = slot.InstantiatePrefab<EquipItemWidget>();
            widget.OnEquipItemSelected += ItemSelected;
            widget.Setup(true, slotType);
            widget.SetData(null);
            // If two left slots have the same type, Dictionary.Add throws.
            _slots.Add(slotType, widget);
            _allSlots.Add(widget);
        }

        foreach (PrefabInstantiator slot in _rightSlots)
        {
            SlotType slotType = (SlotType) System.Enum.Parse(typeof (SlotType), slot.gameObject.name);
            EquipItemWidget instantiatePrefab = slot.InstantiatePrefab<EquipItemWidget>();
            instantiatePrefab.Setup(false, slotType);
            instantiatePrefab.SetData(null);

            instantiatePrefab.OnEquipItemSelected += ItemSelected;
            _allSlots.Add(instantiatePrefab);

            // A right slot that repeats a type already in the dictionary becomes the second hand
            // slot. If several do, the last one is kept.
            if (_slots.ContainsKey(slotType))
            {
                _secondHandSlot = instantiatePrefab;
            }
            else
            {
                _slots.Add(slotType, instantiatePrefab);
            }
        }
    }

    public bool HasEmptyHandSlot
    {
        get
        {
            return _allSlots.Find(b => b.SlotType == SlotType.HAND && !b.HasItem) != null;
        }
    }

    public int SelectedSlotId
    {
        // The position in _allSlots of the first selected widget, or -1 when none is selected.
        get { return _allSlots.FindIndex(obj => obj.Selected); }
    }

    public SlotType SelectedSlotType
    {
        get
        {
            for (int i = 0; i < _allSlots.Count; ++i)
            {
                if (_allSlots[i].Selected)
                {
                    return _allSlots[i].SlotType;
                }
            }

            return SlotType.NONE;
        }
    }

    public List<ItemInfo> SelectedItems
    {
        get
        {
            List<ItemInfo> items = new List<ItemInfo>();
            for (int i = 0; i < _allSlots.Count; ++i)
            {
                // A two-handed item selected in both hand slots is listed only once.
                if (_allSlots[i].Selected && !items.Contains(_allSlots[i].Item))
                {
                    items.Add(_allSlots[i].Item);
                }
            }

            return items;
        }
    }

    private void ItemSelected(ItemInfo item, EquipItemWidget widget)
    {
        if (OnEquipmentSelectedChanged != null)
        {
            // The forced flag applies only to this report. It is cleared right after, but only
            // when a handler is attached.
            OnEquipmentSelectedChanged(item, widget.Selected, widget.SlotType, _selectionAutoChanged);
            _selectionAutoChanged = false;
        }

        foreach (EquipItemWidget slot in _allSlots)
        {
            if (slot != widget)
            {
                slot.SetSelected(false, false);
            }
        }

        // UI BUTTON CLICK SOUND
        ClientSingleton.Instance.AudioManager.PlaySoundClip(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/magic_click_01", typeof(AudioClip)) as AudioClip);

        // The other hand slot is selected again after the loop above deselected it. Clicking the
        // second hand slot selects the main slot for the item's type, and clicking the main slot
        // selects the second hand slot.
        if (item != null)
        {
            if (item.CommanderItemInfo.IsTwoHanded && widget.Selected)
            {
                if (widget == _secondHandSlot)
                {
                    _slots[item.CommanderItemInfo.SlotType].SetSelected(true, false);
                }
                else
                {
                    _secondHandSlot.SetSelected(true, false);
                }
            }
        }
    }

    public void ForceSelectSlot(SlotType slotType, bool twoHanded = false)
    {
        // Stays set until ItemSelected next reports, so that report is marked as forced.
        _selectionAutoChanged = true;

        EquipItemWidget emptyHandslot = null;

        foreach (EquipItemWidget s in _allSlots)
        {
            if (s.SlotType == SlotType.HAND && !s.HasItem)
            {
                emptyHandslot = s;
                break;
            }
        }

        // Requires a HAND entry in _slots, or the lookup throws KeyNotFoundException. justHandSlot
        // is the other hand widget, and is null when only one exists.
        EquipItemWidget twoHandedMainSlot = _slots[SlotType.HAND];
        EquipItemWidget justHandSlot = _allSlots.Find(b => b.SlotType == SlotType.HAND && b != twoHandedMainSlot);

        // Both hands are selected together, and the requested slot type is ignored.
        if (twoHanded)
        {
            twoHandedMainSlot.Selected = true;
            justHandSlot.SetSelected(true);
            return;
        }

        bool alreadyPicked = false;

        foreach (EquipItemWidget slot in _allSlots)
        {
            if (slotType == SlotType.HAND && slot.SlotType == SlotType.HAND)
            {
                // For a hand request, an empty hand slot is chosen first. Without one, the first
                // hand slot in _allSlots is selected and the loop stops.
                if (emptyHandslot != null && !alreadyPicked && !twoHanded)
                {
                    emptyHandslot.Selected = true;
                    alreadyPicked = true;

                    break;
                }
                
                if (alreadyPicked && twoHanded)
                {
                    slot.SetSelected(true);
                }
                else
                {
                    slot.Selected = true;
                    alreadyPicked = true;
                }

                if (!twoHanded)
                {
                    break;
                }
            }
            else if (slot.SlotType == slotType)
            {
                slot.Selected = true;
                alreadyPicked = true;
            }
        }
    }

    public void SetData(List<ItemInfo> items)
    {
        List<EquipItemWidget> ones = new List<EquipItemWidget>();
        // Item i goes to _allSlots[i], so the items must be ordered like the widgets and be no
        // more than _allSlots. Items whose slot type has no widget are skipped. Example: a
        // two-handed weapon at index 0 fills both _allSlots[0] and the second hand slot.
        for (int i = 0; i < items.Count; ++i)
        {
            ItemInfo item = items[i];
            if (item != null)
            {
                if (_slots.ContainsKey(item.CommanderItemInfo.SlotType))
                {
                    if (item.CommanderItemInfo.IsTwoHanded)
                    {
                        _secondHandSlot.SetData(item, true);
                        ones.Add(_secondHandSlot);
                    }

                    _allSlots[i].SetData(item);
                    ones.Add(_allSlots[i]);
                }
            }
        }

        // Every widget not filled above, including those for null entries, is cleared.
        foreach (EquipItemWidget slot in _allSlots)
        {
            if (!ones.Contains(slot))
            {
                slot.SetData(null);
            }
        }

        // When both hands were selected but the second hand ended up empty, the main hand slot's
        // Selected is set to true again.
        if (_secondHandSlot.Selected && _slots[SlotType.HAND].Selected && !_secondHandSlot.HasItem)
        {
            _slots[SlotType.HAND].Selected = true;
        }
    }
}
