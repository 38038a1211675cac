/*
 * Collects the items or materials the player picks to sell into a scrolling list and keeps a
 * running silver total. The total turns red once it exceeds the capacity the owner sets through
 * RemainingSilverCapacity. Add and Remove update the list, total and count label together, and
 * GetItemsForSale turns the list into bundles with per-item counts. Clear returns to the waiting
 * state with the sell button disabled; it runs on enable, on cancel and when a sell animation is
 * cancelled. PlaySellAnim replaces the normal view with a silver gain animation and calls the
 * caller back when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;

using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class CraftingSellWidget : MonoBehaviour
{
	/// <summary>
	/// Selects the title, waiting and count texts; any value other than Items gets the materials
	/// texts.
	/// </summary>
	public enum Mode
	{
		Items = 0,
		Materials = 1
	};
	
	private static readonly string ITEMS_TITLE_KEY		= "crafting_inv_sell_items";
	private static readonly string ITEMS_WAITING_KEY	= "crafting_inv_sell_items_choose";
	private static readonly string ITEMS_COUNT_KEY		= "crafting_inv_sell_items_amount";
	
	private static readonly string MATERIALS_TITLE_KEY	= "crafting_materials_sell_materials";
	private static readonly string MATERIALS_WAITING_KEY= "crafting_materials_choose_materials_to_sell";
	private static readonly string MATERIALS_COUNT_KEY	= "crafting_inv_sell_mat_amount";
	
	static private readonly float			LIST_WIDTH			= 400;
	static private readonly float			LIST_HEIGHT			= 250;
	
	[SerializeField]
	private Mode					_mode;
	
	[SerializeField]
	private PrefabInstantiator		_scrollHolder;
	
	[SerializeField]
	private UILabel					_title;
	
	[SerializeField]
	private UILabel					_waitingLabel;
	
	[SerializeField]
	private UILabel					_materialsLabel;
	
	[SerializeField]
	private UILabel					_costLabel;
	
	[SerializeField]
	private UIEventListener 		_cancelButton;
	
	[SerializeField]
	private UIEventListener			_sellButton;
	
	[SerializeField]
	private UINetworkImageButton	_sellNetworkButton;
	
	[SerializeField]
	private GameObject				_addingState;
	
	[SerializeField]
	private GameObject				_waitingState;
	
	[SerializeField]
	private UIScrollBar				_scrollBar;
	
	[SerializeField]
	private TweenGroup				_silverChangeAnim;
	
	[SerializeField]
	private UILabel					_silverChangeAnimLabel;
	
	[SerializeField]
	private GameObject				_normalGroup;
	
	private DigitScrollList			_scrollList;
	private List<object>			_scrollListData;
	
	/// <summary>
	/// Sum of the silverCost of every row in the list, kept in step by Add, Remove and Clear.
	/// </summary>
	private int						_totalSilverCost;

	private AudioClip				_silverAnimClip;
	private AudioClip				_clickSfx;
	
	public UIEventListener CancelButton
	{
		get { return _cancelButton; }
	}
	
	public UIEventListener SellButton
	{
		get { return _sellButton; }
	}
	
	/// <summary>
	/// Starts at 0, so until the owner sets it any positive total counts as exceeding capacity.
	/// </summary>
	private int _remainingSilverCapacity;
	public int RemainingSilverCapacity
	{
		// Setting it recolours the cost label at once. A total of 500 with capacity 400 shows red,
		// and raising the capacity to 600 turns it white.
		set
		{
			_remainingSilverCapacity = value;
			SetTotalSilverCost();
		}
	}
	
	public int TotalSilverCost
	{
		get { return _totalSilverCost; }
	}
	
	public bool ExceedsCapacity
	{
		get { return _totalSilverCost > _remainingSilverCapacity; }
	}
	
	/// <summary>
	/// The scroll list and data buffer must exist before OnEnable calls Clear, which Unity runs
	/// right after Awake. Init then applies the serialized mode's texts.
	/// </summary>
	private void Awake()
	{
		SetupScrollList();
		_scrollListData = new List<object>();
		
		CancelButton.onClick -= OnCancelClick;
		CancelButton.onClick += OnCancelClick;
		
		Init(_mode);
	}
	
	/// <summary>
	/// The two sound clips stay null until here; OnRowClicked and PlaySellAnim pass them to the
	/// audio manager as they are.
	/// </summary>
	private void Start()
	{
		Clear();
        _silverAnimClip = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/silver_collect", typeof(AudioClip)) as AudioClip;
        _clickSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/magic_click_01", typeof(AudioClip)) as AudioClip;
	}
	
	private void SetupScrollList()
	{
		_scrollList = _scrollHolder.InstantiatePrefab<DigitScrollList>();
		
		UIPanel clippingPanel = _scrollList.GetClippingPanel();
		clippingPanel.clipRange = new Vector4(LIST_WIDTH * 0.5f, -LIST_HEIGHT * 0.5f, LIST_WIDTH, LIST_HEIGHT);

		BoxCollider touchCollider = _scrollList.GetTouchBoxCollider();
		touchCollider.size = new Vector3(LIST_WIDTH, LIST_HEIGHT, 0);
		touchCollider.center = new Vector3(LIST_WIDTH * 0.5f, -LIST_HEIGHT * 0.5f, -1f);
		
		_scrollList.ScrollBar = _scrollBar;
	
		_scrollList.GetDraggablePanel().showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;
		_scrollList.GetDraggablePanel().scrollWheelFactor = 150f;
		_scrollList.GetDraggablePanel().momentumAmount = 300f;

        _scrollList.transform.localPosition = new Vector3(0, 0, -1f);
        _scrollList.ScrollDirection = DigitScrollList.Direction.Vertical;
        _scrollList.WidgetName = CraftingSellRow.RES_ID;
        _scrollList.Init();
		
		// Each row also gets the list's draggable panel, so dragging on a row scrolls the list,
		// and the click-sound handler, attached once.
		List<GameObject> gos = _scrollList.GetWidgetGameObjects();
		for (int i = 0; i < gos.Count; ++i)
		{
			CraftingSellRow widget = gos[i].GetComponent<CraftingSellRow>();
			if (widget != null)
			{
				widget.CraftPanel.cascadeClipping = true;
				widget.CraftPanel.parentClippingPanel = _scrollList.GetClippingPanel();
				widget.DragPanelContents.draggablePanel = _scrollList.GetDraggablePanel();
				
				widget.onCraftingSellRowClicked -= OnRowClicked;
				widget.onCraftingSellRowClicked += OnRowClicked;
			}
		}
	}

	private void OnRowClicked(ItemInfo item)
	{
		ClientSingleton.Instance.AudioManager.PlaySoundClip(_clickSfx);
	}

	/// <summary>
	/// Attaches callback to every row that exists now. Removing it first means calling this twice
	/// still fires the callback once per click.
	/// </summary>
	public void RegisterCraftingSellRowClicked(CraftingSellRow.OnCraftingSellRowClicked callback)
	{
		List<GameObject> gos = _scrollList.GetWidgetGameObjects();
		for (int i = 0; i < gos.Count; ++i)
		{
			CraftingSellRow widget = gos[i].GetComponent<CraftingSellRow>();
			if (widget != null)
			{
				widget.onCraftingSellRowClicked -= callback;
				widget.onCraftingSellRowClicked += callback;
			}
		}
	}
	
	private void OnDestroy()
	{
		CancelButton.onClick -= OnCancelClick;
	}
	
	private void OnEnable()
	{
		Clear();
	}
	
	private void OnCancelClick(GameObject go)
	{
		Clear();
	}
	
	public void Init(Mode mode)
	{
		_mode = mode;
		
		switch (mode)
		{
		case Mode.Items:
			_title.text = L10NUtils.Localize(ITEMS_TITLE_KEY);
			_waitingLabel.text = L10NUtils.Localize(ITEMS_WAITING_KEY);
			break;
		case Mode.Materials:
		default:
			_title.text = L10NUtils.Localize(MATERIALS_TITLE_KEY);
			_waitingLabel.text = L10NUtils.Localize(MATERIALS_WAITING_KEY);
			break;
		}
	}
	
	/// <summary>
	/// Resets to the waiting state: empty list, zero total, waiting view shown, sell button forced
	/// disabled, and the normal group visible in place of the sell animation.
	/// </summary>
	public void Clear()
	{
		_scrollListData.Clear();
		_scrollList.SetDataList(_scrollListData);
		_totalSilverCost = 0;
		ResetSellButton();
		_normalGroup.SetActive(true);
		_silverChangeAnim.gameObject.SetActive(false);
		_waitingState.SetActive(true);
		_addingState.SetActive(false);
		_sellNetworkButton.ForceState(UINetworkImageButton.State.kDisabled);
	}
	
	/// <summary>
	/// Each row's cost is the item's SellValue when it is added. Only the first add after Clear
	/// switches from the waiting view to the adding view and enables the sell button; later adds
	/// find the waiting view already off.
	/// </summary>
	public void Add(ItemInfo item)
	{
		CraftingSellRowData data = new CraftingSellRowData();
		data.item = item;
		data.silverCost = item.SellValue;
		
		_scrollListData.Add(data);
		_scrollList.SetDataList(_scrollListData);
		
		_totalSilverCost += data.silverCost;
		SetTotalSilverCost();
		
		UpdateCountLabel(_scrollListData.Count);
		
		if (_waitingState.activeSelf)
		{
			_waitingState.SetActive(false);
			_addingState.SetActive(true);
			_sellNetworkButton.ForceState(UINetworkImageButton.State.kNormal);
		}
	}
	
	private void UpdateCountLabel(int count)
	{
		string key = _mode == Mode.Materials ? MATERIALS_COUNT_KEY : ITEMS_COUNT_KEY;
		_materialsLabel.text = string.Format(L10NUtils.Localize(key), L10NUtils.LocalizeNumber(count));
	}
	
	/// <summary>
	/// Removes only the first row whose item Equals the given one, so adding an item twice and
	/// removing it once leaves one row. If nothing matches, nothing changes. A match reduces the
	/// total by the passed item's SellValue.
	/// </summary>
	public void Remove(ItemInfo item)
	{
		bool removed = false;
		for (int i = 0; i < _scrollListData.Count; ++i)
		{
			CraftingSellRowData data = (CraftingSellRowData)_scrollListData[i];
			if (data.item.Equals(item))
			{
				_scrollListData.RemoveAt(i);
				removed = true;
				break;
			}
		}
		
		if (removed)
		{
			_totalSilverCost -= item.SellValue;
			SetTotalSilverCost();
			UpdateCountLabel(_scrollListData.Count);
			_scrollList.SetDataList(_scrollListData);
		}
	}
	
	private void SetTotalSilverCost()
	{
		_costLabel.text = L10NUtils.LocalizeNumber(_totalSilverCost);
		_costLabel.color = ExceedsCapacity ? Utilities.KOTR_Red_Color : Color.white;
	}
	
	/// <summary>
	/// Counts repeated entries per ItemInfo using its Equals and hash code, so a list of A, B, A
	/// yields bundles (A, 2) and (B, 1).
	/// </summary>
	public List<SellItemBundle> GetItemsForSale()
	{
		Dictionary<ItemInfo, int> items = new Dictionary<ItemInfo, int>(_scrollListData.Count);
		
		for (int i = 0; i < _scrollListData.Count; ++i)
		{
			CraftingSellRowData data = (CraftingSellRowData)_scrollListData[i];
			if (items.ContainsKey(data.item))
			{
				items[data.item]++;
			}
			else
			{
				items.Add(data.item, 1);
			}
		}
		
		List<SellItemBundle> bundles = new List<SellItemBundle>(items.Count);
		foreach (KeyValuePair<ItemInfo, int> pair in items)
		{
			bundles.Add(new SellItemBundle(pair.Key, pair.Value));
		}
		
		return bundles;
	}
	
	public void ResetSellButton()
	{
		_sellNetworkButton.OnNetworkActivityComplete();
	}
	
	private bool _playingAnim = false;
	/// <summary>
	/// A call while the animation is playing is ignored, its callback included. animDoneCallback is
	/// subscribed before OnSellAnimDone, so it runs first when the group finishes. OnSellAnimDone
	/// then drops both handlers so a later play doesn't repeat them.
	/// </summary>
	public void PlaySellAnim(int totalCost, TweenGroup.AllTweensCompleted animDoneCallback)
	{
		if (_playingAnim)
		{
			return;
		}

		ClientSingleton.Instance.AudioManager.PlaySoundClip(_silverAnimClip);
		
		_normalGroup.SetActive(false);
		_silverChangeAnim.onFinished += animDoneCallback;
		_silverChangeAnim.onFinished += OnSellAnimDone;
		
		_silverChangeAnimLabel.text = string.Format("+ {0}", L10NUtils.LocalizeNumber(totalCost));
		_silverChangeAnim.Play();
		_playingAnim = true;
	}
	
	private void OnSellAnimDone(MonoBehaviour comp)
	{
		_silverChangeAnim.onFinished = null;
		_playingAnim = false;
	}
	
	public bool IsSellAnimPlaying
	{
		get { return _playingAnim; }
	}
	
	/// <summary>
	/// Clears the handlers before stopping the tweens, so the caller's callback never runs for a
	/// cancelled animation. Clear then shows the normal group again and empties the list.
	/// </summary>
	public void CancelSellAnim()
	{
		if (!_playingAnim)
		{
			return;
		}
		
		_playingAnim = false;
		_silverChangeAnim.onFinished = null;
		_silverChangeAnim.StopAndResetAll();
		Clear();
	}
}
