/*
 * Shows three loot-rental slots with a used-slot count and a confirm button, and reports a
 * premium-button click as the index of its slot. Awake instantiates the three slot widgets. Unity
 * runs OnEnable next, which resets the buttons, and Start after that, which collects each slot's
 * premium button and wires the shared click handler. The list order matches the slot order, so a
 * button's position is its slot index.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using Belvevik.Shared.Utility;

public class CommanderRentSlotWidget : MonoBehaviour
{
	private static readonly int MAX_UI_SLOT_COUNT = 3;
	private static readonly string SLOT_LABEL_LOC_KEY = "crafting_cmdr_loot_slots";

	[SerializeField]
	private UILabel _statusLabel;
	[SerializeField]
	private PrefabInstantiator _slotOneHolder;
	[SerializeField]
	private PrefabInstantiator _slotTwoHolder;
	[SerializeField]
	private PrefabInstantiator _slotThreeHolder;
	[SerializeField]
	private UINetworkImageButton _confirmButton;

	public delegate void OnRentSlotClick(int index);
	public OnRentSlotClick onRentSlotClick;

	RentSlotWidget[] _slots;

	List<GameObject> _premiumButtons;

	private void Awake()
	{
		// The slots must exist before OnEnable, which runs before Start on the first activation
		// and calls ResetButton on every slot.
		_slots = new RentSlotWidget[MAX_UI_SLOT_COUNT];
		_slots[0] = _slotOneHolder.InstantiatePrefab<RentSlotWidget>();
		_slots[1] = _slotTwoHolder.InstantiatePrefab<RentSlotWidget>();
		_slots[2] = _slotThreeHolder.InstantiatePrefab<RentSlotWidget>();
	}

	// Use this for initialization
	void Start()
	{
		_premiumButtons = new List<GameObject>(MAX_UI_SLOT_COUNT);
		for (int i = 0; i < MAX_UI_SLOT_COUNT; ++i)
		{
			_premiumButtons.Add(_slots[i].GetPremiumButton().gameObject);
		}
		AddRentSlotClickHandler(OnPremiumButtonClick);
	}

	private void OnPremiumButtonClick(GameObject go)
	{
		if (onRentSlotClick != null)
		{
			// IndexOf returns the slot index from 0 to 2, or -1 for a sender that is not one of
			// the three buttons.
			onRentSlotClick(_premiumButtons.IndexOf(go));
		}
	}

	private void AddRentSlotClickHandler(PremiumButton.OnPremiumButtonClick callback)
	{
		for (int i = 0; i < MAX_UI_SLOT_COUNT; ++i)
		{
			// Removing the handler before adding it keeps one subscription per button even when
			// this runs more than once.
			_slots[i].GetPremiumButton().OnClick -= callback;
			_slots[i].GetPremiumButton().OnClick += callback;
		}
	}

	public void SetData(Belvevik.Kotr.Model.Items.LootSlots lootSlots, int slotMaxRentalTime, long minCooldownTime)
	{
		// The count is coloured blue while any cooldown is running, that is, when minCooldownTime
		// is positive.
		string color = minCooldownTime > 0? Utilities.COLOR_KOTR_Blue : Utilities.COLOR_White;
		_statusLabel.text = string.Format(L10NUtils.Localize(SLOT_LABEL_LOC_KEY), color,
			L10NUtils.LocalizeNumber(lootSlots.UsedSlotCount), L10NUtils.LocalizeNumber(MAX_UI_SLOT_COUNT));

		// LootSlotList must hold at least three entries; only the first three are shown, and
		// entries beyond that are ignored.
		for (int i = 0; i < MAX_UI_SLOT_COUNT; ++i)
		{
			Belvevik.Kotr.Model.Items.LootSlot slot = lootSlots.LootSlotList[i];
			_slots[i].SetData(i, slot, slotMaxRentalTime);
		}
	}

	public void UpdateTimeRemaining(Belvevik.Kotr.Model.Items.LootSlots lootSlots)
	{
		for (int i = 0; i < MAX_UI_SLOT_COUNT; ++i)
		{
			_slots[i].UpdateTimeRemaining(lootSlots.LootSlotList[i]);
		}
	}

	public UIEventListener ConfirmButton
	{
		get { return _confirmButton.gameObject.GetComponent<UIEventListener>(); }
	}

	/// <summary>
	/// Re-enabling the widget clears the network-busy state of the confirm button and of all three
	/// premium buttons.
	/// </summary>
	void OnEnable()
	{
		ResetButton();
	}

	public void ResetButton()
	{
		_confirmButton.OnNetworkActivityComplete();
		for (int i = 0; i < MAX_UI_SLOT_COUNT; ++i)
		{
			_slots[i].GetPremiumButton().ResetButton();
		}
	}
}
