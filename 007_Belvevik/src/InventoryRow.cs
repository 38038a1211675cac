/*
 * Shows one row of up to six inventory entry widgets inside a scrolling grid and maps each
 * widget's row-local id back to an index in the shared model list. Init builds the six widgets
 * once and lays them out horizontally. SetData, which UpdateData also calls, then binds widget i
 * to model item StartIndex + i, stores that start index and redraws the selection overlay from the
 * row data. A tap on a widget reaches WidgetInRowSelected, which adds the stored start index to
 * the widget id and passes the result to the callback the row data supplied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Services;

using Belvevik;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// <para/>Class that contains a single inventory row in an item info panel
/// </summary>
public class InventoryRow : MonoBehaviour, IDigitScrollWidget {
	/// <summary>
	/// Widgets per row; the grid computes each row's first model index as row number times this,
	/// and the 0..5 clamp in SetSelectionOverlay matches it.
	/// </summary>
	public const int MAX_WIDGETS = 6;
	#region | FIELDS |
	[SerializeField]
	private DigitWidgetContainer _digitContainer;
	[SerializeField]
	private GameObject _selectionSpriteHolder;
	[SerializeField]
	private UISprite _selectionSprite;
	[SerializeField]
	private string _widgetPrefabName;
	[SerializeField]
	private float _widgetGap;
	[SerializeField]
	private UISprite _widgetSelectedSprite;
	[SerializeField]
	private UISprite _highlightRowSprite;
	[SerializeField]
	private TweenGroup _highlightRowTween;
	[SerializeField]
	private float _widgetWidth = 66f;
	[SerializeField]
	private float _selectionAddition = 6f;
	[SerializeField]
	private AudioClip _clip;
	/// <summary>
	/// CreateWidget fills this list and _inventoryEntryWidgets in step, so position i in both
	/// refers to the widget whose id is i.
	/// </summary>
	private List<GameObject> _widgets = new List<GameObject>();
	private List<InventoryEntryWidget> _inventoryEntryWidgets = new List<InventoryEntryWidget>();
	#endregion | FIELDS |

	public static readonly float ROW_HEIGHT = 66f;

	public delegate void ItemSelectedCallback(int selectedModelIndex);
	public UIPanel SelectedPanel;
	/// <summary>
	/// Model index shown by widget 0, set by SetData; every local/model index conversion in this
	/// class adds or subtracts it.
	/// </summary>
	private int _startIdx;
	private ItemSelectedCallback _selectedCallback;

	/// <summary>
	/// Example: a row starting at model index 12 whose widget id 3 is tapped reports index 15.
	/// </summary>
	private void WidgetInRowSelected(IRowEntryWidget widget) {
		if (_selectedCallback != null) {
			_selectedCallback(_startIdx + widget.GetId());
		}
	}

	private GameObject CreateWidget(int index) {
		GameObject prefab = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad(_widgetPrefabName) as GameObject;
		GameObject instance = Instantiate(prefab) as GameObject;
		InventoryEntryWidget widget = instance.GetComponent<InventoryEntryWidget>();
		widget.SetId(index);
		widget.SelectedCallback += WidgetInRowSelected;
		_inventoryEntryWidgets.Add(widget);
		_widgets.Add(instance);
		// Objects are named "1" to "6" in creation order.
		instance.name = _widgets.Count.ToString();

		return instance;
	}

	public void NoSelectionOverlay() {
		_selectionSpriteHolder.SetActive(false);
	}

	/// <summary>
	/// Takes model indices. Example: _startIdx 6, range 4..8, selected 7: the range overlaps, local
	/// start clamps from -2 to 0, local end is 2, count is 3, width is 3*66 + 3*gap + 6, and the
	/// marker sits at 66*1.
	/// </summary>
	public void SetSelectionOverlay(int indexStart, int indexEnd, int selectedIndex) {
		// A range that ends before this row or starts after its sixth column hides the overlay.
		if (indexEnd < _startIdx || indexStart > _startIdx + 5) {
			NoSelectionOverlay();
			return;
		}
		indexStart = Utilities.Clamp(indexStart - _startIdx, 0, 5);
		indexEnd = Utilities.Clamp(indexEnd - _startIdx, 0, 5);
		_selectionSpriteHolder.SetActive(true);
		int count = indexEnd - indexStart + 1;
		_selectionSprite.width = (int)((count * _widgetWidth) + (count * _widgetGap) + _selectionAddition);
		float position = indexStart * _widgetWidth;
		_selectionSprite.transform.localPosition = new Vector3(position, _selectionSprite.transform.localPosition.y, _selectionSprite.transform.localPosition.z);
		_widgetSelectedSprite.transform.localPosition = new Vector3(_widgetWidth * (selectedIndex - _startIdx), 0);
		// A widget still Selected from an earlier call drops to Normal unless it is at the
		// selected column. The widget at that column becomes Selected. Other widgets keep their
		// state.
		foreach (InventoryEntryWidget w in _inventoryEntryWidgets) {
			if (w.GetDisplayState() == WidgetDisplayState.Selected && (selectedIndex - _startIdx) != w.GetId()) {
				w.SetDisplayState(WidgetDisplayState.Normal);
			} else if (selectedIndex - _startIdx == w.GetId()) {
				w.SetDisplayState(WidgetDisplayState.Selected);
			}
		}
	}

	/// <summary>
	/// Hands every widget the draggable panel and makes SelectedPanel clip with cascading against
	/// the grid's clipping panel.
	/// </summary>
	public void SetupPanels(UIDraggablePanel dragPanel, UIPanel panel) {
		foreach( InventoryEntryWidget widget in _inventoryEntryWidgets ) {
			widget.SetDraggablePanel( dragPanel );
		}

		SelectedPanel.parentClippingPanel = panel;
		SelectedPanel.cascadeClipping = true;
	}

	public bool IsHighlighting() {
		return _highlightRowTween.gameObject.activeSelf; // kinda hacky
	}

	/// <summary>
	/// Passing false does nothing. The finish handler is set before Play and cleared in
	/// OnAlphaTweenDone, so it runs once per highlight.
	/// </summary>
	public void HighlightRow(bool highlight) {
		if (highlight) {
			_highlightRowTween.onFinished = OnAlphaTweenDone;
			_highlightRowTween.Play(true);
			// We know there is a frame freeze while the past 3 maybe 4 or 5 items get highlighted and the sound is played before
			// that's fine, tho, because at that point the players eyes are looking that way anyway.
			ClientSingleton.Instance.AudioManager.PlaySoundClip(_clip);
		}
	}

	void OnAlphaTweenDone(MonoBehaviour tween) {
		_highlightRowTween.onFinished = null;
	}

	void OnDisable() {
		HighlightRow(false);
	}

	#region | PUBLIC FUNCTIONS |

	/// <summary>
	/// Must run before SetData, which indexes widgets 0..5 directly.
	/// </summary>
	public void Init() {
		_digitContainer.Horizontal = true;

		for( int i = 0; i < MAX_WIDGETS; i++ ) {
			CreateWidget(i);
		}

		_digitContainer.AddWidgetsInOrder(_widgets, true);
	}

	/// <summary>
	/// The argument must be an InventoryRowData or the cast throws. Removing and re-adding the
	/// callback keeps one subscription across repeated binds. Example: 10 model items and start 6
	/// give widgets 0..3 items 6..9, and widgets 4 and 5 get null.
	/// </summary>
	public void SetData(System.Object data) {
		InventoryRowData rowData = (InventoryRowData)data;

		_selectedCallback -= rowData.Callback;
		_selectedCallback += rowData.Callback;
		int modelSize = rowData.ModelData.Count;
		for( int i = 0; i < MAX_WIDGETS; ++i ) {
			int nextIndex = rowData.StartIndex + i;
			if( nextIndex < modelSize ) {
				_inventoryEntryWidgets[i].SetData( rowData.ModelData[nextIndex] );
			} else {
				_inventoryEntryWidgets[i].SetData( null );
			}
		}

		// Stored before the overlay is drawn, since SetSelectionOverlay converts indices with it.
		_startIdx = rowData.StartIndex;
		SetSelectionOverlay(rowData.SelectionStart, rowData.SelectionEnd, rowData.SelectedItemIndex);
		if (rowData.HighlightRow) {
			HighlightRow(true);
			// Clearing the flag on the shared row data stops a later rebind of the same data from
			// replaying the highlight and its sound.
			rowData.HighlightRow = false;
		}
	}

	public void UpdateData(System.Object data) { SetData(data); }

	public int Index { get; set; }

	public GameObject GameObject {
		get { return gameObject; }
	}

	#endregion | PUBLIC FUNCTIONS |
}
