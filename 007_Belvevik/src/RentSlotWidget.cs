/*
 * Shows one loot slot in one of three states, derived from the slot. Slots that are not locked by
 * default are available. Locked slots that are rented show as unlocked with their remaining rental
 * time. Other locked slots show the rental offer, its duration and a premium button with the
 * rental cost. UpdateTimeRemaining refreshes only the time of a rented slot.
 */
using UnityEngine;

using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RentSlotWidget : MonoBehaviour
{
	private static readonly string AVAIL_LOC_KEY = "crafting_cmdr_loot_available";
	private static readonly string UNLOCKED_LOC_KEY = "crafting_cmdr_loot_unlocked";
	private static readonly string RENT_LOC_KEY_FMT = "crafting_cmdr_loot_extra_slot_{0}";
	private static readonly string RENT_TIME_LOC_KEY = "crafting_cmdr_loot_extra_slot_time";
	
	[SerializeField] private GameObject _available;
	[SerializeField] private GameObject _unavailable;
	
	[SerializeField] private UILabel _statusLabel;
	[SerializeField] private UILabel _timeLabel;
	[SerializeField] private UIFont _normalTimeFont;
	[SerializeField] private UIFont _smallTimeFont;
	
	[SerializeField] private PrefabInstantiator _premiumButtonHolder;
	
	private PremiumButton _premiumButton;
	
	private void Awake()
	{
		_premiumButton = _premiumButtonHolder.InstantiatePrefab<PremiumButton>();
		_premiumButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
	}
	
	public void SetData(int slotIndex, LootSlot slot, int totalHours)
	{
		var state = GetState(slot);
		
		// The time label shows for both rented and lockable slots, and the premium button shows
		// only for locked ones.
		_available.SetActive(state == State.AVAILABLE || state == State.UNLOCKED);
		_unavailable.SetActive(state == State.LOCKED);
		
		_premiumButton.gameObject.SetActive(state == State.LOCKED);
		
		_timeLabel.gameObject.SetActive(state == State.UNLOCKED || state == State.LOCKED);
		
		if (state == State.AVAILABLE)
		{
			_statusLabel.text = L10NUtils.Localize(AVAIL_LOC_KEY);
			_statusLabel.color = Utilities.KOTR_Grey_Color;
		}
		else if (state == State.UNLOCKED)
		{
			_statusLabel.text = L10NUtils.Localize(UNLOCKED_LOC_KEY);
			_statusLabel.color = Utilities.KOTR_Blue_Color;
			_timeLabel.font = _smallTimeFont;
			UpdateTimeRemaining(slot);
			_timeLabel.color = Utilities.KOTR_Blue_Color;
		}
		else
		{
			// The rental text key includes the slot index, so slot 2 uses the key ending in
			// extra_slot_2.
			_statusLabel.text = L10NUtils.Localize(string.Format(RENT_LOC_KEY_FMT, slotIndex.ToString() ));
			_statusLabel.color = Utilities.KOTR_Yellow_Color;
			_timeLabel.font = _normalTimeFont;
			// The duration is totalHours inserted into the localized time text.
			_timeLabel.text = string.Format(L10NUtils.Localize(RENT_TIME_LOC_KEY), L10NUtils.LocalizeNumber(totalHours));
			_timeLabel.color = Utilities.KOTR_Yellow_Color;
			_premiumButton.PremiumValue = slot.RentalCost;
		}
	}
	
	/// <summary>
	/// Does nothing unless the slot is currently rented, so it can be called for any slot on a
	/// timer.
	/// </summary>
	public void UpdateTimeRemaining(LootSlot slot)
	{
		var state = GetState(slot);
		if (state != State.UNLOCKED)
		{
			return;
		}
		
		_timeLabel.text = L10NUtils.LocalizeTime(slot.RentalTimeRemaining);
	}
	
	public PremiumButton GetPremiumButton()
	{
		return _premiumButton;
	}
	
	/// <summary>
	/// A slot that is not locked by default counts as available even if it is rented; the rental
	/// check applies only to locked slots.
	/// </summary>
	private State GetState(LootSlot slot)
	{
		if (!slot.IsLockedByDefault)
		{
			return State.AVAILABLE;
		}
	
		if (slot.IsRented())
		{
			return State.UNLOCKED;
		}
		
		return State.LOCKED;
	}
	
	public enum State
	{
		AVAILABLE,
		UNLOCKED,
		LOCKED
	}
}
