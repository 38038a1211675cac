/*
 * Shows one equipment slot: either the slot icon or an equipped item with its level, plus a
 * selected border. The look follows four display states that combine empty or equipped with
 * selected or not. A click flips Selected, which calls OnEquipItemSelected with the current item
 * before the visuals change; SetData swaps the item and keeps the selection.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using UnityEngine;

public class EquipItemWidget : MonoBehaviour
{
	public delegate void EquipItemSelected (ItemInfo item, EquipItemWidget widget);

	[SerializeField] private CraftSpriteController _itemSprite = null;

    [SerializeField] private UILabel _itemLevel = null;

    [SerializeField] private UISprite _slotIcon = null;

    [SerializeField] private UISprite _leftArrow = null;

    [SerializeField] private UISprite _rightArrow = null;

    [SerializeField] private UISprite _normalBorder = null;

    [SerializeField] private UISprite _twoHandedIcon = null;

    [SerializeField] private GameObject _selectedBorder = null;

    [SerializeField] private UIEventListener _listener = null;

    /// <summary>
    /// Receives the current item, which may be null, and this widget on every SetSelected call
    /// unless triggerCallback is false.
    /// </summary>
    public EquipItemSelected OnEquipItemSelected;
    public SlotType SlotType;

    /// <summary>
    /// SetDisplayState skips a call that repeats this value, so visuals are first applied on the
    /// first change away from EmptySelected.
    /// </summary>
    private WidgetDisplayState _state = WidgetDisplayState.EmptySelected;
    private bool _selected = false;
    /// <summary>
    /// When true, an equipped item is drawn grey with the two-handed icon in place of its level.
    /// </summary>
    private bool _isTwoHandedEmptySlot = false;
    private ItemInfo _itemInfo;

    void Awake ()
    {
        _listener.onClick += ItemClicked;
    }

    void OnDestroy ()
    {
        _listener.onClick -= ItemClicked;
    }

    private void ItemClicked (GameObject go)
    {
        Selected = !Selected;
    }

    public bool HasItem
    {
        get { return _itemInfo != null; }
    }

    public ItemInfo Item
    {
        get { return _itemInfo; }
    }

    /// <summary>
    /// The icon sprite is named from the lowercased slot type. A HAND icon is mirrored on x for a
    /// right slot, and a left slot shows the right arrow while a right slot shows the left one.
    /// </summary>
    public void Setup (bool left, SlotType type)
    {
        SlotType = type;
        Utilities.ChangeSprite (_slotIcon, ("icon_slot_" + type.ToString ().ToLower ()));
        if (type == SlotType.HAND) {
            _slotIcon.transform.localScale = new Vector3 (left ? 1f : -1f, 1f, 1f);
        }

        _leftArrow.gameObject.SetActive (!left);
        _rightArrow.gameObject.SetActive (left);
    }

    private void SetDisplayState (WidgetDisplayState state)
    {
        if (state == _state) {
            return;
        }

        _state = state;

        _itemSprite.gameObject.SetActive (state == WidgetDisplayState.Equipped || state == WidgetDisplayState.EquippedSelected);
        _selectedBorder.SetActive (state == WidgetDisplayState.EmptySelected || state == WidgetDisplayState.EquippedSelected);
        // Level and two-handed icon are never shown together, and both need an equipped state.
        _itemLevel.gameObject.SetActive (!_isTwoHandedEmptySlot && (state == WidgetDisplayState.Equipped || state == WidgetDisplayState.EquippedSelected));
        _twoHandedIcon.gameObject.SetActive (_isTwoHandedEmptySlot && (state == WidgetDisplayState.Equipped || state == WidgetDisplayState.EquippedSelected));
        _slotIcon.gameObject.SetActive (state == WidgetDisplayState.Empty || state == WidgetDisplayState.EmptySelected);

        // Empty states grey out the border and both arrows.
        var inactive = (state == WidgetDisplayState.Empty || state == WidgetDisplayState.EmptySelected);
        _normalBorder.color = inactive ? Utilities.KOTR_Grey_Color : Color.white;
        _leftArrow.color = inactive ? Utilities.KOTR_Grey_Color : Color.white;
        _rightArrow.color = inactive ? Utilities.KOTR_Grey_Color : Color.white;
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            SetSelected (value);
        }
    }

    /// <summary>
    /// The callback fires even when value is unchanged. Selection only moves between a state and
    /// its selected twin, so an empty slot stays empty. Example: Equipped with value true becomes
    /// EquippedSelected.
    /// </summary>
    public void SetSelected (bool value, bool triggerCallback = true)
    {
        _selected = value;

        if (OnEquipItemSelected != null && triggerCallback) {
            OnEquipItemSelected (_itemInfo, this);
        }

        if (_selected) {
            if (_state == WidgetDisplayState.Empty) {
                SetDisplayState (WidgetDisplayState.EmptySelected);
            } else if (_state == WidgetDisplayState.Equipped) {
                SetDisplayState (WidgetDisplayState.EquippedSelected);
            }
        } else {
            if (_state == WidgetDisplayState.EmptySelected) {
                SetDisplayState (WidgetDisplayState.Empty);
            } else if (_state == WidgetDisplayState.EquippedSelected) {
                SetDisplayState (WidgetDisplayState.Equipped);
            }
        }
    }

    public void SetData (ItemInfo inventoryItemData, bool isTwoHandedEmptySlot = false)
    {
        _itemInfo = inventoryItemData;
        _isTwoHandedEmptySlot = isTwoHandedEmptySlot;
        // Null and the blank id count as empty; the locked id changes nothing on screen but is
        // still stored in _itemInfo.
        if (inventoryItemData == null || inventoryItemData.ItemId == ItemInfoGrid.BLANK_ITEM_ID) {
            SetDisplayState (Selected ? WidgetDisplayState.EmptySelected : WidgetDisplayState.Empty);
        } else if (inventoryItemData.ItemId != ItemInfoGrid.LOCKED_ITEM_ID) {
            SetDisplayState (Selected ? WidgetDisplayState.EquippedSelected : WidgetDisplayState.Equipped);
            _itemSprite.GrayScale = _isTwoHandedEmptySlot;
            _itemSprite.SetupItem (inventoryItemData);
            _itemLevel.text = inventoryItemData.Level.ToString ();
            // Set again here because SetDisplayState returns early when the state does not change,
            // so a new two-handed flag would not otherwise reach these objects.
            _itemLevel.gameObject.SetActive (!_isTwoHandedEmptySlot);
            _twoHandedIcon.gameObject.SetActive (_isTwoHandedEmptySlot);
        }
    }

    private enum WidgetDisplayState
    {
        Empty,
        Equipped,
        EmptySelected,
        EquippedSelected
    }
}
