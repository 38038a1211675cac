/*
 * Shows one inventory cell as empty, locked or holding an item with its level. SetData maps the
 * item to a display state, SetDisplayState toggles the backgrounds, lock, sprite and level for it,
 * and a click reaches SelectedCallback only while the cell holds an item. The id is kept for the
 * code that owns the cell.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using UnityEngine;

public class InventoryEntryWidget : MonoBehaviour, IRowEntryWidget
{
    public delegate void WidgetSelectedDelegate (IRowEntryWidget widget);

    [SerializeField] private GameObject _emptyBG = null;

    [SerializeField] private GameObject _occupiedBG = null;

    [SerializeField] private UISprite _itemSprite = null;

    [SerializeField] private GameObject _lockIcon = null;

    [SerializeField] private UILabel _itemLevel = null;

    [SerializeField] private UIEventListener _listener = null;

    public WidgetSelectedDelegate SelectedCallback;

    /// <summary>
    /// Stays -1 until SetId is called.
    /// </summary>
    private int _id = -1;
    private WidgetDisplayState _state;

    void Awake ()
    {
        _listener.onClick += Clicked;
    }

    private void Clicked (GameObject go)
    {
        if (SelectedCallback != null) {
            // Empty and locked cells ignore clicks, as does any cell with no callback set.
            if (_state != WidgetDisplayState.Empty && _state != WidgetDisplayState.Locked) {
                SelectedCallback (this);
            }
        }
    }

    public WidgetDisplayState GetDisplayState ()
    {
        return _state;
    }

    public void SetDisplayState (WidgetDisplayState state)
    {
        // Selected and Normal show the same objects here; they differ only in the stored state
        // read by GetDisplayState.
        switch (state) {
        case WidgetDisplayState.Empty:
            _emptyBG.SetActive (true);
            _occupiedBG.SetActive (false);
            _lockIcon.SetActive (false);
            _itemSprite.gameObject.SetActive (false);
            _itemLevel.gameObject.SetActive (false);
            break;
        case WidgetDisplayState.Locked:
            _emptyBG.SetActive (true);
            _occupiedBG.SetActive (false);
            _lockIcon.SetActive (true);
            _itemSprite.gameObject.SetActive (false);
            _itemLevel.gameObject.SetActive (false);
            break;
        case WidgetDisplayState.Selected:
            _emptyBG.SetActive (false);
            _occupiedBG.SetActive (true);
            _lockIcon.SetActive (false);
            _itemSprite.gameObject.SetActive (true);
            _itemLevel.gameObject.SetActive (true);
            break;
        case WidgetDisplayState.Normal:
            _emptyBG.SetActive (false);
            _occupiedBG.SetActive (true);
            _lockIcon.SetActive (false);
            _itemSprite.gameObject.SetActive (true);
            _itemLevel.gameObject.SetActive (true);
            break;
        }
        // The state is stored even for a value the switch does not handle.
        _state = state;
    }

    public int GetId ()
    {
        return _id;
    }

    public void SetId (int id)
    {
        _id = id;
    }

    public void SetData (ItemInfo inventoryItemData)
    {
        if (inventoryItemData == null || inventoryItemData.ItemId == ItemInfoGrid.BLANK_ITEM_ID) {
            SetDisplayState (WidgetDisplayState.Empty);
        } else {
            // Normal is set first and then replaced by Locked or set again; only the last call
            // decides the shown state.
            SetDisplayState (WidgetDisplayState.Normal);
            if (inventoryItemData.ItemId == ItemInfoGrid.LOCKED_ITEM_ID) {
                SetDisplayState (WidgetDisplayState.Locked);
            } else {
                SetDisplayState (WidgetDisplayState.Normal);
                // The sprite controller sits on the same object as _itemSprite and is fetched on
                // every call.
                var sprite = _itemSprite.GetComponent<CraftSpriteController> ();
                sprite.SetupItem (inventoryItemData);
                _itemLevel.text = inventoryItemData.Level.ToString ();
            }
        }
    }

    public void SetDraggablePanel (UIDraggablePanel panel)
    {
        // Adds an NGUI drag-contents component so that dragging this cell drags the given panel.
        gameObject.AddComponent<UIDragPanelContents> ().draggablePanel = panel;
    }

    public void SetClippingPanel (UIPanel panel)
    {
        
    }
}
