/*
 * One chest slot inside a row. It shows the chest's icon and a glow tinted from the chest
 * definition's colour string, or an empty background when given null. Clicks are reported to
 * SelectedCallback only while the slot holds a chest; the owning row assigns its id and subscribes
 * to the callback.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Items;

public class ChestInventoryEntryWidget : MonoBehaviour, IRowEntryWidget
{
    [SerializeField] private GameObject _emptyBG;
    [SerializeField] private GameObject _occupiedBG;
    [SerializeField] private UISprite _itemSprite;
    [SerializeField] private UISprite _glowSprite;
    [SerializeField] private UIEventListener _listener;

    private WidgetDisplayState _state;
    private int _id = -1;

    public delegate void WidgetSelectedDelegate(IRowEntryWidget widget);

    public WidgetSelectedDelegate SelectedCallback;

    // Use this for initialization
    void Awake()
    {
        _listener.onClick += Clicked;
    }

    void Clicked(GameObject go)
    {
        // Empty and Locked slots swallow clicks.
        if (SelectedCallback != null && _state != WidgetDisplayState.Empty && _state != WidgetDisplayState.Locked)
        {
            SelectedCallback(this);
        }
    }

    public WidgetDisplayState GetDisplayState()
    {
        return _state;
    }

    /// <summary>
    /// Locked shows the same objects as Empty, and Selected the same as Normal. The difference is
    /// kept only in _state, which the row reads through GetDisplayState.
    /// </summary>
    public void SetDisplayState(WidgetDisplayState state)
    {
        switch (state)
        {
            case WidgetDisplayState.Empty:
                _emptyBG.SetActive(true);
                _occupiedBG.SetActive(false);
                _itemSprite.gameObject.SetActive(false);
                _glowSprite.gameObject.SetActive(false);
                break;
            case WidgetDisplayState.Locked:
                _emptyBG.SetActive(true);
                _occupiedBG.SetActive(false);
                _itemSprite.gameObject.SetActive(false);
                _glowSprite.gameObject.SetActive(false);
                break;
            case WidgetDisplayState.Selected:
                _emptyBG.SetActive(false);
                _occupiedBG.SetActive(true);
                _itemSprite.gameObject.SetActive(true);
                _glowSprite.gameObject.SetActive(true);
                break;
            case WidgetDisplayState.Normal:
                _emptyBG.SetActive(false);
                _occupiedBG.SetActive(true);
                _itemSprite.gameObject.SetActive(true);
                _glowSprite.gameObject.SetActive(true);
                break;
        }

        _state = state;
    }

    public int GetId()
    {
        return _id;
    }

    public void SetId(int id)
    {
        _id = id;
    }

    /// <summary>
    /// Casts to Chest, so anything other than a Chest or null throws InvalidCastException.
    /// </summary>
    public void SetData(object data)
    {
        SetData((Chest)data);
    }

    /// <summary>
    /// Setting data resets the slot to Normal, dropping any Selected state; the row re-applies the
    /// selection afterwards.
    /// </summary>
    public void SetData(Chest inventoryItemData)
    {
        if (inventoryItemData != null)
        {
            SetDisplayState(WidgetDisplayState.Normal);

            Utilities.ChangeSprite(_itemSprite, inventoryItemData.Definition.Icon);

            // With a leading "#" the parse starts at offset 1, so the hash is skipped.
            _glowSprite.color = NGUITools.ParseColor(inventoryItemData.Definition.Color, inventoryItemData.Definition.Color.StartsWith("#") ? 1 : 0);
        }
        else
        {
            SetDisplayState(WidgetDisplayState.Empty);
        }
    }

    public void SetDraggablePanel(UIDraggablePanel panel)
    {
        // Adds a new UIDragPanelContents on every call, so dragging the slot scrolls the given
        // panel; repeated calls stack components.
        gameObject.AddComponent<UIDragPanelContents>().draggablePanel = panel;
    }

    public void SetClippingPanel(UIPanel panel)
    {
    }
}
