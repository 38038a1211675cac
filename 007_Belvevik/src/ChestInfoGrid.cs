/*
 * Shows a list of chests in a scrolling grid of rows, each row holding up to
 * ChestInventoryRow.MAX_WIDGETS slots. SetData replaces the list and clears the selection.
 * UpdateDataDisplay then builds or reuses one ChestInventoryRowData per row and hands them to the
 * DigitScrollList. When a row reports a click, EntrySelected records the chest, plays a click and
 * raises OnItemSelected. It then pushes the selected index into every row's data and resends the
 * list. Start initialises the grid and gives each row the drag and clipping panels.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;

public class ChestInfoGrid : MonoBehaviour
{
    private const int MAX_MATCH_GROUP = 4;

    [SerializeField] private DigitScrollList _grid;

    [SerializeField] private UILabel _itemCurrentCountLabel;

    [SerializeField] private int _maxVisibleRows = 6;

    [SerializeField] private UnityEngine.GameObject _screenCamEdgeGO;
    [SerializeField] private UnityEngine.GameObject _screenCamCenterGO;

    [SerializeField] private UIEventListener _getMoreChestsButton;
    [SerializeField] private UnityEngine.GameObject _unavaliableBlocker;


    private int _inventoryEntryCount;
    private ChestInventoryEntryWidget _selectedInventoryEntryWidget;
    private Chest _selectedItemInfo;
    private List<Chest> _data = new List<Chest>();
    private List<object> _displayData = new List<object>();
    /// <summary>
    /// Index into _data of the current chest, or -1 for none.
    /// </summary>
    private int _selectedItemIndex = -1;

    private AudioClip _clickSfx;

    public delegate void ChestSelectedDelegate(Chest item);

    private ChestSelectedDelegate _onItemSelected;

    public event ChestSelectedDelegate OnItemSelected
    {
        // Removing before adding means a handler that subscribes twice is still called only once.
        add
        {
            _onItemSelected -= value;
            _onItemSelected += value;
        }
        remove { _onItemSelected -= value; }
    }

    public Chest SelectedItemInfo
    {
        get { return _selectedItemInfo; }
    }


    public UnityEngine.GameObject GetCamScreenEdgeGO()
    {
        return _screenCamEdgeGO;
    }

    public UnityEngine.GameObject GetCamScreenCenterGO()
    {
        return _screenCamCenterGO;
    }

    public UIEventListener GetMoreChestsButton
    {
        get { return _getMoreChestsButton; }
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        _grid.Init();
        foreach (GameObject row in _grid.GetWidgetGameObjects())
        {
            row.GetComponent<ChestInventoryRow>().SetupPanels(_grid.GetDraggablePanel(), _grid.GetClippingPanel());
        }

        // Paired with OnDestroy, which unloads the clip through the same AssetBundleManager.
        _clickSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/magic_click_01", typeof (AudioClip)) as AudioClip;
    }

    void OnDestroy()
    {
        if (_clickSfx != null)
        {
            ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_clickSfx);
            _clickSfx = null;
        }
    }

    /// <summary>
    /// Does nothing for an index outside _data, such as -1 from a failed search, or when the chest
    /// is already selected. The sound and event fire only when a subscriber exists.
    /// </summary>
    private void EntrySelected(int dataIndex)
    {
        int previousIndex = dataIndex;

        if (dataIndex >= 0 && dataIndex < _data.Count && _data[dataIndex] != _selectedItemInfo)
        {
            _selectedItemInfo = _data[dataIndex];

            if (previousIndex >= 0 && previousIndex < _data.Count && _onItemSelected != null && _data[previousIndex] != null)
            {
                ClientSingleton.Instance.AudioManager.PlaySoundClip(_clickSfx);
                _onItemSelected(_data[previousIndex]);
            }
            _selectedItemIndex = dataIndex;

            UpdateDataOnSelection();
        }
    }

    /// <summary>
    /// Every row receives the same model index; each row decides from its own start index whether
    /// the selection falls inside it.
    /// </summary>
    private void UpdateDataOnSelection()
    {
        for (int i = 0; i < _displayData.Count; i++)
        {
            ChestInventoryRowData temp = (ChestInventoryRowData) _displayData[i];
            temp.SelectedItemIndex = _selectedItemIndex;
        }

        _grid.SetDataList(_displayData);
    }

    private int SortData(object left, object right)
    {
        ItemInfo leftInfo = left as ItemInfo;
        ItemInfo rightInfo = right as ItemInfo;

        if (leftInfo.Type != rightInfo.Type)
        {
            return (int) leftInfo.Type < (int) rightInfo.Type ? -1 : 1;
        }
        if (leftInfo.Rarity != rightInfo.Rarity)
        {
            return leftInfo.Rarity < rightInfo.Rarity ? -1 : 1;
        }
        if (leftInfo.ItemId != rightInfo.ItemId)
        {
            return leftInfo.ItemId < rightInfo.ItemId ? -1 : 1;
        }
        return leftInfo.Level < rightInfo.Level ? -1 : leftInfo.Level > rightInfo.Level ? 1 : 0;
    }

    public void SetInventoryDetails(int inventorySize)
    {
        _itemCurrentCountLabel.text = L10NUtils.LocalizeNumber(inventorySize);
    }


    /// <summary>
    /// Example with MAX_WIDGETS 6 and _maxVisibleRows 6: 13 chests give (12/6)+1 = 3 rows, padded
    /// to max(6, 3+5) = 8. An empty list gives (-1)/6+1 = 1 because integer division truncates
    /// toward zero, so 6 rows. For highlighting, 13 chests give row 2; the "&gt; 0" test means a
    /// last row at index 0 is never flagged.
    /// </summary>
    private void UpdateDataDisplay
    (
        bool scrollToAndHighlightLastUnlockedRow = false
    )
    {
        int numRowItemsActual = (_data.Count - 1) / ChestInventoryRow.MAX_WIDGETS + 1;

        //  if data is small, use _maxVisibleRows
        int numRowItems = Mathf.Max(_maxVisibleRows, numRowItemsActual + _maxVisibleRows - 1);

        int rowToHighlight = -1;
        if (scrollToAndHighlightLastUnlockedRow)
        {
            if (_data.Count > 0)
            {
                //	scroll to bottom
                _grid.GetDraggablePanel().Scroll(numRowItems * -ChestInventoryRow.ROW_HEIGHT);

                rowToHighlight = (_data.Count - 1) / ChestInventoryRow.MAX_WIDGETS;
            }
        }

        for (int i = 0; i < numRowItems; i++)
        {
            int startIndex = i * ChestInventoryRow.MAX_WIDGETS;

            bool highlightThisRow = rowToHighlight > 0 && rowToHighlight == i;
            // Existing row objects are reused and reset, including clearing the selected index to
            // -1; new ones are added only past the current count.
            if (i >= _displayData.Count)
            {
                ChestInventoryRowData temp = new ChestInventoryRowData(_data, startIndex, -1, -1, -1, EntrySelected, highlightThisRow);
                _displayData.Add(temp);
            }
            else
            {
                ChestInventoryRowData row = (ChestInventoryRowData) _displayData[i];
                row.ModelData = _data;
                row.StartIndex = startIndex;
                row.SelectionStart = -1;
                row.SelectionEnd = -1;
                row.SelectedItemIndex = -1;

                // Removing first keeps a single subscription when the same row object is reused
                // across refreshes.
                row.Callback -= EntrySelected; //	unsubscribe just in case
                row.Callback += EntrySelected;

                row.HighlightRow = highlightThisRow;
            }
        }

        //	Remove extra rows that are no longer used
        if (_displayData.Count > numRowItems)
        {
            _displayData.RemoveRange(numRowItems, _displayData.Count - numRowItems);
        }

        _grid.SetDataList(_displayData);
    }

    private void AddBlankSlots(List<ItemInfo> data, int extraSlots)
    {
    }

    public void SetData(List<Chest> data)
    {
        // Keeps the caller's list object itself, so later changes to that list are visible here on
        // the next refresh.
        _data = data;
        _selectedItemInfo = null;
        _selectedItemIndex = -1;
        UpdateDataDisplay();
    }

    public void ShowBlocker(bool shouldShow)
    {
        _unavaliableBlocker.SetActive(shouldShow);
    }
    
    public void SelectChest(int idx)
    {
        EntrySelected(idx);
    }

    public void SelectChest(string uuid)
    {
        // FindIndex returns -1 when no chest has that Uuid, and EntrySelected ignores -1.
        SelectChest(_data.FindIndex(obj =>
        {
            return obj.Uuid == uuid ? true : false;
        }));
    }
}
