/*
 * Shows what a crafting chest contains and lets the player open it. SetData either fills the
 * widget from a chest or, with no chest, shows the empty or waiting view. With a chest it shows
 * the title, a material/item count summary and a scrolling list of rows, and swaps the open button
 * for inventory buttons when CraftingService says the chest can't be opened. After the owner
 * reports an opening attempt, ChestOpeningSuccess or ChestOpeningFailed runs a timed fade
 * sequence. A successful opening ends by raising InventoryUpgradeRequiredDelegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.UI;

using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;

public class CraftingChestContentsWidget : MediatedUi
{
	[SerializeField]
	private UIScrollBar			 		_scrollBar;

	[SerializeField]
	private PrefabInstantiator			_scrollHolder;
	
	[SerializeField]
	private UIEventListener				_viewMaterialsButton;
	
	[SerializeField]
	private UIEventListener			 	_viewItemsButton;
	
	[SerializeField]
	private UINetworkImageButton		_openChestButton;
	
	[SerializeField]
	private UIEventListener				_openChestEventListener;
	
	[SerializeField]
	private GameObject					_openView;
	
	[SerializeField]
	private GameObject					_emptyView;
	
	[SerializeField]
	private CenterActiveChildren		_inventoryButtonsHolder;
	
	[SerializeField]
	private GameObject					_openMessageHolder;
	
	[SerializeField]
	private GameObject					_unableToOpenMessageHolder;
	
	[SerializeField]
	private UILabel						_contentsSummaryLabel;
	
	[SerializeField]
	private UILabel						_chestTitleLabel;
	
	[SerializeField]
	private GameObject					_openEffect;
	
	[SerializeField]
	private Transform					_openEffectTarget;
	
	/// <summary>
	/// Delay SuccessCoroutine waits after spawning the open effect before restoring the open button
	/// and fading the panel back up.
	/// </summary>
	[SerializeField]
	private float						_openEffectLength		= 1.5f; // In seconds
	
	/// <summary>
	/// How long FailedCoroutine keeps the error group up before fading the open panel back in.
	/// </summary>
	[SerializeField]
	private float						_errorDisplayDuration	= 2.5f; // In seconds
	
	[SerializeField]
	private Vector3						_effectOffset			= Vector3.zero;
	
	[SerializeField]
	private Vector3						_effectScale			= Vector3.one;
	
	[SerializeField]
	private TweenGroup					_fadeDownOpenGroup;
	
	[SerializeField]
	private TweenGroup					_fadeUpOpenGroup;
	
	[SerializeField]
	private TweenGroup					_fadeDownErrorGroup;
	
	[SerializeField]
	private TweenGroup					_fadeUpErrorGroup;
	
	[SerializeField]
	private UIPanel						_openPanel;
	
	[SerializeField]
	private UILabel						_errorLabel;
	
	[SerializeField]
	private GameObject					_waitingView;
	
	[SerializeField]
	private UILabel						_waitingLabel;
	
	[SerializeField]
	private UILabel						_waitingErrorLabel;
	
	[SerializeField]
	private UISprite					_waitingSpinner;
	
	/// <summary>
	/// Size of the list's visible area. SetupScrollList uses it for both the clip region and the
	/// touch collider, so the draggable area matches what is shown.
	/// </summary>
	static private readonly float			LIST_WIDTH			= 400;
	static private readonly float			LIST_HEIGHT			= 250;
	
	private DigitScrollList				_scrollList;
	/// <summary>
	/// Buffer of CraftingChestContentRowData handed to the scroll list; it is cleared and refilled
	/// on each SetData or Clear rather than reallocated.
	/// </summary>
	private List<object>				_scrollListData;
	
	public delegate void 				InventoryUpdateRequired();
	private InventoryUpdateRequired		_inventoryUpgradeRequiredDelegate;
	/// <summary>
	/// Adding removes the handler first, so subscribing the same delegate twice still leaves a
	/// single entry, and it fires once per successful opening.
	/// </summary>
	public event InventoryUpdateRequired InventoryUpgradeRequiredDelegate
	{
		add
		{
			_inventoryUpgradeRequiredDelegate -= value;
			_inventoryUpgradeRequiredDelegate += value;
		}
		remove
		{
			_inventoryUpgradeRequiredDelegate -= value;
		}
	}
	

	public UIEventListener ViewMaterialsButton
	{
		get { return _viewMaterialsButton; }
	}
	
	public UIEventListener ViewItemsButton
	{
		get { return _viewItemsButton; }
	}
	
	public UIEventListener OpenChestButton
	{
		get { return _openChestEventListener; }
	}
	
	/// <summary>
	/// Builds the scroll list and then the data buffer; SetData and Clear both use them without
	/// null checks, so they must run after this.
	/// </summary>
	protected override void Awoken()
	{
		base.Awoken();
		
		SetupScrollList();
		_scrollListData = new List<object>();
		
		_waitingErrorLabel.text = L10NUtils.Localize("error_message_title") + "\n\n" + L10NUtils.Localize("error_message_postfix");
	}
	
	/// <summary>
	/// Each activation restores the open panel to full alpha, hides the error label and resets the
	/// open button, so the widget starts in its normal state wherever an earlier fade left it.
	/// </summary>
	private void OnEnable()
	{
		_openChestButton.OnNetworkActivityComplete();
		
		_openPanel.alpha = 1;
		_errorLabel.alpha = 0;
	}
	
	private void SetupScrollList()
	{
		_scrollList = _scrollHolder.InstantiatePrefab<DigitScrollList>();
		
		// NGUI clip ranges are centre x, centre y, width, height. With 400 by 250 the centre sits
		// at (200, -125), so the visible area extends right and down from the list's origin; the
		// collider below uses the same centre and size.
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
        _scrollList.WidgetName = CraftingChestContentRow.RES_ID;
        _scrollList.Init();
		
		// Rows created by Init have their own panels tied to the list's clipping panel, so row
		// contents follow the list's 400 by 250 clip.
		List<GameObject> gos = _scrollList.GetWidgetGameObjects();
		for (int i = 0; i < gos.Count; ++i)
		{
			CraftingChestContentRow widget = gos[i].GetComponent<CraftingChestContentRow>();
			
			
			if (widget != null)
			{
				widget.CraftPanel.cascadeClipping = true;
				widget.CraftPanel.parentClippingPanel = _scrollList.GetClippingPanel();
			}
		}
	}
	
	/// <summary>
	/// With a chest, fills every part of the open view. With null, hides the open view and shows
	/// the waiting view if showProcessingSpinner is true, otherwise the empty view.
	/// </summary>
	public void SetData(Chest item, bool showProcessingSpinner = false)
	{
		if (item != null)
		{
			if (item.Definition != null)
			{
				// The second ParseColor argument is the offset to start reading at, so a colour
				// written as "#ff8800" is read from index 1, past the hash.
				_chestTitleLabel.color	= NGUITools.ParseColor(item.Definition.Color, item.Definition.Color.StartsWith("#") ? 1 : 0);
				_chestTitleLabel.text	= item.Definition.Title;
			}
			else
			{
				_chestTitleLabel.text	= string.Empty;
			}
			
			// Count Summary
			int materialCount = item.GetChestItemCount(ItemType.MATERIAL) + item.GetChestItemCount(ItemType.CRAFTING_STONE);
			int itemCount = item.GetChestItemCount(ItemType.ITEM);
			
			string summaryText = string.Empty;
			if (materialCount > 0 && itemCount > 0)
			{
				summaryText = string.Format("{0} - {1}", string.Format(L10NUtils.Localize("chests_reward_materials"), L10NUtils.LocalizeNumber(materialCount)), string.Format(L10NUtils.Localize("chests_reward_items"), L10NUtils.LocalizeNumber(itemCount)));
			}
			else
			{
				summaryText = string.Format(materialCount > 0 ? L10NUtils.Localize("chests_reward_materials") : L10NUtils.Localize("chests_reward_items"), (materialCount > 0 ? materialCount : itemCount));
			}
			_contentsSummaryLabel.text = summaryText;
			
			_openView.SetActive(true);
			_emptyView.SetActive(false);
			_waitingView.SetActive(false);
		
			// Set Contents
			_scrollListData.Clear();
			for (int i = 0; i < item.Items.Count; ++i)
			{
				_scrollListData.Add(new CraftingChestContentRowData(item.Items[i]));
			}
			_scrollList.SetDataList(_scrollListData);
			
			// Open Button State
			ChestOpenability openability = CraftingService.CanOpenChest(item);
			_openChestButton.gameObject.SetActive(openability.CanOpenChest);
			_inventoryButtonsHolder.gameObject.SetActive(!openability.CanOpenChest);
			
			_openMessageHolder.SetActive(openability.CanOpenChest);
			_unableToOpenMessageHolder.SetActive(!openability.CanOpenChest);
			
			// Inventory Buttons State
			if (!openability.CanOpenChest)
			{
				// Only the inventory that lacks room gets a button; full item storage with room
				// for materials shows just the items button. RefreshPositions then re-centres
				// whichever buttons are active.
				_viewItemsButton.gameObject.SetActive(!openability.HasItemCapacity);
				_viewMaterialsButton.gameObject.SetActive(!openability.HasMaterialCapacity);
				_inventoryButtonsHolder.RefreshPositions();
			}
		}
		else
		{
			_openView.SetActive(false);
			_emptyView.SetActive(!showProcessingSpinner);
			_waitingView.SetActive(showProcessingSpinner);
			
			// Puts the waiting view back to its spinner state, so an error shown by
			// SetWaitingErrorState doesn't carry over to the next wait.
			_waitingLabel.gameObject.SetActive(true);
			_waitingSpinner.gameObject.SetActive(true);
			_waitingErrorLabel.gameObject.SetActive(false);
			
		}
	}
	
	/// <summary>
	/// Swaps the spinner and waiting text for the error text built in Awoken; the next SetData with
	/// a null chest reverses this.
	/// </summary>
	public void SetWaitingErrorState()
	{
		_waitingLabel.gameObject.SetActive(false);
		_waitingSpinner.gameObject.SetActive(false);
		_waitingErrorLabel.gameObject.SetActive(true);
	}
	
	public void Clear()
	{
		_scrollListData.Clear();
		_scrollList.SetDataList(_scrollListData);
	}
	
	public void ChestOpeningSuccess()
	{
		StartCoroutine(SuccessCoroutine());
	}
	
	/// <summary>
	/// Fades the open panel down and spawns the effect under _openEffectTarget with the configured
	/// scale and offset. After _openEffectLength it restores the open button and fades the panel
	/// up. The inventory event is raised last, after the visuals are back.
	/// </summary>
	private IEnumerator SuccessCoroutine()
	{
		_fadeDownOpenGroup.Play();
		
		if (_openEffect != null)
		{
			GameObject effect = (GameObject)Instantiate(_openEffect);
			effect.transform.parent = _openEffectTarget;
			effect.transform.localScale = _effectScale;
			effect.transform.localPosition = _effectOffset;
		}
		
		yield return new WaitForSeconds(_openEffectLength);
		
		_openChestButton.OnNetworkActivityComplete();
		
		_fadeUpOpenGroup.Play();
		
		if (_inventoryUpgradeRequiredDelegate != null)
		{
			_inventoryUpgradeRequiredDelegate();
		}
	}
	
	public void ChestOpeningFailed()
	{
		StartCoroutine(FailedCoroutine());
	}
	
	/// <summary>
	/// Shows the error group over the faded open panel for _errorDisplayDuration, then reverses
	/// both fades and restores the open button. Unlike the success path, no event is raised.
	/// </summary>
	private IEnumerator FailedCoroutine()
	{
		_fadeDownOpenGroup.Play();
		_fadeUpErrorGroup.Play();
		
		yield return new WaitForSeconds(_errorDisplayDuration);
		
		_openChestButton.OnNetworkActivityComplete();
		
		_fadeUpOpenGroup.Play();
		_fadeDownErrorGroup.Play();
	}
}
