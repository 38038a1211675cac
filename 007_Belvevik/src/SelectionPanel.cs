/*
 * A scrolling grid of SelectablePendingItem icons acting as an ISelector. SetItems destroys the
 * grid's children and creates one item per entry from the "SelectableItem" resource, in dictionary
 * order. The grid is repositioned and the scroll reset on the next Update. Clicking an item resets
 * every other item and reports the clicked index to the selection callbacks. Up and down buttons
 * snap between grid cells and show only when the panel can scroll that way.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.Widget.API;
using Belvevik.Kotr.Services;

public class SelectionPanel : ShowableWidget, ISelector
{
    public UIImageButton _upButton;
    public UIImageButton _downButton;
    public UIDraggablePanel _scrollingPanel;
    public UIGrid _grid;

    private OnSelectItem _itemSelectedMethod = null;
    private bool _resetItems = false;

    public int SelectedIndex { get; protected set; }
    public UIAtlas IconAtlas { get; set; }

    #region internals
    private void AddItem(string iconName, SelectorState state)
    {
        GameObject newItem = (GameObject)Instantiate(ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("SelectableItem"));
        newItem.transform.parent = _grid.gameObject.transform;
        newItem.transform.localScale = Vector3.one;
        newItem.transform.localPosition = Vector3.zero;

        SelectablePendingItem item = newItem.GetComponent<SelectablePendingItem>();
        item.RegisterClickCallback(OnItemClick);
        // The icon name doubles as the item id; the dictionary keys keep ids unique within one
        // set, which GetIndexOfItem relies on.
        item._id = iconName;
        item._icon.atlas = IconAtlas;
        item._icon.spriteName=  iconName;

        UpdateItemState(item, state);
    }

    protected virtual void UpdateItemState(SelectablePendingItem item, SelectorState state)
    {
        item.Complete = (state == SelectorState.AlreadyBuilt);
        // The sub-icon shows only for Building or Locked; AlreadyBuilt shows the complete icon,
        // and any other state hides both.
        item._subIcon.gameObject.SetActive(state == SelectorState.Building || state == SelectorState.Locked);
        switch (state)
        {
            case SelectorState.Building:
                item._subIcon.spriteName = "thumbnail_building";
                break;
            case SelectorState.Locked:
                item._subIcon.spriteName = "thumbnail_locked";
                break;
        }
    }

    private SelectablePendingItem[] GetItems()
    {
        return _grid.GetComponentsInChildren<SelectablePendingItem>();
    }

    private void ClearItems()
    {
        if (_grid.gameObject.transform.childCount == 0)
        {
            return;
        }

        // Children are copied to a list before any Destroy call, so the transform is not walked
        // while it changes.
        List<GameObject> children = new List<GameObject>(_grid.gameObject.transform.childCount);
        foreach (Transform child in _grid.gameObject.transform)
        {
            children.Add(child.gameObject);
        }

        foreach (GameObject child in children)
        {
            // Destroy is deferred to the end of the frame, so until then GetItems still returns
            // the old items ahead of the new ones.
            Destroy(child);
        }
    }

    public void SetItems(OrderedDictionary<string, SelectorState> items)
    {
        ClearItems();

        foreach (KeyValuePair<string, SelectorState> item in items)
        {
            AddItem(item.Key, item.Value);
        }

        // Layout waits for the next Update, after the new children exist in the grid.
        _resetItems = true;
        _upButton.gameObject.SetActive(false);
        // The up button is hidden because the reset scroll starts at the top; down shows only if
        // the content overflows.
        _downButton.gameObject.SetActive(_scrollingPanel.shouldMoveVertically);
    }

    public void ChangeState(int index, SelectorState state)
    {
        SelectablePendingItem[] items = GetItems();
        // An index outside the item count throws IndexOutOfRangeException.
        UpdateItemState(items[index], state);
    }

    public void SetOnSelectItemCallback(OnSelectItem callback)
    {
        if (callback != null)
        {
            // Callbacks accumulate; the same one added twice fires twice.
            _itemSelectedMethod += callback;
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_upButton.gameObject).onClick += OnNavigateUpClick;
        UIEventListener.Get(_downButton.gameObject).onClick += OnNavigateDownClick;

        // -1 means nothing is selected yet.
        SelectedIndex = -1;
        _resetItems = false;
    }

    private void Start()
    {
        if (GetItems().Length > 0)
        {
            // Selects the first item present at Start, which reports index 0 to the callbacks.
            GetItems()[0].SetSelected();
        }
    }

    protected void Update()
    {
        // Arrow visibility is left as is while the user drags, and refreshed on release.
        if (!_scrollingPanel.pressed)
        {
            _upButton.gameObject.SetActive(_scrollingPanel.shouldMoveVertically && !_scrollingPanel.atBeginning);
            _downButton.gameObject.SetActive(_scrollingPanel.shouldMoveVertically && !_scrollingPanel.atEnd);
        }
        if (_resetItems)
        {
            // Repositions the grid, then resets the panel's scroll position, once per SetItems.
            _grid.repositionNow = true;
            _grid.Reposition(false);
            _scrollingPanel.ResetPosition();
            _resetItems = false;
        }
    }

    protected void OnNavigateUpClick(GameObject go)
    {
        _scrollingPanel.SnapToGridPrevious();
    }

    protected void OnNavigateDownClick(GameObject go)
    {
        _scrollingPanel.SnapToGridNext();
    }

    private int GetIndexOfItem(SelectablePendingItem[] items, string id)
    {
        int i = 0;
        foreach (SelectablePendingItem item in items)
        {
            // Linear search by id; returns -1 when no item matches.
            if (item._id.Equals(id))
            {
                return i;
            }
            ++i;
        }
        return -1;
    }

    protected void OnItemClick(string id)
    {
        SelectablePendingItem[] items = GetItems();
        foreach (SelectablePendingItem item in items)
        {
            if (!item._id.Equals(id))
            {
                // Reset skips items already at unit scale or mid-tween.
                item.Reset();
            }
        }
        SelectedIndex = GetIndexOfItem(items,id);
        if (_itemSelectedMethod != null)
        {
            _itemSelectedMethod(SelectedIndex);
        }
    }
}
