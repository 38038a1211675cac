/*
 * A slot-editing panel in which the player scrolls a three-picture carousel through reserve troop
 * types and picks how many to put in one army slot. Setup stores the slot's original unit, count,
 * commander level and free army points, sorts the reserves and calls Init, which places the three
 * textures. Update then turns drag or tap input into a progress value, samples each texture's
 * animation at that value and derives the selected 1-based reserve index. A change of that index
 * runs OnUnitSelectionChanged, which limits the count and configures the number input. Confirm and
 * cancel report the choice through OnDismissedCallback.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

public class ModifySlotWidget : MediatedUi
{
	public enum Action
	{
		CONFIRMED,
		CANCELLED
	}

	/// <summary>
	/// Raised by the confirm and cancel buttons, with the unit at the current carousel index and
	/// the number input's current value.
	/// </summary>
	public delegate void ModifySlotWidgetDismissedCallBack(Action action, int slotIdx, int unitId, int unitCount);

	public delegate void ModifySlotWidgetValueChanged(int slotIdx, int unitId, int unitCount);

#pragma warning disable 649

	[SerializeField]
	private UISprite _troopType;

	[SerializeField]
	private UILabel _infoLabel;

	[SerializeField]
	private UILabel _troopName;

	[SerializeField]
	private UILabel _reserveLabel;

	[SerializeField]
	private UITexture[] textures;

	[SerializeField]
	private UIEventListener _leftTouch;

	[SerializeField]
	private UIEventListener _middleTouch;

	[SerializeField]
	private UIEventListener _rightTouch;

	[SerializeField]
	private UIDraggablePanel _dragPanel;

	[SerializeField]
	private NumberInput _numberInput;

	[SerializeField]
	private UIEventListener _statsViewButton;

	[SerializeField]
	private UIEventListener _confirmButton;

	[SerializeField]
	private UIEventListener _cancelButton;

	[SerializeField]
	private UIEventListener _infoButton;

	[SerializeField]
	private PrefabInstantiator _troopStats;

	[SerializeField]
	private PrefabInstantiator _strongVsWidget;

	[SerializeField]
	private GameObject _statsView;

	[SerializeField]
	private GameObject _normalView;

#pragma warning restore 649

	public ModifySlotWidgetDismissedCallBack OnDismissedCallback;

	public ModifySlotWidgetValueChanged OnValueChangedCallback;

	/// <summary>
	/// Per-texture carousel state. unitId holds the 1-based reserve index shown (the value given to
	/// GetUnitId), offset is the fixed phase added to progress, and lastProgress is last frame's
	/// wrapped phase, used to notice wrap-around.
	/// </summary>
	private class TroopWidgetInfo
	{
		public int unitId;

		public float offset;

		public float lastProgress;
	}

	private TroopWidgetInfo[] _widgetInfo = new TroopWidgetInfo[3];

	private StrongVsWidget _strongVs;

	private StatsInfo _statsInfo;

	private int _curTroopCount;

	private Vector3 _oldDragPosition = Vector3.zero;

	/// <summary>
	/// These are the reserve indices just past the ends of the visible trio, start ± 1 after Init.
	/// Both shift by one each time a texture wraps, and the wrapped texture takes the new value.
	/// </summary>
	private int nextUnitIdIndex;

	private int prevUnitIdIndex;

	private int _currentUnitIdIndex = -1;

	private bool _initDone;

	public bool SlotHasChanged;

	/// <summary>
	/// Carousel phase. Index n sits at 0.83333 - n/3, so the first unit is at 0.5 (the upper limit)
	/// and the phase falls as the player moves to later units.
	/// </summary>
	private float progress = 0.5f;

	private float gotoProgress = 0.5f;

	private List<UnitInfo> _reserveTroops = new List<UnitInfo>();

	private int _setupSlotIdx = -1;

	private int _setupUnitId = -1;

	private int _setupTroopCount = -1;

	private int _setupCommanderLevel = -1;

	private int _setupArmySizeAvailable = -1;

	private int _setupArmySizeUsed = -1;

	/// <summary>
	/// Army points of the last non-zero count, carried to a newly selected unit so that its
	/// starting count matches a similar army size.
	/// </summary>
	private int _lastUnitArmySize;

	private int CurrentUnitIdIndex
	{
		get
		{
			return _currentUnitIdIndex;
		}
		set
		{
			if (value != _currentUnitIdIndex)
			{
				_currentUnitIdIndex = value;
				OnUnitSelectionChanged(GetUnitId(_currentUnitIdIndex));
			}
		}
	}

	public bool HasArmyChanged
	{
		get
		{
			return SlotHasChanged;
		}
	}

	public UIAtlas TroopAtlas { get; set; }

	/// <summary>
	/// Looks up the sprite named after the unit id at this index and hides the texture for ids of 0
	/// or less or missing sprites. Pixel size is the UV rectangle times the atlas size, e.g. a
	/// 0.25-wide rect on a 1024-pixel atlas gives 256.
	/// </summary>
	private void SetTextureTroopImage(UITexture tex, int unitIndex)
	{
		int unitId = GetUnitId(unitIndex);
		string spriteName = "troop_bust_" + unitId;
		UIAtlas.Sprite sprite = TroopAtlas.GetSprite(spriteName);
		if (sprite != null && unitId > 0)
		{
			tex.enabled = true;
			tex.mainTexture = TroopAtlas.texture;
			tex.alphaTexture = TroopAtlas.spriteMaterial.GetTexture("_AlphaTex");
			tex.uvRect = sprite.outer;
			tex.width = Mathf.CeilToInt(sprite.outer.width * (float)TroopAtlas.texture.width);
			tex.height = Mathf.CeilToInt(sprite.outer.height * (float)TroopAtlas.texture.height);
		}
		else
		{
			tex.enabled = false;
		}
	}

	/// <summary>
	/// The index is 1-based, so 1 reads element 0. Index 0, negative indices and indices past the
	/// end give -1, which leaves carousel edges blank.
	/// </summary>
	private int GetUnitId(int unitIndex)
	{
		unitIndex--;
		int result = -1;
		if (_reserveTroops.Count > unitIndex && unitIndex >= 0)
		{
			result = _reserveTroops[unitIndex].Id;
		}
		return result;
	}

	private int GetUnitIndex(int unitId)
	{
		return _reserveTroops.FindIndex((UnitInfo obj) => obj.Id == unitId);
	}

	private float GetReserveSize()
	{
		return _reserveTroops.Count;
	}

	/// <summary>
	/// Reserve count plus, for the slot's original unit, the troops already in the slot, e.g. 20 in
	/// reserve and 5 in the slot gives 25. A null or empty reserve list gives 0 without that
	/// addition.
	/// </summary>
	private int GetReserveCount(int unitId)
	{
		if (_reserveTroops != null && _reserveTroops.Count > 0)
		{
			int count = 0;
			UnitInfo unitInfo = _reserveTroops.Find((UnitInfo obj) => obj.Id == unitId);
			if (unitInfo != null)
			{
				count = unitInfo.Count;
			}
			if (unitId == _setupUnitId)
			{
				count += _setupTroopCount;
			}
			return Mathf.Max(0, count);
		}
		return 0;
	}

	/// <summary>
	/// Points already spent on this slot count as free because they would be replaced, so 50 used
	/// plus 30 available allows 80.
	/// </summary>
	private int GetArmySizeAvailable()
	{
		return _setupArmySizeUsed + _setupArmySizeAvailable;
	}

	private void SetReserveLabel(int unitId)
	{
		int reserveCount = GetReserveCount(unitId);
		// Shows what would remain after the current count. The label turns red only when none are
		// held at all.
		_reserveLabel.text = string.Format(L10NUtils.Localize("modify_slot_reserve"), Mathf.Max(0, reserveCount - _curTroopCount));
	    _reserveLabel.color = reserveCount <= 0 ? Belvevik.Shared.Utility.Utilities.KOTR_Red_Color : Belvevik.Shared.Utility.Utilities.KOTR_LightGrey_Color;
	}

	public void NotifyNetworkActivityComplete()
	{
		_confirmButton.gameObject.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
	}

	/// <summary>
	/// The setup values and _lastUnitArmySize are stored before any selection change, because
	/// OnUnitSelectionChanged reads them. _initDone is set before Init so that Update starts
	/// driving the carousel.
	/// </summary>
	public void Setup(List<UnitInfo> reserveList, int slotIdx, int unitId, int unitCount, int commanderLevel, int armySizeAvailable)
	{
		_setupSlotIdx = slotIdx;
		_setupUnitId = unitId;
		_setupTroopCount = unitCount;
		_setupCommanderLevel = commanderLevel;
		_setupArmySizeAvailable = armySizeAvailable;
		SetReserves(reserveList);
		_lastUnitArmySize = ((unitId != 0) ? (unitCount * MilitaryService.GetUnitSpec(unitId).ArmyPoints) : 0);
		_setupArmySizeUsed = _lastUnitArmySize;
		// Resetting to -1 makes the index computed by the next Update count as a change, so the
		// panel is rebuilt even if it matches an earlier opening.
		CurrentUnitIdIndex = -1;
		_initDone = true;
		Init();
	}

	private void SetReserves(List<UnitInfo> unitInfos)
	{
		unitInfos.Sort(delegate(UnitInfo lhs, UnitInfo rhs)
		{
			CommanderLevel lhsRequired = CommanderService.GetRequiredLevelToCommandTroop(lhs.Id);
			CommanderLevel rhsRequired = CommanderService.GetRequiredLevelToCommandTroop(rhs.Id);
			// Units with no level requirement sort ahead of all others.
			int id = lhsRequired != null ? lhsRequired.Id : int.MinValue;
			int id2 = rhsRequired != null ? rhsRequired.Id : int.MinValue;
			return (id != id2) ? id.CompareTo(id2) : lhs.Id.CompareTo(rhs.Id);
		});
		_reserveTroops = unitInfos;
	}

	protected override void Awoken()
	{
		base.Awoken();
		_strongVs = _strongVsWidget.InstantiatePrefab<StrongVsWidget>();
		_statsInfo = _troopStats.InstantiatePrefab<StatsInfo>();
		_statsInfo.ShowSize = true;
		// Moves toward later units and stops at the last one. With 4 reserves the limit is 0.9 -
		// 4/3 ≈ -0.43, so a target of -0.17 (index 3) can step to -0.5 (index 4) but no further.
		_rightTouch.onClick += delegate
		{
			if (gotoProgress > 0.9f - GetReserveSize() / 3f)
			{
				gotoProgress -= 0.33333334f;
			}
		};
		_leftTouch.onClick += delegate
		{
			// Moves toward earlier units. The 0.4 limit lets index 2 (0.1667) step back to index 1
			// (0.5) but not past it.
			if ((double)gotoProgress < 0.4000000059604645)
			{
				gotoProgress += 0.33333334f;
			}
		};
		_infoButton.onClick += delegate
		{
			Belvevik.StateManager.Client.ControllerData controllerData = new Belvevik.StateManager.Client.ControllerData();
			controllerData.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
			controllerData.Animated = false;
			int unitId = GetUnitId(CurrentUnitIdIndex);
			GameObject ui = ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", controllerData, "TroopInfoPopup", MilitaryService.GetUnitSpec(unitId), true);
			ClientSingleton.Instance.UIStateManager.ShowUI(ui);
		};
		_statsViewButton.onClick += delegate
		{
			if (_statsView.activeInHierarchy)
			{
				_statsView.SetActive(false);
			}
			else
			{
				_statsView.SetActive(true);
				int unitId = GetUnitId(CurrentUnitIdIndex);
				_strongVs.SetTroopData(unitId);
				_statsInfo.SetAllTroops(MilitaryService.GetUnitSpec(unitId).BattleStats);
			}
		};
		// A zero count leaves _lastUnitArmySize unchanged, so clearing the count keeps the size
		// that carries over to the next unit.
		_numberInput.AddValueChangedCallback(delegate(int val)
		{
			int unitId = GetUnitId(CurrentUnitIdIndex);
			int armyPoints = MilitaryService.GetUnitSpec(unitId).ArmyPoints;
			if (val > 0)
			{
				_lastUnitArmySize = armyPoints * val;
			}
			_curTroopCount = val;
			SetReserveLabel(unitId);
			SlotHasChanged = (unitId != _setupUnitId || val != _setupTroopCount);
			if (OnValueChangedCallback != null)
			{
				OnValueChangedCallback(_setupSlotIdx, unitId, val);
			}
		});
		_confirmButton.onClick += delegate
		{
			int unitId = GetUnitId(CurrentUnitIdIndex);
			if (OnDismissedCallback != null)
			{
				OnDismissedCallback(Action.CONFIRMED, _setupSlotIdx, unitId, _numberInput.CurrentValue);
			}
		};
		_cancelButton.onClick += delegate
		{
			int unitId = GetUnitId(CurrentUnitIdIndex);
			if (OnDismissedCallback != null)
			{
				OnDismissedCallback(Action.CANCELLED, _setupSlotIdx, unitId, _numberInput.CurrentValue);
			}
		};
	}

	/// <summary>
	/// Maps each texture slot to the index it shows: the slot whose phase lands at 0.5 gets
	/// startUnitId, 0.8333 the next index and 0.1667 the previous. Start 2 gives [1, 2, 3], and
	/// start 1 gives [1, 2, 0] with index 0 blank.
	/// </summary>
	private int CalcIndex(int widgetIndex, int startUnitId)
	{
		int result = -1;
		switch ((startUnitId - 1) % 3)
		{
		case 1:
		{
			int[] array3 = new int[3]
			{
				startUnitId - 1,
				startUnitId,
				startUnitId + 1
			};
			result = array3[widgetIndex];
			break;
		}
		case 2:
		{
			int[] array2 = new int[3]
			{
				startUnitId + 1,
				startUnitId - 1,
				startUnitId
			};
			result = array2[widgetIndex];
			break;
		}
		default:
		{
			int[] array = new int[3]
			{
				startUnitId,
				startUnitId + 1,
				startUnitId - 1
			};
			result = array[widgetIndex];
			break;
		}
		}
		return result;
	}

	private void Init()
	{
		_confirmButton.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
		if (_statsView.activeInHierarchy)
		{
			_normalView.SetActive(true);
			_statsView.SetActive(false);
		}
		float num = 0f;
		int num2 = 1;
		int num3 = 0;
		// 1-based position of the slot's current unit. If that unit is absent, FindIndex gives -1,
		// which becomes 0 and then 1.
		num2 = 1 + _reserveTroops.FindIndex((UnitInfo obj) => _setupUnitId == obj.Id);
		if (num2 <= 0)
		{
			num2 = 1;
		}
		int num4 = num2;
		progress = (gotoProgress = 0.83333f - (float)num2 / 3f);
		UITexture[] array = textures;
		foreach (UITexture uITexture in array)
		{
			num2 = CalcIndex(num3, num4);
			SetTextureTroopImage(uITexture, num2);
			_widgetInfo[num3] = new TroopWidgetInfo
			{
				unitId = num2,
				offset = num,
				lastProgress = Mathf.Repeat(progress + num, 1f)
			};
			num += 1f / 3f;
			num3++;
		}
		prevUnitIdIndex = num4 - 1;
		nextUnitIdIndex = num4 + 1;
		_curTroopCount = _setupTroopCount;
		if (GetUnitId(CurrentUnitIdIndex) == _setupUnitId)
		{
			OnUnitSelectionChanged(_setupUnitId);
		}
	}

	private void ClampDiff(ref Vector3 diff)
	{
		float limit = 10f;
		if (diff.x > limit)
		{
			diff.x = limit;
		}
		if (diff.x < 0f - limit)
		{
			diff.x = 0f - limit;
		}
	}

	private void Update()
	{
		if (!_initDone)
		{
			return;
		}
		Vector3 localPosition = _dragPanel.transform.localPosition;
		Vector3 diff = localPosition - _oldDragPosition;
		_oldDragPosition = localPosition;
		// Each animation is sampled at progress plus offset and then disabled, so the pose follows
		// progress rather than playing over time.
		for (int i = 0; i < 3; i++)
		{
			UITexture obj = textures[i];
			AnimationState animationState = obj.gameObject.animation["ModifySlotAnimation"];
			animationState.enabled = true;
			animationState.normalizedTime = progress + _widgetInfo[i].offset;
			obj.gameObject.animation.Sample();
			animationState.enabled = false;
			float num = Mathf.Repeat(progress + _widgetInfo[i].offset, 1f);
			// A drop of more than half a loop means this texture wrapped from end to start as
			// progress rose, so it now shows the index before the trio. The next check handles the
			// opposite wrap.
			if ((double)_widgetInfo[i].lastProgress > (double)num + 0.5)
			{
				nextUnitIdIndex--;
				prevUnitIdIndex--;
				_widgetInfo[i].unitId = prevUnitIdIndex;
				SetTextureTroopImage(obj, _widgetInfo[i].unitId);
			}
			if (_widgetInfo[i].lastProgress + 0.5f < num)
			{
				nextUnitIdIndex++;
				prevUnitIdIndex++;
				_widgetInfo[i].unitId = nextUnitIdIndex;
				SetTextureTroopImage(obj, _widgetInfo[i].unitId);
			}
			_widgetInfo[i].lastProgress = num;
		}
		// The index comes from 3 - 3·progress truncated: 0.5 → 1.5 → 1 and 0.1667 → 2.5 → 2. Each
		// unit therefore owns the third of phase centred on its position.
		float num2 = (0f - progress) * 3f + 3f;
		CurrentUnitIdIndex = (int)num2;
		// Limits a frame's drag to 10 units, so progress moves at most 0.1 per frame.
		ClampDiff(ref diff);
		if (diff.sqrMagnitude > float.Epsilon)
		{
			progress += diff.x * 0.01f;
			// Keeps progress between the last unit's position and the first's. gotoProgress
			// follows the selected index so that releasing the drag snaps there.
			progress = Mathf.Clamp(progress, 0.83333f - GetReserveSize() / 3f, 0.5f);
			gotoProgress = 0.83333f - (float)CurrentUnitIdIndex / 3f;
		}
		else
		{
			progress = NGUIMath.SpringLerp(progress, gotoProgress, 6f, Time.deltaTime);
		}
	}

	private void ChangeTroopTypeIcon(UnitSpec.UnitType type)
	{
		_troopType.gameObject.SetActive(true);
		type = ((type == UnitSpec.UnitType.CANNON || type == UnitSpec.UnitType.SNIPER) ? UnitSpec.UnitType.INFANTRY : type);
		Belvevik.Shared.Utility.Utilities.ChangeSprite(_troopType, string.Format(NameInfoWidget.UNIT_TYPE_ICON_PREFIX, type.ToString().ToLower()));
		if (_troopType.atlas.GetSprite(_troopType.spriteName) != null)
		{
			_troopType.width = Mathf.CeilToInt(_troopType.atlas.GetSprite(_troopType.spriteName).outer.width);
			_troopType.height = Mathf.CeilToInt(_troopType.atlas.GetSprite(_troopType.spriteName).outer.height);
		}
		else
		{
			// If the type's sprite is missing from the atlas, this falls back to the infantry icon
			// and sizes it only if that sprite exists.
			_troopType.spriteName = string.Format(NameInfoWidget.UNIT_TYPE_ICON_PREFIX, UnitSpec.UnitType.INFANTRY.ToString().ToLower());
			if (_troopType.atlas.GetSprite(_troopType.spriteName) != null)
			{
				_troopType.width = Mathf.CeilToInt(_troopType.atlas.GetSprite(_troopType.spriteName).outer.width);
				_troopType.height = Mathf.CeilToInt(_troopType.atlas.GetSprite(_troopType.spriteName).outer.height);
			}
		}
	}

	private void OnUnitSelectionChanged(int unitId)
	{
		_troopName.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + unitId);
		if (MilitaryService.GetUnitSpec(unitId) == null || unitId < 0)
		{
			return;
		}
		ChangeTroopTypeIcon(MilitaryService.GetUnitSpec(unitId).EnumType);
		int pointsPerUnit = (unitId != 0) ? MilitaryService.GetUnitSpec(unitId).ArmyPoints : 1000000;
		int reserveCount = GetReserveCount(unitId);
		// The maximum is free points divided by points per unit, capped by the reserve: 80 points
		// at 20 each with 3 in reserve gives 3.
		int maxCount = Mathf.Min(GetArmySizeAvailable() / pointsPerUnit, reserveCount);
		// The count starts from the previous army size converted to this unit, e.g. 60 points at
		// 20 each gives 3, and is then capped at the maximum.
		int count = _lastUnitArmySize / pointsPerUnit;
		count = Mathf.Min(count, maxCount);
		_strongVs.SetTroopData(unitId);
		_statsInfo.SetAllTroops(MilitaryService.GetUnitSpec(unitId).BattleStats);
		CommanderLevel requiredLevel = CommanderService.GetRequiredLevelToCommandTroop(unitId);
		// No commander requirement counts as level 0.
		int id = requiredLevel != null ? requiredLevel.Id : 0;
		// A required commander level above the player's, or a unit costing more than all free
		// points, zeroes both the count and the maximum and shows a red message.
		if (id > _setupCommanderLevel)
		{
			_infoLabel.text = string.Format(L10NUtils.Localize("modify_slot_commander_error"), id);
			_infoLabel.color = Belvevik.Shared.Utility.Utilities.KOTR_Red_Color;
			count = 0;
			maxCount = 0;
		}
		else if (pointsPerUnit > GetArmySizeAvailable())
		{
			_infoLabel.text = L10NUtils.Localize("modify_slot_room_error");
			_infoLabel.color = Belvevik.Shared.Utility.Utilities.KOTR_Red_Color;
			count = 0;
			maxCount = 0;
		}
		else
		{
			_infoLabel.text = L10NUtils.Localize("modify_slot_add_troop_to_slot");
			_infoLabel.color = Color.white;
		}
		if (count > 0)
		{
			_lastUnitArmySize = pointsPerUnit * count;
		}
		_numberInput.Setup(count, maxCount, maxCount);
		_numberInput.EnableInteraction(true);
		_curTroopCount = count;
		SetReserveLabel(unitId);
		SlotHasChanged = (unitId != _setupUnitId || count != _setupTroopCount);
		if (OnValueChangedCallback != null)
		{
			OnValueChangedCallback(_setupSlotIdx, GetUnitId(CurrentUnitIdIndex), count);
		}
	}
}
