/*
 * Shows a list of ItemInfo entries as a scrolling grid of six-wide rows, padded with blank
 * placeholder items up to inventory capacity, and turns taps on cells into selections. SetData
 * keeps the caller's list, copies it into _filteredData, pads and sorts it. UpdateDataDisplay then
 * builds one InventoryRowData per six entries, all sharing that filtered list.
 * OnFilterChangeHandler rebuilds the filtered list from a slot or set filter. A tap comes back
 * through the row callback to EntrySelected, which works out a selection range, raises
 * OnItemSelected and crafting events, and pushes the range into every row. The capacity set by
 * SetInventoryDetails decides how many blanks are added.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// This class is used for show a grid of items from either the Player's Inventory or Materials Inventory
/// </summary>
public class ItemInfoGrid : MonoBehaviour
{
	private const int MAX_MATCH_GROUP = 4;

	#region | FIELDS |
	[SerializeField]
	private DigitScrollList _grid;

	[SerializeField]
	private HoverGroups _sellButton;

	[SerializeField]
	private HoverGroups _plusButton;

	[SerializeField]
	private GameObject _buttonsGroup;

	[SerializeField]
	private UILabel _itemCurrentCountLabel;

    [SerializeField]
    private UILabel _itemTotalCountLabel;

    [SerializeField]
    private GameObject _screenCamEdgeGO;

    [SerializeField]
    private GameObject _screenCamCenterGO;

    [SerializeField]
    private TweenGroup _slotLabelTweenGroup;

    [SerializeField]
    private TweenLabelCount _slotLabelCountTween;
    #endregion | FIELDS |

    private AddInventorySlotsPanel _addInventorySlotsPanel;

    [SerializeField]
    private FilterChangeSelectionAction _filterChangeAction = FilterChangeSelectionAction.None;

    /// <summary>
    /// Number of real items shown in the current-count label. AddItemInfo and RemoveItemInfo change
    /// it by one.
    /// </summary>
    private int _inventoryEntryCount;
	/// <summary>
	/// Total slot count. Real items plus blanks are padded up to this value.
	/// </summary>
	private int _inventoryCapacity;
	private int _nextExtensionCost;
	private int _nextExtensionAdditionalSlots;

	private InventoryEntryWidget _selectedInventoryEntryWidget;
	private ItemInfo _selectedItemInfo;

	/// <summary>
	/// Caller's unfiltered list, held by reference.
	/// </summary>
	private List<ItemInfo> _data = new List<ItemInfo>();
	/// <summary>
	/// Padded, sorted list that every row indexes into. All selection indices refer to it.
	/// </summary>
	private List<ItemInfo> _filteredData = new List<ItemInfo>();
	/// <summary>
	/// One InventoryRowData per visible row, reused across refreshes.
	/// </summary>
	private List<System.Object> _displayData = new List<object>();
	private bool _filterActive;

	private bool _extensionsAvailable = true;
	private int _selectedItemIndex = -1;

	/// <summary>
	/// Inclusive selection range in _filteredData; -1 means no selection.
	/// </summary>
	private int _endSelectionDataIndex = -1;
	private int _startSelectionDataIndex = -1;

    /// <summary>
    /// Last tapped index. A second tap on the same index with the same item clears the selection.
    /// </summary>
    private int _clickIndex = -1;

	private Belvevik.StateManager.API.IUIStateManager _stateManager;

	private AudioClip _clickSfx;
	private CraftFilterWidget.ListType _lastFilterType = CraftFilterWidget.ListType.ALL;
	/// <summary>
	/// -1 until a filter has been applied, so SetData skips refiltering before then.
	/// </summary>
	private int _lastFilterId = -1;
    public PremiumButtonCallback OnBuySlotsPressedCallback;

	/// <summary>
	/// Sentinel ids at the top of the int range. HasAnyData and SelectFirstAvailable treat only
	/// ItemId &lt; BLANK_ITEM_ID as a real item, so both sentinels are excluded.
	/// </summary>
	public static readonly int LOCKED_ITEM_ID = int.MaxValue;
	public static readonly int BLANK_ITEM_ID = int.MaxValue - 1;

    public delegate void ItemSelectedDelegate(ItemInfo item, int numberSelected);
	private ItemSelectedDelegate _onItemSelected;

	/// <summary>
	/// The add accessor unsubscribes before subscribing, so adding the same handler twice still
	/// leaves one subscription.
	/// </summary>
	public event ItemSelectedDelegate OnItemSelected {
		add {
			_onItemSelected -= value;
			_onItemSelected += value;
		}
		remove {
			_onItemSelected -= value;
		}
	}

    /// <summary>
    /// True when at least one filtered entry is a real item rather than a blank or locked
    /// placeholder.
    /// </summary>
    public bool HasAnyData {
        get {
            int temp = _filteredData.FindIndex((ItemInfo obj) => {
                return obj.ItemId < BLANK_ITEM_ID;
            });
            return temp != -1;
        }
    }

    public FilterChangeSelectionAction FilterChangeAction {
        get {
            return _filterChangeAction;
        }
        set {
            _filterChangeAction = value;
        }
    }

    public UIEventListener SellButton {
        get {
            return _sellButton.GetComponent<UIEventListener>();
        }
    }

    public UIEventListener PlusButton {
        get {
            return _plusButton.GetComponent<UIEventListener>();
        }
    }

    public bool UsingButtonGroup  {
		get;
		set;
	}

	public enum FilterChangeSelectionAction {
		None,
		DeselectAll,
		SelectFirstAvailable,
	}

	private SelectionMode _mode;
	public SelectionMode Mode {
		get { return _mode; }
		// Changing mode clears the range and the selected item. The button group shows only when
		// UsingButtonGroup is set and the mode is not Sell. Sell also runs UnselectAll, which
		// refreshes every row.
		set {
			_mode = value;
            _startSelectionDataIndex = -1;
            _endSelectionDataIndex = -1;
            _selectedItemInfo = null;
            if (_buttonsGroup != null) _buttonsGroup.SetActive(UsingButtonGroup && (_mode != SelectionMode.Sell));
			if (_mode == SelectionMode.Sell) {
				UnselectAll();
			}
		}
	}

	private ItemInfoType _currentItemType;
	public ItemInfoType CurrentItemType {
		get { return _currentItemType; }
		set { _currentItemType = value; }
	}

	public ItemInfo SelectedItemInfo {
		get { return _selectedItemInfo; }
	}

	/// <summary>
	/// NONE when nothing is selected.
	/// </summary>
	public SlotType SelectedItemInfoSlotType {
		get { return _selectedItemInfo != null ? _selectedItemInfo.CommanderItemInfo.SlotType : SlotType.NONE; }
	}

	public enum ItemInfoType {
		Materials,
		Items,
	}

    public delegate void PremiumButtonCallback(PremiumButton button);

	public GameObject GetCamScreenEdgeGO() {
		return _screenCamEdgeGO;
	}

	public GameObject GetCamScreenCenterGO() {
        return _screenCamCenterGO;
    }

	/// <summary>
	/// Does nothing when no extensions are available. Otherwise it opens the purchase panel with
	/// BuySlotsPressed as its click handler, the cost and the formatted slot text, and keeps the
	/// panel so BuySlotsPressed and ResetPremiumButton can reach its button.
	/// </summary>
	private void PlusButtonPressed(GameObject button) {
		if(_extensionsAvailable) {
			string locKey = CurrentItemType == ItemInfoType.Materials ? "crafting_materials_buy_slots" : "crafting_inv_buy_slots";
			string popupContent = string.Format(L10NUtils.Localize(locKey), L10NUtils.LocalizeNumber(_nextExtensionAdditionalSlots));
			GameObject panelPrefab = _stateManager.InstantiateUI("AddInventorySlotsPanel", new object[] {new PremiumButton.OnPremiumButtonClick(BuySlotsPressed), _nextExtensionCost, popupContent});
            _addInventorySlotsPanel = panelPrefab.GetComponent<AddInventorySlotsPanel>();
            _stateManager.ShowUI(panelPrefab);
        }
	}

	#region | MONOBEHAVIOURS |

	void Awake() {
		_stateManager = ClientSingleton.Instance.UIStateManager;
		// Make Default
        UsingButtonGroup = true;
        if (_plusButton != null) {
            // Removing before adding keeps a single click subscription if Awake runs again.
            _plusButton.GetComponent<UIEventListener>().onClick -= PlusButtonPressed;
            _plusButton.GetComponent<UIEventListener>().onClick += PlusButtonPressed;
        }
    }

    public void ForceSellOn(bool forceOn) {
		_sellButton.ForceOn(forceOn);
	}

    void Start() {
		_grid.Init();
        foreach (GameObject go in _grid.GetWidgetGameObjects())
        {
            // Each row receives the grid's draggable and clipping panels once, after the grid has
            // been initialised.
            go.GetComponent<InventoryRow>().SetupPanels(_grid.GetDraggablePanel(), _grid.GetClippingPanel());
        }
        // Loaded here and released in OnDestroy.
        _clickSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/magic_click_01", typeof(AudioClip)) as AudioClip;
	}

	void OnDestroy() {
		// The clip is released only while the singleton and its asset manager can still be
		// reached.
		if (_clickSfx != null && ClientSingleton.Instance != null && ClientSingleton.Instance.AssetBundleManager != null) {
			ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_clickSfx);
			_clickSfx = null;
		}
	}
	#endregion | MONOBEHAVIOURS |

	#region | ITEM SELECTION |
	public void UnselectAll() {
        EntrySelected(-1);
    }

    /// <summary>
    /// Matches by ItemId and Level. When nothing matches, FindIndex gives -1, which EntrySelected
    /// treats as a deselect.
    /// </summary>
    public void ForceSelectItem(ItemInfo item) {
        int index = _filteredData.FindIndex((ItemInfo obj) => {
            Debug.LogError("obj = " + obj);
            if (obj == null || item == null) {
                return false;
            }
            return obj.ItemId == item.ItemId && obj.Level == item.Level;
        });
        EntrySelected(index);
    }
	#endregion | ITEM SELECTION |

	#region | PUBLIC FUNCTIONS |
	// When this functions is called, refilter current data list.  Exists so material inventory updates when new items are added or removed.
	private void ResetFilteredDataWithLastFilter() {
		OnFilterChangeHandler(_lastFilterType, _lastFilterId);
	}

	/// <summary>
	/// Example: with capacity 30 and a filter that keeps 8 items, 22 blanks are appended, the list
	/// is sorted and the label shows 8. The ALL case copies _data, so later padding leaves the
	/// caller's list unchanged.
	/// </summary>
	public void OnFilterChangeHandler(CraftFilterWidget.ListType listType, int id) {
		_lastFilterType = listType;
		_lastFilterId = id;
		_filterActive = listType != CraftFilterWidget.ListType.ALL;
		int currentAmount = -1;
		ScrollToBeginning();
		if (listType == CraftFilterWidget.ListType.ALL) {
			_filteredData = new List<ItemInfo>(_data);
			currentAmount = _data.Count;
		} else {
			FilterDelegate filterFunction = null;
			if (listType == CraftFilterWidget.ListType.ITEM) {
				// Filter By Slot
				filterFunction = FilterCommanderItem;
			} else if (listType == CraftFilterWidget.ListType.SET) {
				// Filter By Set
				filterFunction = FilterItemSet;
			}
			_filteredData = FilterData(_data, filterFunction, id);
			currentAmount = _filteredData.Count;
		}
		// When the item count exceeds capacity, the argument is negative and no blanks are added.
		AddBlankSlots(_filteredData, _inventoryCapacity - currentAmount);
		_filteredData.Sort(SortData);
		UpdateDataDisplay(false);
		UpdateInventoryCurrentCount(currentAmount);

		if (FilterChangeAction == FilterChangeSelectionAction.DeselectAll) {
			UnselectAll();
		} else if (FilterChangeAction == FilterChangeSelectionAction.SelectFirstAvailable && _filteredData.Count > 0) {
			int index = _filteredData.FindIndex((ItemInfo obj) => {
				return obj.ItemId < BLANK_ITEM_ID;
			});

			// Clearing first resets _clickIndex, so a first entry that is already selected is not
			// treated as a second tap and toggled off.
			UnselectAll();

			if (index >= 0) {
				EntrySelected(index);
			}
		}
	}

	/// <summary>
	/// Compares the slot type, cast to int, with the filter id. Entries without commander info
	/// fail.
	/// </summary>
	private bool FilterCommanderItem(ItemInfo obj, int id) {
		return obj.CommanderItemInfo != null && (int) obj.CommanderItemInfo.SlotType == id;
	}

	/// <summary>
	/// Keeps only items whose set id equals the filter id.
	/// </summary>
	private bool FilterItemSet(ItemInfo obj, int id) {
		return obj.IsItem && obj.CommanderItemInfo != null && obj.CommanderItemInfo.Set.Id == id;
	}

	public delegate bool FilterDelegate(ItemInfo obj, int typeToMatch);
	/// <summary>
	/// Keeps the original order and reserves the source list's count as capacity.
	/// </summary>
	public List<ItemInfo> FilterData(List<ItemInfo> origList, FilterDelegate f, int typeToMatch){
		List<ItemInfo> newData = new List<ItemInfo>(origList.Count);

		foreach (ItemInfo origObj in origList) {
			if (f(origObj, typeToMatch)) {
				newData.Add (origObj);
			}
		}

		return newData;
	}

    /// <summary>
    /// Forwards the open panel's button so the caller can later reset it through
    /// ResetPremiumButton.
    /// </summary>
    void BuySlotsPressed(GameObject button) {
		if(OnBuySlotsPressedCallback != null) {
			OnBuySlotsPressedCallback(_addInventorySlotsPanel.Button);
		}
	}

	/// <summary>
	/// Does nothing when no purchase panel is open. Otherwise it resets the button, hides the panel
	/// and drops the reference.
	/// </summary>
	public void ResetPremiumButton() {
        if (_addInventorySlotsPanel != null) {
            _addInventorySlotsPanel.Button.ResetButton();
            _stateManager.HideUI(_addInventorySlotsPanel.gameObject);
            _addInventorySlotsPanel = null;
        }
    }

    #endregion | PUBLIC FUNCTIONS |

    #region | PRIVATE FUNCTIONS |
    /// <summary>
    /// In Refine mode the range grows over at most four adjacent entries with the same Type, ItemId
    /// and Level, first forward, then backward. Example: entries A,B,B,B,B,B,C at indices 0..6 with
    /// a tap on 2: indices 3, 4 and 5 match, count reaches 4 and the range is 2..5. A tap on 5
    /// stops at C, then grows back to 2, giving the same range.
    /// </summary>
    private void EntrySelected(int dataIndex) {
		int count = 0;
        int originalDataIndex = dataIndex;
        if (dataIndex >= 0 && dataIndex < _filteredData.Count) {
            if (_clickIndex != dataIndex || _filteredData[dataIndex] != _selectedItemInfo) {
                _clickIndex = dataIndex;
                _selectedItemInfo = _filteredData[dataIndex];
                count++;
                _endSelectionDataIndex = dataIndex;
                _startSelectionDataIndex = dataIndex;
                if (Mode == SelectionMode.Refine) {
                    // The loop increment runs only after a match, because break skips it, so count
                    // equals the number of matched entries.
                    for (; count < 4 && (_endSelectionDataIndex + 1) < _filteredData.Count; count++) {
                        ItemInfo info = _filteredData[_endSelectionDataIndex + 1];
                        if (info == null || info.Type != _selectedItemInfo.Type || info.ItemId != _selectedItemInfo.ItemId || info.Level != _selectedItemInfo.Level) {
                            break;
                        }
                        _endSelectionDataIndex++;
                    }
                    for (; (count < 4) && (_startSelectionDataIndex - 1 >= 0); ) {
                        ItemInfo info = _filteredData[_startSelectionDataIndex - 1];
                        if (info == null || info.Type != _selectedItemInfo.Type || info.ItemId != _selectedItemInfo.ItemId || info.Level != _selectedItemInfo.Level) {
                            break;
                        }
                        count++;
                        _startSelectionDataIndex--;
                    }
                }
            } else {
                _clickIndex = -1;
                dataIndex = -1;
                _startSelectionDataIndex = -1;
                _endSelectionDataIndex = -1;
                _selectedItemInfo = null;
            }
        } else {
			_clickIndex = -1;
			dataIndex = -1;
			_startSelectionDataIndex = -1;
			_endSelectionDataIndex = -1;
			_selectedItemInfo = null;
		}

		// Uses the tapped index even when the tap cleared the selection. A deselecting second tap
		// therefore still reports the item, with amount 0, and plays the click sound. Out-of-range
		// indices report nothing.
		if (originalDataIndex >= 0 && originalDataIndex < _filteredData.Count) {
			if (_onItemSelected != null && _filteredData[originalDataIndex] != null) {
				ClientSingleton.Instance.AudioManager.PlaySoundClip(_clickSfx);
				int amount = count;
				// Single mode reports 0 or 1. The other modes report the raw count.
				if (Mode == SelectionMode.Single) {
					amount = count == 0 ? 0 : 1;
				}
				_onItemSelected(_filteredData[originalDataIndex], amount);
            }
        }
        _selectedItemIndex = dataIndex;
		
		// Refine mode also tells the crafting events either to clear materials or to add count
		// copies of the selected item.
		if (Mode == SelectionMode.Refine) {
			if (_selectedItemInfo == null || count == 0) {
				Belvevik.Kotr.Events.Crafting.TriggerOnClearMaterials();
			} else {
				Belvevik.Kotr.Events.Crafting.TriggerOnAddItems(count, _selectedItemInfo);
			}
		}
		UpdateDataOnSelection();
    }

	/// <summary>
	/// Writes the current selection into every row's data, then hands the list to the grid to
	/// redraw. Sell mode passes a -1 range, so rows hide the overlay while SelectedItemIndex is
	/// still set.
	/// </summary>
	private void UpdateDataOnSelection() {
		// Update the displayed data
		for( int i = 0; i < _displayData.Count; ++i ) {
			InventoryRowData inventoryRowData = (InventoryRowData)_displayData[i];
			inventoryRowData.SelectedItemIndex = _selectedItemIndex;
			inventoryRowData.SelectionStart = Mode == SelectionMode.Refine || Mode == SelectionMode.Single ? _startSelectionDataIndex : -1;
			inventoryRowData.SelectionEnd = Mode == SelectionMode.Refine || Mode == SelectionMode.Single ? _endSelectionDataIndex : -1;
		}

		_grid.SetDataList(_displayData);
	}

	public enum SelectionMode {
		Refine,
		Single,
		Sell,
	}

	/// <summary>
	/// <para/>Sorts data by item type, then rarity, then itemId, then level.        
	/// <para/>*** Note - If for some reason you decide you want the sort order to change, do NOT just change the order of the comparisons in here.
	/// </summary>
	private int SortData(System.Object left, System.Object right) {
        // Each key returns -1 or 1 at its first difference; entries equal on all four keys give 0.
        // List.Sort is not stable, so such entries may swap places.
        ItemInfo leftInfo = (ItemInfo)left;
		ItemInfo rightInfo = (ItemInfo)right;

		if (leftInfo.Type != rightInfo.Type) {
			return (leftInfo.Type < rightInfo.Type ? -1 : 1);
		}

        if (leftInfo.Rarity != rightInfo.Rarity) {
            return (leftInfo.Rarity < rightInfo.Rarity ? -1 : 1);
        }
        
        if (leftInfo.ItemId != rightInfo.ItemId) {
			return (leftInfo.ItemId < rightInfo.ItemId ? -1 : 1);
		}
        
        if (leftInfo.Level != rightInfo.Level) {
			return (leftInfo.Level < rightInfo.Level ? -1 : (leftInfo.Level > rightInfo.Level ? 1 : 0));
        }
        
		return 0;
    }

    /// <summary>
    /// Updates the capacity, which can animate the total label, and stores the extension flag, cost
    /// and slot count used by PlusButtonPressed and SetData.
    /// </summary>
    public void SetInventoryDetails(int inventorySize, int emptySlotCount, int numExtensionsApplied, 
		bool extensionsAvailable, int nextExtensionCost, int nextExtensionAdditionalSlots)
	{
		UpdateTotalItemCountLabel(inventorySize);
        _extensionsAvailable = extensionsAvailable;
		_nextExtensionCost = nextExtensionCost;
		_nextExtensionAdditionalSlots = nextExtensionAdditionalSlots;
	}

	/// <summary>
	/// Removes the entry by reference, lowers the count and appends one blank so the slot total
	/// stays the same. It then re-sorts and refreshes without scrolling.
	/// </summary>
	public void RemoveItemInfo(ItemInfo i)
	{
		_filteredData.Remove(i);
		UpdateInventoryCurrentCount(_inventoryEntryCount - 1);

		AddBlankSlots(_filteredData, 1);
		_filteredData.Sort(SortData);
		UpdateDataDisplay();
	}
    
    /// <summary>
    /// Replaces the first blank with the new item. With no blank left the list grows by one. The
    /// count rises by one before the re-sort.
    /// </summary>
    public void AddItemInfo(ItemInfo i) {
        ItemInfo temp = _filteredData.Find((ItemInfo obj) => {
            return obj.ItemId == BLANK_ITEM_ID;
        });
        if (temp != null) {
            _filteredData.Remove(temp);
        }
        _filteredData.Add(i);
        UpdateInventoryCurrentCount(_inventoryEntryCount + 1);
        _filteredData.Sort(SortData);
        UpdateDataDisplay();
    }

    /// <summary>
    /// Example: capacity 30 and a new total of 35 with animation plays a 30-to-35 count tween and
    /// stores 35. An equal value, or animation off, writes the label directly.
    /// </summary>
    private void UpdateTotalItemCountLabel(int newTotal, bool playAnimIfValueChanged = true) {
        if (!playAnimIfValueChanged || newTotal == _inventoryCapacity) {
            _inventoryCapacity = newTotal;
            _itemTotalCountLabel.text = L10NUtils.LocalizeNumber(_inventoryCapacity);
        } else {
            _slotLabelCountTween.from = _inventoryCapacity;
            _slotLabelCountTween.to = newTotal;
            _slotLabelTweenGroup.Play(true);
            _inventoryCapacity = newTotal;
        }
    }
	#endregion | PRIVATE FUNCTIONS |

	private void ScrollToBeginning() {
		// Scrolls by +396 (six rows of 66), the opposite sign to the scroll UpdateDataDisplay uses
		// to reach the last row.
		_grid.GetDraggablePanel().Scroll(InventoryRow.MAX_WIDGETS * InventoryRow.ROW_HEIGHT);
    }

	private void UpdateDataDisplay(bool scrollToAndHighlightLastUnlockedRow = false) {
		// Example: 31 entries give (30/6)+1 = 6 rows, and the highlight goes to row 5. An empty
		// list still gives one row, because -1/6 truncates to 0.
		int numRows = ((_filteredData.Count - 1) / InventoryRow.MAX_WIDGETS) + 1;
		int rowIdxToHighlight = -1;
		if( scrollToAndHighlightLastUnlockedRow && _filteredData.Count > 0 ) {
            _grid.GetDraggablePanel().Scroll(numRows * -InventoryRow.ROW_HEIGHT);
            rowIdxToHighlight = (_filteredData.Count - 1) / InventoryRow.MAX_WIDGETS;
        }

        for( int i = 0; i < numRows; ++i ) {
			int startIndex = i * InventoryRow.MAX_WIDGETS;
            // The highlight applies only when the last row's index is above 0, so a single-row
            // list is never highlighted.
            bool highlightRow = rowIdxToHighlight > 0 && rowIdxToHighlight == i;
            if( i >= _displayData.Count ) {
				InventoryRowData rowData = new InventoryRowData(_filteredData, startIndex, -1, -1, -1, EntrySelected, highlightRow);
                _displayData.Add(rowData);
			} else {
				InventoryRowData rowData = (InventoryRowData)_displayData[i];
				rowData.ModelData = _filteredData;
				rowData.StartIndex = startIndex;
                rowData.SelectionStart = -1;
                rowData.SelectionEnd = -1;
                rowData.SelectedItemIndex = -1;
				// Reused row data gets its selection reset and its callback removed and re-added,
				// so EntrySelected is subscribed once.
				rowData.Callback -= EntrySelected;
				rowData.Callback += EntrySelected;
                rowData.HighlightRow = highlightRow;
			}
		}

		// Rows beyond the new row count are dropped so the grid shows no stale rows.
		if (_displayData.Count > numRows) {
			_displayData.RemoveRange(numRows, _displayData.Count - numRows);
		}

		_grid.SetDataList(_displayData);

    }

	/// <summary>
	/// Blanks are typed MATERIAL or ITEM from CurrentItemType and have level 0. A zero or negative
	/// count adds none.
	/// </summary>
	private void AddBlankSlots(List<ItemInfo> data, int extraSlots) {
		for (int i = 0; i < extraSlots; i++) {
			ItemInfo emptySlot = new ItemInfo(BLANK_ITEM_ID, CurrentItemType == ItemInfoType.Materials ? ItemType.MATERIAL : ItemType.ITEM, 0);
			data.Add (emptySlot);
		}
	}

	private void UpdateInventoryCurrentCount(int newEntryCount)
	{
		_inventoryEntryCount = newEntryCount;
		_itemCurrentCountLabel.text = string.Format("{0}", L10NUtils.LocalizeNumber(_inventoryEntryCount));
    }

	/// <summary>
	/// Example: capacity 24 and 20 items give 4 blanks. When no scroll highlight is requested and a
	/// filter was applied earlier, the display is rebuilt again from the new data with that filter.
	/// </summary>
	public void SetData(List<ItemInfo> data, bool scrollToAndHighlightLastUnlockedRow) {
		_data = data;
		UpdateInventoryCurrentCount(_data.Count);
		_filteredData = new List<ItemInfo>(_data);
		AddBlankSlots(_filteredData, _inventoryCapacity - _inventoryEntryCount);
		
		if (_plusButton != null) {
			_plusButton.Disabled = !_extensionsAvailable;
		}
		
		_filteredData.Sort(SortData);
		UpdateDataDisplay(scrollToAndHighlightLastUnlockedRow);
        if (!scrollToAndHighlightLastUnlockedRow && _lastFilterId >= 0) {
			ResetFilteredDataWithLastFilter();
		}
	}
}
