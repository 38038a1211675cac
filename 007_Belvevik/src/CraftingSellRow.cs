/*
 * One row of the sell list: it shows an item's icon, localized name, level and silver value. It
 * highlights while hovered and passes the row's item to whoever subscribed to
 * onCraftingSellRowClicked. The scroll list hands each row a CraftingSellRowData through SetData
 * or UpdateData.
 */
using UnityEngine;

using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;

public class CraftingSellRowData
{
	public ItemInfo item;
	public int silverCost;
}

public class CraftingSellRow : MonoBehaviour, IDigitScrollWidget
{
	public static readonly string RES_ID = "CraftingSellRow";
	/// <summary>
	/// D4 pads the id to four digits, so id 7 becomes crafting_mat_name_0007.
	/// </summary>
	private static readonly string MATERIAL_NAME_FMT = "crafting_mat_name_{0:D4}";
	private static readonly string ITEM_NAME_FMT = "crafting_item_name_{0:D4}";
    private static readonly string LEVEL_KEY = "building_panel_district_level";
	private static readonly int CRAFTING_STONE_ID = 70;
	
	[SerializeField]
	private UIPanel						_craftPanel;
	
	[SerializeField]
	private CraftSpriteController		_craftSprite;
	
	[SerializeField]
	private UILabel						_name;
	
	[SerializeField]
	private UILabel						_level;
	
	[SerializeField]
	private UILabel	 					_cost;
	
	[SerializeField]
	private UIEventListener				_eventListener;
	
	[SerializeField]
	private UIDragPanelContents			_dragContents;
	
	[SerializeField]
	private UISprite 					_highlightedSprite;
	
	public UIEventListener EventListener
	{
		get { return _eventListener; }
	}
	
	public UIDragPanelContents DragPanelContents
	{
		get { return _dragContents; }
	}
	
	public UIPanel CraftPanel
	{
		get { return _craftPanel; }
	}
	
	/// <summary>
	/// Hides the hover highlight so a row disabled while hovered doesn't come back highlighted.
	/// </summary>
	private void OnDisable ()
	{
		_highlightedSprite.gameObject.SetActive(false);
	}
	


	public delegate void OnCraftingSellRowClicked(ItemInfo item);
	public OnCraftingSellRowClicked onCraftingSellRowClicked;
	
	private CraftingSellRowData _data;
	
	/// <summary>
	/// Removing before adding keeps each handler attached only once.
	/// </summary>
	private void Awake()
	{
		_eventListener.onClick -= OnRowClick;
		_eventListener.onClick += OnRowClick;
		
		_eventListener.onHover -= OnRowHover;
		_eventListener.onHover += OnRowHover;
		
	}
	
	private void OnRowClick(GameObject go)
	{
		// Clicks on a row with no data yet, or with no subscriber, are ignored.
		if (onCraftingSellRowClicked != null && _data != null && _data.item != null)
		{
			onCraftingSellRowClicked(_data.item);
		}
	}
	
	private void OnRowHover(GameObject go, bool hover)
	{
		_highlightedSprite.gameObject.SetActive(hover);
	}
	
	public void Init()
	{
	}
	
	/// <summary>
	/// data must be a non-null CraftingSellRowData with a non-null item, or this throws. Crafting
	/// stones use the material key with the fixed id 70, giving crafting_mat_name_0070, and any
	/// other unknown type shows "?".
	/// </summary>
	public void SetData(object data)
	{
		_data = (CraftingSellRowData)data;
		_craftSprite.SetupItem(_data.item);
		
		if (_data.item.Type == ItemType.MATERIAL)
		{
			_name.text = L10NUtils.Localize(string.Format(MATERIAL_NAME_FMT, _data.item.ItemId));
		}
		else if (_data.item.Type == ItemType.CRAFTING_STONE)
		{
			_name.text = L10NUtils.Localize(string.Format(MATERIAL_NAME_FMT, CRAFTING_STONE_ID));
		}
		else if (_data.item.Type == ItemType.ITEM)
		{
			_name.text = L10NUtils.Localize(string.Format(ITEM_NAME_FMT, _data.item.ItemId));
		}
		else
		{
			_name.text = "?";
		}

		_level.text = string.Format(L10NUtils.Localize(LEVEL_KEY), L10NUtils.LocalizeNumber(_data.item.Level));
		_cost.text = L10NUtils.LocalizeNumber(_data.silverCost);
	}
	
	public void UpdateData(object data)
	{
		SetData(data);
	}
	
	public int Index { get; set; }
	public GameObject GameObject { get{ return gameObject; } }
}
