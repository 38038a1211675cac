/*
 * ChestInventoryRowData is the per-row model that the grid hands to the scroll list.
 * ChestInventoryRow is the reusable row widget behind it. Init creates MAX_WIDGETS slot widgets
 * with ids 0 to 5. SetData fills them from the shared chest list starting at StartIndex and places
 * the selection overlay. A slot click is turned back into a list index by adding the slot id to
 * the row's start index. Index and GameObject satisfy IDigitScrollWidget for the scroll list.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;

public class ChestInventoryRowData
{
    public List<Chest> ModelData;
	public int StartIndex;
	public int SelectionStart;
	public int SelectionEnd;

    /// <summary>
    /// Model index of the selected chest across the whole list, or -1; it is compared against each
    /// row's window.
    /// </summary>
    public int SelectedItemIndex;
    public ChestInventoryRow.ChestSelectedCallback Callback;

    public bool HighlightRow;

    public ChestInventoryRowData(List<Chest> modelData, int startIndex, int selectionStart, int selectionEnd, int selectedItemIndex, ChestInventoryRow.ChestSelectedCallback callback, bool highlightRow)
	{
		ModelData = modelData;
		StartIndex = startIndex;

		SelectionStart = selectionStart;
		SelectionEnd = selectionEnd;

		SelectedItemIndex = selectedItemIndex;

		Callback = callback;
		HighlightRow = highlightRow;
	}
}

public class ChestInventoryRow : MonoBehaviour, IDigitScrollWidget
{
	public static readonly float ROW_HEIGHT = 66.0f;

	public delegate void ChestSelectedCallback(int selectedModelIndex);

	public UIPanel SelectedPanel;
	
	[SerializeField] private float _widgetWidth = 66.0f;
	[SerializeField] private float _selectionAddition = 6.0f;
	[SerializeField] private DigitWidgetContainer _digitContainer;
	[SerializeField] private GameObject _selectionSpriteHolder;
	[SerializeField] private UISprite _selectionSprite;
	[SerializeField] private string _widgetPrefabName;
	[SerializeField] private float _widgetGap;
	[SerializeField] private UISprite _widgetSelectedSprite;
	private List<GameObject> _widgets = new List<GameObject>();

	private List<ChestInventoryEntryWidget> _inventoryEntryWidgets = new List<ChestInventoryEntryWidget>();
	private int _startIdx;

	private ChestSelectedCallback _selectedCallback;

	public const int MAX_WIDGETS = 6;

	[SerializeField] private AudioClip _clip;

	/// <summary>
	/// Example: a row starting at 12 with slot id 2 reports index 14, even when that slot would sit
	/// past the end of the list.
	/// </summary>
	private void WidgetInRowSelected(IRowEntryWidget widget)
	{
		if (_selectedCallback != null)
		{
			_selectedCallback(_startIdx + widget.GetId());
		}
	}

	/// <summary>
	/// Each widget is named by its creation count, "1" to "6".
	/// </summary>
	private GameObject CreateWidget(int index)
	{
		GameObject prefab = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(_widgetPrefabName) as GameObject;
		GameObject widget = Instantiate(prefab) as GameObject;
		
		ChestInventoryEntryWidget inventoryEntryWidget = widget.GetComponent<ChestInventoryEntryWidget>();
		inventoryEntryWidget.SetId(index);
		inventoryEntryWidget.SelectedCallback += WidgetInRowSelected;
		_inventoryEntryWidgets.Add(inventoryEntryWidget);

		_widgets.Add(widget);

		widget.name = _widgets.Count.ToString();

		return widget;
	}

	public void NoSelectionOverlay()
	{
		_selectionSpriteHolder.SetActive(false);
	}

	/// <summary>
	/// The window startIdx to startIdx+5 matches MAX_WIDGETS of 6. Example: selected 14 with start
	/// 12 gives offset 2, which places the highlight sprite at x = 132 with the default width of
	/// 66. Any other slot still marked Selected goes back to Normal.
	/// </summary>
	public void SetSelectionOverlay(int selectedIndex)
	{
		if (selectedIndex < _startIdx || selectedIndex > _startIdx+5)
		{
			NoSelectionOverlay();
		}
		else
		{
			_selectionSpriteHolder.SetActive(true);

            _widgetSelectedSprite.transform.localPosition = new Vector3(_widgetWidth * (selectedIndex - _startIdx), 0, 0);
			foreach (ChestInventoryEntryWidget widget in _inventoryEntryWidgets)
			{

				if (widget.GetDisplayState() == WidgetDisplayState.Selected && selectedIndex - _startIdx != widget.GetId())
				{
					widget.SetDisplayState(WidgetDisplayState.Normal);
				}
				else if (selectedIndex - _startIdx == widget.GetId())
				{
					widget.SetDisplayState(WidgetDisplayState.Selected);
				}
			}
		}
	}

	/// <summary>
	/// Only widgets already created by Init receive the drag panel, so Init must run first.
	/// </summary>
	public void SetupPanels(UIDraggablePanel dragPanel, UIPanel panel)
	{
		foreach (ChestInventoryEntryWidget inventoryEntryWidget in _inventoryEntryWidgets)
		{
			inventoryEntryWidget.SetDraggablePanel(dragPanel);
		}

		SelectedPanel.parentClippingPanel = panel;
		SelectedPanel.cascadeClipping = true;
	}

	void OnDisable()
	{
	}

	public void Init()
	{
		_digitContainer.Horizontal = true;

		for (int i = 0; i < MAX_WIDGETS; i++)
		{
			CreateWidget(i);
		}

		_digitContainer.AddWidgetsInOrder(_widgets, true);
	}

    public void SetData(object data)
	{
        ChestInventoryRowData rowData = (ChestInventoryRowData)data;
        // Removing before adding avoids stacking the same callback when a row is rebound to data
        // carrying it.
        _selectedCallback -= rowData.Callback;
        _selectedCallback += rowData.Callback;
		int dataCount = rowData.ModelData.Count;
		for (int i = 0; i < MAX_WIDGETS; i++)
		{
			int index = rowData.StartIndex + i;

			// Slots past the end of the list get null and show as Empty.
			if (index < dataCount)
			{
				_inventoryEntryWidgets[i].SetData(rowData.ModelData[index]);
			}
			else
			{
				_inventoryEntryWidgets[i].SetData(null);
			}
		}
		// Must be set before SetSelectionOverlay, which measures the selection against it.
		_startIdx = rowData.StartIndex;

        SetSelectionOverlay(rowData.SelectedItemIndex);

        if (rowData.HighlightRow)
        {
            // The flag is cleared on the shared row data object, so a later bind of the same
            // object sees false.
            rowData.HighlightRow = false;
        }
	}

	public void UpdateData(object data)
    {
        SetData(data);
    }

	public int Index
	{
		get;
		set;
	}

	public GameObject GameObject
	{
		get { return gameObject; }
	}

}
