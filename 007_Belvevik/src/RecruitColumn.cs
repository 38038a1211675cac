/*
 * Drives one troop column of the military screen. It shows a unit's portrait, stats,
 * strong-against info, cost and commander requirement, and lets the player pick an amount to
 * recruit or see assigned and reserve counts. Init must run first, because it instantiates the
 * child widgets that SetData, the callbacks and NotifyNetworkActivityComplete use. SetData then
 * takes a RecruitColumnData, picks the troop button state and sizes the number input from current
 * resources. CurrentMode and the stats flag together decide, through UpdateMode, which groups are
 * active, and a recruit click passes the unit id and chosen amount to the delegate from the data.
 */
using UnityEngine;

using System;
using Belvevik.Kotr.Events;

using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

using Resources = Belvevik.Kotr.Model.Resources;

public class RecruitColumn : MonoBehaviour, IDigitScrollWidget
{
	/// <summary>
	/// Every SetData overwrites this with the spec's id, and the recruit click reports whatever
	/// value it holds at click time.
	/// </summary>
	public int UnitId = -6;
	
	[SerializeField] private PrefabInstantiator _troopStats;
	[SerializeField] private PrefabInstantiator _strongVsWidget;
	[SerializeField] private PrefabInstantiator _titleWidget;
	
	[SerializeField] private PrefabInstantiator _troopButton;
	
	[SerializeField] private PrefabInstantiator _numberInputWidget;
	
	[SerializeField] private PrefabInstantiator _costWidget;
	
	[SerializeField] private PrefabInstantiator _recruitRequiresCommanderWidget;
	
	[SerializeField] private PrefabInstantiator _assignReserveHolder;
	[SerializeField] private PrefabInstantiator _assignRequiresCommanderHolder;

	[SerializeField] private UITexture _troopImage;

	[SerializeField] private GameObject _lwrAssignGroup;
	[SerializeField] private GameObject _lwrRecruitGroup;

	[SerializeField] private GameObject _uprNormalView;
	[SerializeField] private GameObject _uprNormalRecruitView;
	[SerializeField] private GameObject _uprStatsView;

	[SerializeField] private UIForwardEvents _normalInfoClick;
	[SerializeField] private UIForwardEvents _statsInfoClick;

	[SerializeField] private Shader _normalShader;
	[SerializeField] private Shader _lockedShader;

	private StrongVsWidget				_strongVs;
	private StatsInfo					_statsInfo;
	private NameInfoWidget				_nameInfoWidget;
	
	private TroopStateButton			_troopStateButton;
	
	private NumberInput					_numberInput;
	
	private ResourcesWidget				_cost;
	
	private RequiresCommanderLevelWidget _requireCommander;

	private bool _statsEnabled = false;

	private TroopAssignReserveWidget _assignReserveWidget;
	private RequiresCommanderLevelWidget _assignRequireCommander;

	/// <summary>
	/// Last data given to SetData; SetTroopAtlas reuses it to redraw, and the info button opens a
	/// popup only once it is set.
	/// </summary>
	private RecruitColumnData _troopData;

	private Resources _resources;
	
	private UnitSpec _unitSpec;

	private OnRecruitClick _onRecruitClick;

	private TutorialStateHandlerNumberInput _numberTutorialHandler;

	private BaseTutorialStateHandler _recruitTutorialHandler;
	
	private Mode _mode;
	
	private int _index = -1;

	/// <summary>
	/// The portrait shows only when an atlas is given; with null both textures are cleared and the
	/// texture is disabled. If data is already set, the atlas is stored in it and SetData runs
	/// again, so the shader, sprite rect and scale match the new atlas.
	/// </summary>
	public void SetTroopAtlas(UIAtlas troopAtlas)
	{
		_troopImage.enabled = (troopAtlas != null);
		_troopImage.mainTexture = (troopAtlas != null) ? troopAtlas.spriteMaterial.mainTexture : null;
		_troopImage.alphaTexture = (troopAtlas != null) ? troopAtlas.spriteMaterial.GetTexture("_AlphaTex") : null;

		if(_troopData != null)
		{
			_troopData.TroopAtlas = troopAtlas;
			SetData(_troopData);
		}
	}
	
