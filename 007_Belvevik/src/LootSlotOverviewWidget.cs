/*
 * Shows a commander's used loot slots out of a fixed three, an optional countdown and an unlock
 * button. SetData drives all of it and calls UpdateTimeRemaining first, because the slot label's
 * colour depends on whether the time label ended up visible.
 */
using UnityEngine;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class LootSlotOverviewWidget : MonoBehaviour 
{
    private static readonly int MAX_UI_TROOP_SLOTS = 3;
    private static readonly string SLOT_LABEL_LOC_KEY = "crafting_cmdr_loot_slots";
    private static readonly string SLOT_ALL_UNLOCKED_LOC_KEY = "crafting_cmdr_loot_all_slots";

    [SerializeField]
    UILabel _slotLabel;
    [SerializeField]
    UILabel _timeLabel;
    /// <summary>
    /// Needs at least MAX_UI_TROOP_SLOTS entries, because SetData indexes the first three.
    /// </summary>
    [SerializeField]
    LootSlotWidget[] _slots;

    [SerializeField]
    UIEventListener _unlockButton;

    [SerializeField]
    UILabel _disabledLabel;

    public UIEventListener UnlockButton { get { return _unlockButton; } }

    public void SetData(LootSlots lootSlots, CommanderState state, long timeRemaining = -1)
    {
        var itemsCount = lootSlots.UsedSlotCount;
        // Only one or two used slots count as unlocked. Zero or three hide the button and show the
        // disabled label.
        var unlocked = itemsCount > 0 && itemsCount < MAX_UI_TROOP_SLOTS;

        // The unlock button also needs the commander to be IDLE or DEFENDING.
        _unlockButton.gameObject.SetActive((state == CommanderState.IDLE || state == CommanderState.DEFENDING) 
            && unlocked
            && itemsCount < MAX_UI_TROOP_SLOTS);
        
        UpdateTimeRemaining(timeRemaining);

        // Blue while a countdown is visible, otherwise white.
        var labelColor = _timeLabel.gameObject.activeSelf ? Utilities.COLOR_KOTR_Blue : Utilities.COLOR_White;
        _slotLabel.text = string.Format(L10NUtils.Localize(SLOT_LABEL_LOC_KEY),
            labelColor,
            L10NUtils.LocalizeNumber(itemsCount),
            L10NUtils.LocalizeNumber(MAX_UI_TROOP_SLOTS));
        
        for (var i = 0; i < MAX_UI_TROOP_SLOTS; i++)
        {
            // Slots fill from the left: with two used, slots 0 and 1 show available and slot 2
            // does not.
            _slots[i].Available = i + 1 <= itemsCount;
        }

        _disabledLabel.gameObject.SetActive(!unlocked);
        if (!unlocked)
        {
            _disabledLabel.text = L10NUtils.Localize(SLOT_ALL_UNLOCKED_LOC_KEY);
        }
    }

    public void UpdateTimeRemaining(long timeRemaining)
    {
        // Zero or less, including the default -1, hides the countdown.
        _timeLabel.gameObject.SetActive(timeRemaining > 0);
        if (_timeLabel.gameObject.activeSelf)
        {
            _timeLabel.text = L10NUtils.LocalizeTime(timeRemaining, false);
        }
    }
}
