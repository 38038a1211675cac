/*
 * Displays one loot slot and tracks whether the player wants to keep it. SetData fills the labels,
 * the premium rental price and the rental text, and clears the wanted flag. A coroutine colours
 * the glow once the material atlas exists. The CurrentState setter sets the wanted flag for
 * Accepted, Discard and PremiumLocked and redraws every overlay. Validate picks a state from the
 * available space and the wanted flag. The keep and discard buttons only change the flag and raise
 * ClickedCallback, so the visible state stays as it is until the next Validate or state
 * assignment.
 */
using System.Collections;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CollectLootWidget : MediatedUi
{
    public enum State
    {
        Accepted,
        Discard,
        FullWaitForUser,
        /// <summary>
        /// Set only through Validate when it is called with empty true.
        /// </summary>
        Empty,
        PremiumLocked
    }

    [SerializeField] private UILabel _itemName;
    [SerializeField] private UISprite _itemSprite;
    [SerializeField] private UILabel _itemLevel;
    [SerializeField] private UISprite _districtSprite;
    [SerializeField] private UILabel _rarity;
    [SerializeField] private UISprite _glowSpirte;
    [SerializeField] private UILabel _overlayLabel;
    [SerializeField] private GameObject _overlayHolder;

    [SerializeField] private UIEventListener _noThanksEL;
    [SerializeField] private UIEventListener _dontDiscardEL;
    [SerializeField] private UILabel _noThanksLabel;

    [SerializeField] private GameObject _collectedHolder;
    [SerializeField] private GameObject _dontDiscardHolder;
    [SerializeField] private GameObject _noThanksHolder;
    [SerializeField] private GameObject _premiumHolder;

    [SerializeField] private UILabel _rentalLabel;

    [SerializeField] private PrefabInstantiator _goldButtonInstantiator;


    private PremiumButton _premiumButton;

    /// <summary>
    /// Set by SetData, and -1 before that. The screen reads it to find which slot a premium button
    /// rents.
    /// </summary>
    public int Index = -1;

    public PremiumButton PremiumButton
    {
        get { return _premiumButton; }
    }

    private LootSlot _lootSlot;

    public UIEventListener.VoidDelegate ClickedCallback;

    public bool UserWantsItem()
    {
        return _accepted;
    }

    private State _state;

    /// <summary>
    /// The player's choice to keep the item. The FullWaitForUser and Empty states leave it
    /// unchanged, so a full inventory does not erase the choice.
    /// </summary>
    private bool _accepted;

    public State CurrentState
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;

            if (_state == State.Accepted)
            {
                _accepted = true;
            }
            else if (_state == State.Discard || _state == State.PremiumLocked)
            {
                _accepted = false;
            }

            // Reads _lootSlot, so SetData must have run before any state is assigned.
            string fullKey = _lootSlot.LootItem.Type == ItemType.ITEM ? "crafting_items_full" : "crafting_cmdr_loot_materials_full";

            // The overlay appears for the full, discard and locked states. Its text is the
            // inventory-full message only for FullWaitForUser, and the discard message otherwise.
            _overlayHolder.SetActive(_state == State.FullWaitForUser || _state == State.Discard || _state == State.PremiumLocked);
            _overlayLabel.text = L10NUtils.Localize(_state == State.FullWaitForUser ? fullKey : "crafting_cmdr_loot_do_discard");

            _overlayLabel.color = (_state == State.Discard || _state == State.PremiumLocked) ? Utilities.KOTR_Red_Color : Color.white;

            _collectedHolder.SetActive(_state == State.Accepted);
            _itemName.color = _state == State.Accepted ? new Color32(131, 215, 0, 255) : new Color32(255, 255, 255, 255);

            _premiumHolder.SetActive(_state == State.PremiumLocked);

            if (_state != State.PremiumLocked)
            {
                // For a wanted item in a full inventory, the no-thanks button reads as discard.
                // Otherwise it reads as no thanks.
                _noThanksLabel.text = (_accepted && _state == State.FullWaitForUser) ? L10NUtils.Localize("crafting_cmdr_loot_do_discard") : L10NUtils.Localize("crafting_cmdr_loot_no_thanks");

                // Accepted shows only the no-thanks button and Discard shows only the
                // don't-discard button. A locked slot shows neither.
                _noThanksHolder.SetActive(_accepted && (_state == State.Accepted || _state == State.FullWaitForUser));
                _dontDiscardHolder.SetActive(!_accepted);
            }
            else
            {
                _noThanksHolder.SetActive(false);
                _dontDiscardHolder.SetActive(false);
            }
        }
    }

    public void SetDistrictIcon(string districtId)
    {
        _districtSprite.gameObject.SetActive(true);
        // Any district id other than the four checked here hides the icon.
        if (districtId == Utilities.DISTRICT_FOOD_PRODUCTION)
        {
            _districtSprite.spriteName = "icon-roster_resource-food";
        }
        else if (districtId == Utilities.DISTRICT_ORE_PRODUCTION)
        {
            _districtSprite.spriteName = "icon-roster_resource-ore";
        }
        else if (districtId == Utilities.DISTRICT_STONE_PRODUCTION)
        {
            _districtSprite.spriteName = "icon-roster_resource-stone";
        }
        else if (districtId == Utilities.DISTRICT_TIMBER_PRODUCTION)
        {
            _districtSprite.spriteName = "icon-roster_resource-timber";
        }
        else
        {
            _districtSprite.gameObject.SetActive(false);
        }
    }

    protected override void Awoken()
    {
        _premiumButton = _goldButtonInstantiator.InstantiatePrefab<PremiumButton>();
        _premiumButton.PremiumButtonType = global::PremiumButton.ButtonType.Premium;
        // A starting price that SetData replaces with the slot's current rental cost.
        _premiumButton.PremiumValue = 50;

        _noThanksEL.onClick += DontWantItem;
        _dontDiscardEL.onClick += WantItem;
    }

    private void DontWantItem(GameObject go)
    {
        // Only the flag changes here. The shown state stays the same until Validate or
        // CurrentState runs again.
        _accepted = false;
        if (ClickedCallback != null)
        {
            ClickedCallback(go);
        }
    }

    private void WantItem(GameObject go)
    {
        _accepted = true;
        if (ClickedCallback != null)
        {
            ClickedCallback(go);
        }
    }

    /// <summary>
    /// An empty slot gives Empty. Without space, a wanted slot waits in FullWaitForUser and an
    /// unwanted one becomes Discard. With space, a wanted slot becomes Accepted and an unwanted one
    /// stays Discard.
    /// </summary>
    public void Validate(bool spaceAvailable, bool empty)
    {
        if (empty)
        {
            CurrentState = State.Empty;
            return;
        }

        if (!spaceAvailable)
        {
            if (!_accepted)
            {
                CurrentState = State.Discard;
            }
            else
            {
                CurrentState = State.FullWaitForUser;
            }
        }
        else
        {
            if (_accepted)
            {
                CurrentState = State.Accepted;
            }
            else
            {
                CurrentState = State.Discard;
            }
        }
    }

    private IEnumerator SetColor(LootSlot slot)
    {
        // Runs on the client singleton and checks each frame until the atlas is loaded, so it
        // keeps running even if this widget is disabled.
        while (ClientSingleton.Instance.CraftItemManager.MaterialAtlas == null)
        {
            yield return null;
        }

        CraftMaterialColorSettings colorSettings = ClientSingleton.Instance.CraftItemManager.MaterialAtlas.gameObject.GetComponent<CraftMaterialColorSettings>();

        switch (slot.LootItem.Type)
        {
            case ItemType.CRAFTING_STONE:
                // Crafting stone colours are indexed by level from 1, so a level of 0 would be out of range.
                _glowSpirte.color = colorSettings.MaterialSettings[slot.LootItem.Level - 1].bgColor;
                break;
            case ItemType.ITEM:
                // Items keep whatever glow colour the sprite already has.
                break;
            default:
                // Rarity selects the colour row counting from 1, clamped so that rarity 0 and
                // rarity 1 both use row 0. Rarity 3 uses row 2.
                _glowSpirte.color = colorSettings.MaterialSettings[Mathf.Max(slot.LootItem.Rarity - 1, 0)].bgColor;
                break;
        }

        _rarity.color = _glowSpirte.color;
        // Glow opacity follows item level: levels in the range 1 to 6 are mapped onto alpha values
        // from 0.2 to 1.
        _glowSpirte.alpha = Utilities.LinearMap((float) slot.LootItem.Level, 1f, 6f, 0.2f, 1f);
    }

    public void SetData(LootSlot slot, int index, int commanderId, bool prevIsLocked = false)
    {
        Index = index;

        _itemSprite.GetComponent<CraftSpriteController>().SetupItem(slot.LootItem);
        
        // Overrides the starting price set in Awoken with the cost looked up for this commander
        // and slot.
        PremiumButton.PremiumValue = CraftingService.GetLootSlotActiveRentalCost(commanderId, index);

        _lootSlot = slot;
        // Cleared here, so callers must set CurrentState after SetData to give the slot its
        // starting choice.
        _accepted = false;
        _itemLevel.text = slot.LootItem.Level.ToString();
        // The D4 format pads the number to four digits, so rarity 3 gives the key
        // crafting_mat_rarity_0003.
        _rarity.text = L10NUtils.Localize(string.Format("crafting_mat_rarity_{0:D4}", slot.LootItem.Rarity));

        ClientSingleton.Instance.StartCoroutine(SetColor(slot));

        // With prevIsLocked set, the label uses the key for the previous index, so index 2 gives
        // crafting_cmdr_loot_extra_slot_1. The hours shown are the crafting service's maximum
        // rental time.
        _rentalLabel.text = L10NUtils.Localize("crafting_cmdr_loot_extra_slot_" + (prevIsLocked ? index - 1 : index)) + " (" +
                            string.Format(L10NUtils.Localize("crafting_cmdr_loot_extra_slot_time"), L10NUtils.LocalizeNumber(CraftingService.GetMaxLootSlotRentalHours())) + ")";

        // A failed lookup is only logged, and the name label keeps its previous text.
        try
        {   
            if (slot.LootItem != null && slot.LootItem.Type == ItemType.MATERIAL)
            {
                _itemName.text = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", slot.LootItem.ItemId)).ToUpperDigit();
            }
            else if (slot.LootItem != null && slot.LootItem.Type == ItemType.CRAFTING_STONE)
            {
                // All crafting stones share one name entry, whose padded key is
                // crafting_mat_name_0070.
                _itemName.text = L10NUtils.Localize(string.Format("crafting_mat_name_{0:D4}", 70)).ToUpperDigit();
            }
            else
            {
                _itemName.text = "LootItem NULL or Items are not supported yet";
            }
        }
        catch (System.Exception)
        {
            Debug.LogError("error getting lootitem spec");
        }
    }
}