	public Mode CurrentMode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
			UpdateMode();
		}
	}
	
	/// <summary>
	/// The lower groups follow the mode and the upper views follow the stats flag. With stats on,
	/// only the stats view shows; with stats off, the normal view shows, plus the recruit view in
	/// RECRUIT mode. For example, ASSIGNMENT with stats off activates only the assign group and the
	/// normal view.
	/// </summary>
	private void UpdateMode()
	{
		_lwrAssignGroup.SetActive(_mode == Mode.ASSIGNMENT);
		_lwrRecruitGroup.SetActive(_mode == Mode.RECRUIT);
		_uprNormalView.SetActive(!_statsEnabled);
		_uprNormalRecruitView.SetActive(!_statsEnabled && _mode == Mode.RECRUIT);
		_uprStatsView.SetActive(_statsEnabled);
	}
	
	/// <summary>
	/// Re-enables the recruit widget after a request finishes and reprices the column from the
	/// input's current value, as SetCosts does: 3 units at 40 silver each show 120 silver.
	/// </summary>
	public void NotifyNetworkActivityComplete()
	{
		try
		{
			_troopStateButton.GetRecruitWidget().NotifyNetworkActivityComplete();
		
			if(_unitSpec != null)
			{
				var costs = new ResourceBundle(_numberInput.CurrentValue * _unitSpec.SilverCost, 
											   _numberInput.CurrentValue * _unitSpec.FoodCost, 
											   0, 
											   _numberInput.CurrentValue * _unitSpec.TimberCost,
											   _numberInput.CurrentValue * _unitSpec.OreCost, 
											   0);
			
				// Here enabled is this component's own Behaviour.enabled flag, not a parameter.
				_cost.SetState(enabled);
				_cost.UpdateCanAfford(_resources);
				_cost.SetCosts(costs);
			}
		}
		catch(Exception e)
		{
			// just protect against some actions that deactivated this widgets root.
		}
	}
	
    /// <summary>
    /// Instantiates the child widgets and wires their callbacks; it must run once before SetData.
    /// It ends by setting RECRUIT mode, so the recruit groups show by default.
    /// </summary>
    public void Init()
    {
		_strongVs = _strongVsWidget.InstantiatePrefab<StrongVsWidget>();
		
		_statsInfo =_troopStats.InstantiatePrefab<StatsInfo>();
		_statsInfo.ShowSize = true;
		_nameInfoWidget = _titleWidget.InstantiatePrefab<NameInfoWidget>();
		
		_troopStateButton = _troopButton.InstantiatePrefab<TroopStateButton>();
		
		_numberInput = _numberInputWidget.InstantiatePrefab<NumberInput>();
		
		_cost = _costWidget.InstantiatePrefab<ResourcesWidget>();
		
		_requireCommander = _recruitRequiresCommanderWidget.InstantiatePrefab<RequiresCommanderLevelWidget>();
		
		_troopStateButton.GetRecruitWidget().SetButtonText(L10NUtils.Localize("military_screen_recruit"));
		
		// The handler does nothing until SetData has supplied a delegate, and it reads UnitId and
		// the input value only when clicked.
		_troopStateButton.GetRecruitWidget().GetEventListener().onClick += delegate(GameObject go) 
		{
		    if (_onRecruitClick != null)
		    {
		        _onRecruitClick(UnitId, _numberInput.CurrentValue);
		    }
		};
		
		// Both forwarders target the same info button, so a click in the normal view and one in
		// the stats view open the same popup.
		_normalInfoClick.target = _nameInfoWidget.InfoButtonListener.gameObject;
		_statsInfoClick.target = _nameInfoWidget.InfoButtonListener.gameObject;
		_nameInfoWidget.InfoButtonListener.onClick += delegate(GameObject go) 
		{
			if(_troopData != null)
			{
				var data = new Belvevik.StateManager.Client.ControllerData();
				data.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
				data.Animated = true;
				// The popup receives the unit spec and whether the unit is unlocked.
				GameObject TroopInfoPopup = ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", data, "TroopInfoPopup", _unitSpec, _troopData.UnitInfo.Unlocked);
				ClientSingleton.Instance.UIStateManager.ShowUI(TroopInfoPopup);   
			}
		};
		
		// Each change reprices the column and sets the time to RecruitmentTime times the amount,
		// so 30 per unit and 4 units give 120. It relies on _unitSpec, which only SetData assigns.
		_numberInput.AddValueChangedCallback(delegate(int val) 
		{
			SetCosts(val, true);
			_troopStateButton.GetRecruitWidget().SetTimeRemaining(_unitSpec.RecruitmentTime * val);
		});
		
		// The tutorial handlers get their field names here, but AdditionalInfo and ReadyToRegister
		// are set only in SetData, once the unit is known.
		_numberTutorialHandler = _numberInput.TutorialHandler;
		_numberTutorialHandler.FieldName = "tut_recruit_number";
		
		_recruitTutorialHandler = _troopStateButton.GetRecruitWidget().TutorialHandler;
		_recruitTutorialHandler.FieldName = "tut_recruit_recruit_button";
		
		_assignReserveWidget = _assignReserveHolder.InstantiatePrefab<TroopAssignReserveWidget>();
		
		_assignRequireCommander = _assignRequiresCommanderHolder.InstantiatePrefab<RequiresCommanderLevelWidget>();
		
		CurrentMode = Mode.RECRUIT;
    }
	
	public void ToggleStatsView(bool enabled)
	{
		_statsEnabled = enabled;
		
		UpdateMode();
	}
	
	/// <summary>
	/// Expects a RecruitColumnData; any other type throws on the cast. UnitSpec, UnitInfo and
	/// ShowStats are read without null checks.
	/// </summary>
	public void SetData(object data)
	{
		_troopData = (RecruitColumnData)data;
		_onRecruitClick = _troopData.OnRecruitClick;

		_resources = _troopData.Resources;
		
		_unitSpec = _troopData.UnitSpec;
		UnitId = _unitSpec.Id;
		
		ToggleStatsView(_troopData.ShowStats.isChecked);
		
		_strongVs.SetTroopData(_unitSpec.Id);
		
		_statsInfo.SetAllTroops(_unitSpec.BattleStats);
		
		_nameInfoWidget.Init(L10NUtils.Localize("unit_TRINITY_UNIT_short_" + _troopData.UnitSpec.Id), _troopData.UnitSpec.EnumType);
		
		// Only these two states are chosen here; QUEUE_FULL and CANT_AFFORD replace RECRUIT
		// further down.
		_troopStateButton.TroopMode = _troopData.UnitInfo.Unlocked ? TroopStateButton.Mode.RECRUIT : TroopStateButton.Mode.REQUIRES_BUILDING;
		
		_requireCommander.SetRequiredCommanderLevel(_troopData.RequiredCommanderLevel);
		_assignRequireCommander.SetRequiredCommanderLevel(_troopData.RequiredCommanderLevel);
		
		_assignReserveWidget.Init(_troopData.assignedCount, _troopData.reserveCount);
		
		// Without an atlas, the portrait keeps its previous texture and shader. Locked units get
		// the locked shader.
		if(_troopData.TroopAtlas != null)
		{
			_troopImage.shader = _troopData.UnitInfo.Unlocked ? _normalShader : _lockedShader;
			_troopImage.mainTexture = _troopData.TroopAtlas.spriteMaterial.mainTexture;
			_troopImage.alphaTexture = _troopData.TroopAtlas.spriteMaterial.GetTexture("_AlphaTex");
			
			string spriteName = "troop_bust_"+UnitId;
			var sprite = _troopData.TroopAtlas.GetSprite(spriteName);
			
			if (sprite != null)
			{
				// The scale is the sprite's outer rect size times the atlas texture size, so 0.25
				// of a 1024-wide texture gives a width of 256.
				_troopImage.uvRect = sprite.outer;
				_troopImage.transform.localScale = new Vector3(sprite.outer.width * _troopData.TroopAtlas.texture.width, 
			                                    			   sprite.outer.height * _troopData.TroopAtlas.texture.height, 1);
			}
		}
		
		_cost.SetFlags(true, true, false, true, true);
				
		// TroopMode is only ever RECRUIT or REQUIRES_BUILDING (locked) at this point, so this check decides between
		// the branch below and the locked branch.
		if(_troopStateButton.TroopMode != TroopStateButton.Mode.REQUIRES_BUILDING)
		{
			// With no free queue slot, the button shows queue full, and the view-queues button is
			// marked collectable when any slot can be collected.
			if (_troopStateButton.TroopMode == TroopStateButton.Mode.RECRUIT && _troopData.freeSlotsCount <= 0)
			{
				_troopStateButton.TroopMode = TroopStateButton.Mode.QUEUE_FULL;
				_troopStateButton.GetViewQueuesButton().CanCollect = _troopData.collectSlotsCount > 0;
			}
			else
			{
				// When a required resource is short, for example 100 silver against a cost of 120,
				// this is 0 and the can't-afford branch runs.
				int canRecruit = GetMaxRecruitable(_unitSpec, _resources);
	
				if (canRecruit > 0)
				{
					_numberInput.EnableInteraction(true);
					int currentMax = _numberInput.GetMaxValue();
					// A value of 0 or less becomes 1, and the result is capped at what can be
					// afforded: with canRecruit 4, a value of 7 becomes 4.
					int requestedValue = _numberInput.CurrentValue <= 0 ? 1 : _numberInput.CurrentValue;
					
					requestedValue = Mathf.Min(canRecruit, requestedValue);
					// The input is reconfigured only when the affordable maximum changed.
					// Otherwise it keeps its own value, and only the costs use the clamped amount.
					if (currentMax != canRecruit)
					{
						_numberInput.Setup(requestedValue, canRecruit, canRecruit, 1);
					}
	
					SetCosts(requestedValue, true);
	
					_troopStateButton.GetRecruitWidget().SetEnabled(true);
				}
				else
				{
					// The cost of a single unit is shown, and the input is fixed at 1 and
					// disabled.
					SetCosts(1, true);
					_numberInput.Setup(1, 0, 1, 1);
					_numberInput.EnableInteraction(false);
					_troopStateButton.TroopMode = TroopStateButton.Mode.CANT_AFFORD;
				}
					
				// The time uses the input's current value after any Setup above.
				_troopStateButton.GetRecruitWidget().SetTimeRemaining(_unitSpec.RecruitmentTime * _numberInput.CurrentValue);
			}
		}
		else
		{
			// For a locked unit, the cost of one unit is shown with the disabled state, recruiting
			// is off, and the requirement widget names the building.
			SetCosts(1, false);
			_numberInput.Setup(1, 0, 1, 1);
			_numberInput.EnableInteraction(false);
			_troopStateButton.GetRecruitWidget().SetEnabled(false);
			
			_troopStateButton.GetRequirementWidget().SetData(_troopData.RequiredBuildingName, _troopData.RequiredBuildingId);
		}
		
		// AdditionalInfo is set before ReadyToRegister, so each handler knows its unit when it
		// becomes ready.
		_numberTutorialHandler.AdditionalInfo = UnitId;
		_numberTutorialHandler.ReadyToRegister = true;
		
		_recruitTutorialHandler.AdditionalInfo = UnitId;
		_recruitTutorialHandler.ReadyToRegister = true;
	}
	
	/// <summary>
	/// Takes the new resources from the given data and reapplies the stats toggle. Costs, limits
	/// and the button state stay as SetData left them.
	/// </summary>
	public void UpdateData(object data)
	{
		RecruitColumnData troopData = (RecruitColumnData)data;
		
		_resources = troopData.Resources;
			
		ToggleStatsView(_troopData.ShowStats != null && _troopData.ShowStats.isChecked);
	}
	
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }
	
	/// <summary>
	/// For each resource with a positive cost, divides the stock by the cost, takes the smallest
	/// ratio and truncates it: 500 silver at 120 gives 4.17 and 300 food at 50 gives 6, so the
	/// result is 4. Resources with zero cost stay infinite and do not limit the result. If every
	/// cost is zero, the minimum is infinite and 1000 is returned.
	/// </summary>
	private int GetMaxRecruitable(UnitSpec unitSpec, Resources currentResources)
	{
	    double foodRec = double.PositiveInfinity;
	    double timberRec = double.PositiveInfinity;
	    double silverRec = double.PositiveInfinity;
	    double oreRec = double.PositiveInfinity;
	    if(unitSpec.SilverCost > 0)
	    {
	        silverRec = (double) currentResources.Silver / (double) unitSpec.SilverCost;
	    }
		
		if(unitSpec.TimberCost > 0)
		{
		    timberRec = (double) currentResources.Timber / (double) unitSpec.TimberCost;	
		}
		
		if(unitSpec.FoodCost > 0)
		{
		    foodRec = (double) currentResources.Food / (double) unitSpec.FoodCost;	
		}

		if(unitSpec.OreCost > 0)
		{
		    oreRec =(double) currentResources.Ore / (double) unitSpec.OreCost;
		}
		
		double ret = Math.Min(silverRec, Math.Min(timberRec, Math.Min(foodRec, oreRec)));
		return double.IsInfinity(ret) ? 1000 : (int)ret;
	}
	
	/// <summary>
	/// Multiplies each unit cost by the amount, so 5 units at 20 ore give 100 ore; the third and
	/// sixth bundle slots are always zero. UpdateCanAfford uses the stored _resources, so they must
	/// be current before this runs.
	/// </summary>
	private void SetCosts(int amount, bool enabled)
	{
		var costs = new ResourceBundle(amount * _unitSpec.SilverCost, 
									   amount * _unitSpec.FoodCost, 
									   0, 
									   amount * _unitSpec.TimberCost,
									   amount * _unitSpec.OreCost, 
									   0);
		_cost.SetState(enabled);
		_cost.UpdateCanAfford(_resources);
		_cost.SetCosts(costs);
	}

	/// <summary>
	/// Drops the textures and hides the portrait; the stored data still keeps its atlas reference.
	/// </summary>
	public void ClearAtlasRefs()
	{
		_troopImage.mainTexture = null;
		_troopImage.alphaTexture = null;
		_troopImage.enabled = false;
	}

	public delegate void OnRecruitClick(int unitId, int amount);
	public enum Mode
	{
		RECRUIT,
		ASSIGNMENT
	}

	/// <summary>
	/// Everything SetData needs for one unit. The panel builds one of these per unit and gives them
	/// all the same Resources and ShowStats objects.
	/// </summary>
	public class RecruitColumnData
	{
		public UnitSpec UnitSpec;
		
		public UnitInfo UnitInfo;
		
		public Resources Resources;
		
		public string RequiredBuildingName;
		public string RequiredBuildingId;
		
		public int RequiredCommanderLevel;
		
		public int RemainingTroopCap;
		public bool TroopCapReached;
		
		public UIAtlas TroopAtlas;
		
		public OnRecruitClick OnRecruitClick;
		
		/// <summary>
		/// The panel's stats toggle; only its isChecked state is read here.
		/// </summary>
		public RadioButton ShowStats;
		
		public int assignedCount;
		public int reserveCount;
		
		/// <summary>
		/// A value of zero or less switches an unlocked troop to queue full.
		/// </summary>
		public int freeSlotsCount;
		public int collectSlotsCount;
	}
}
