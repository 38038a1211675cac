/*
 * Fills a grid of eight troop slot buttons from a commander's unit slots and unlock levels.
 * Buttons are created from a prefab on first use and reused afterwards. The commander state sets
 * the description text, its color and whether the buttons are interactable, and button clicks
 * reach subscribers with the troop id and grid index. The last data passed in is replayed at the
 * end of the frame after the object is enabled, and InitLayout sets the panels' clipping from the
 * size properties.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using UnityEngine;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Logger = Belvevik.Lumberjack.Logger;

public class TroopGrid : MonoBehaviour {
	
	public delegate void OnTroopSelected(int troopID, int slot);

	private static readonly string IDLE_LOC_KEY = "commander_states_normal";
	private static readonly string OUTSIDE_LOC_KEY = "commander_states_outside_warning";
	private static readonly string INJURED_LOC_KEY = "commander_states_healing_warning";
	


	#region variables
   
	private TroopGrid.OnTroopSelected _onTroopSelected;
	[SerializeField]
	private UILabel _descriptionLabel;

	public Vector2 OffsetFromBackground {
		get { return _offsetFromBackground; }
		set { _offsetFromBackground = value; }
	}
	
	public Vector2 BackgroundSize { get; set; }
	public Vector2 DraggableSize { get; set; }


	private Vector2 _offsetFromBackground = Vector2.zero;


	[SerializeField]
	private UIPanel _containerPanel;
	[SerializeField]
	private UIPanel _scrollingPanel;

   [SerializeField]
	private List<TroopGridButton> _troopList = new List<TroopGridButton>();

	[SerializeField]
	private Transform _buttonHolder;

	private UIAtlas _troopSlotAtlas;

	private List<UnitSlot> _slots;
	private List<int> _unlockedLevels;
	private CommanderState _state;

	private bool _interactable = true;

   #endregion

   public void SetGridInteractable(bool interactable) {
		_interactable = interactable;
	}

	#region button delegate methods
	/// <summary>
	/// The index is the button's position in _troopList, which follows slot order because buttons
	/// are appended per slot. It is -1 for a GameObject not in the list.
	/// </summary>
	private void TroopSelected(GameObject go) {
		var troop = go.GetComponent<TroopGridButton>();
		var index = _troopList.IndexOf(troop);
		if (_onTroopSelected != null) {
			_onTroopSelected(troop.TroopId, index);
		}
	}

	/// <summary>
	/// Call this if you want to stop recieving TroopSelected events from the TroopsGrid
	/// </summary>
	public void UnSubscribeTroopSelected(OnTroopSelected callback) {
		_onTroopSelected -= callback;
	}

	/// <summary>
	/// What should happen when a specific troop is selected from the grid. 
	/// REMEMBER that this can be called multiple times
	/// </summary>
	public void SubscribeTroopSelected(OnTroopSelected callback) {
		// Removing before adding keeps a callback from being attached twice when this is called
		// repeatedly.
		_onTroopSelected -= callback;
		_onTroopSelected += callback;
	}
	#endregion

	public void SetTroopData(UnitSlot slot, int index)
	{
		if (_troopList[index] == null) {
			Logger.LogUi(Belvevik.Lumberjack.LogLevel.FATAL, "TroopGrid.cs ERROR: cant set TroopData with using SetTroopData(List<UnitSlot> slots)"); 
			return;
		}
		var troopStateView = _troopList[index].GetComponent<TroopStateView>();
		troopStateView.SetTroopData(slot, _interactable);
	}

	public void UpdateDescriptionLabel(CommanderState state) {
		// Unlisted states make the grid interactable again. Only the flag changes here, and the
		// buttons pick it up on their next SetTroopData.
		switch (state) {
			case CommanderState.GATHERING:
			case CommanderState.ATTACKING:
			case CommanderState.TRAVELLING:
			case CommanderState.RETURNING:		
			case CommanderState.HOLDING:
				_descriptionLabel.text = L10NUtils.Localize(OUTSIDE_LOC_KEY);
				_descriptionLabel.color = Color.red;
				SetGridInteractable(false);
				break;
			case CommanderState.HEALING:
			case CommanderState.INJURED:
				_descriptionLabel.text = L10NUtils.Localize(INJURED_LOC_KEY);
				_descriptionLabel.color = Color.red;
				SetGridInteractable(false);
				break;
			default:
				_descriptionLabel.text = L10NUtils.Localize(IDLE_LOC_KEY);
				_descriptionLabel.color = Color.white;
				SetGridInteractable(true);
				break;
		}
	}

	void OnEnable() {
		StartCoroutine(DelayedSetTroopData());
	}

	IEnumerator DelayedSetTroopData() {

		// SetTroopData stores the data again during the replay, so clearing it afterwards means
		// each stored set is replayed on at most one enable.
		yield return new WaitForEndOfFrame();
		if (_slots != null && _unlockedLevels != null) {
			SetTroopData(_slots, _unlockedLevels, _state, _troopSlotAtlas);
		}

		_slots = null;
		_unlockedLevels = null;
	}

	public void SetTroopData(List<UnitSlot> slots, List<int> unlockedLevels, CommanderState state, UIAtlas troopSlotAtlas) {
	   
		_troopSlotAtlas = troopSlotAtlas;

		_slots = slots;
		_unlockedLevels = unlockedLevels;
		_state = state;	

		bool repo = false;
		if (_troopList.Count == 0) {
			repo = true;
		}

		// This runs before the loop so that _interactable already reflects the state when the
		// buttons receive it.
		UpdateDescriptionLabel(state);


		for(int i = 0; i < 8; i++) {

			TroopGridButton troopObject = null;
			// A button is created only when the list holds exactly i buttons, so new buttons are
			// appended in slot order.
			if (i == _troopList.Count) {
				troopObject = Utilities.InstantiatePrefab("TroopGridButton").GetComponent<TroopGridButton>();
				troopObject.TroopSlotAtlas = troopSlotAtlas;
				_troopList.Add(troopObject);
				troopObject.transform.parent = _buttonHolder;
				troopObject.transform.localPosition = Vector3.zero;
				troopObject.transform.localScale = Vector3.one;
				troopObject.onClick -= TroopSelected;
				troopObject.onClick += TroopSelected;
			}
			else {
				troopObject = _troopList[i];
			}

			if (i < slots.Count) {
				UnitSlot troopSlot = slots[i];
				// Only slots with UnlockedAtCommanderLevel -1 are filled. For indices past
				// slots.Count, the button shows as locked or empty from unlockedLevels, which must
				// then have an entry at every index up to 7.
				if (slots[i].UnlockedAtCommanderLevel == -1) {
					troopObject.SetTroopData(troopSlot, slots[i].UnlockedAtCommanderLevel, _interactable);  
				}
			}
			else {
				troopObject.SetTroopData(null, unlockedLevels[i], _interactable);
			}
		}

		// Repositioning is requested only on the call that found the list empty.
		if (repo) {
			_buttonHolder.GetComponent<UIGrid>().repositionNow = true;
		}

	}

	public void SetTroopSlotAtlas(UIAtlas atlas) {
		_troopSlotAtlas = atlas;
		foreach (var t in _troopList)
		{
			if (t != null)
			{
				t.TroopSlotAtlas = atlas;
			}
		}
	}

	public void InitLayout() {
		// get rid of everything outside the panel
		_containerPanel.clipRange = new Vector4(BackgroundSize.x / 2, -BackgroundSize.y / 2, BackgroundSize.x, BackgroundSize.y);

		// clipRange is centre x, centre y, width and height. A 400 by 300 background gives (200,
		// -150, 400, 300), which clips from the panel origin rightwards and downwards. The
		// scrolling panel is shifted by OffsetFromBackground and clipped the same way using
		// DraggableSize.
		var scrollingPos = _scrollingPanel.transform.localPosition;
		scrollingPos.x += OffsetFromBackground.x;
		scrollingPos.y += OffsetFromBackground.y;
		_scrollingPanel.transform.localPosition = scrollingPos;
		_scrollingPanel.clipRange = new Vector4(DraggableSize.x / 2, -DraggableSize.y / 2, DraggableSize.x, DraggableSize.y);
	}
}
