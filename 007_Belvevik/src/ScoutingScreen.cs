/*
 * Screen for scouting another kingdom, run through IUIManaged callbacks and a
 * ScoutingScreenMediator. InitUIFromCache takes the target's id, its name and an optional
 * ScoutReportData, creates the cost widget and mediator once, and sets ViewingReportFromList.
 * ShowUI then either asks the mediator for a full refresh or only updates the scout cost, and
 * plays the show tween. Button clicks are passed to the mediator, and public methods such as
 * UpdateCanAffordScout, ScoutInfoUpdated and ShowOpponentOnWorldMap update the view.
 * ReturnUIToCache releases the atlas and the mediator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Api;

public class ScoutingScreen : MediatedUi, IUIManaged
{
    public static readonly string RES_ID = "ScoutingScreen";

    [SerializeField] private UIImageButton _closeButton;
    [SerializeField] private TweenGroup _showHideGroup;
    [SerializeField] private SigilSpriteController _sigilController;
    [SerializeField] private UIEventListener _scoutButtonEventListener;
    [SerializeField] private UIEventListener _viewOnMapButton;
    /// <summary>
    /// ScoutInfoUpdated reads five entries by index, matching each to _districtIds in the same
    /// position.
    /// </summary>
    [SerializeField] private List<ScoutedDistrictUI> _scoutedDisticts;
    [SerializeField] private GameObject _scoutReport;
    [SerializeField] private UILabel _targetKingdomName;
    [SerializeField] private UILabel _lastScoutLabel;
    [SerializeField] private UILabel _spottedLabel;
    [SerializeField] private UILabel _alertedChanceLabel;
    [SerializeField] private UILabel _scoutButtonLabel;
    [SerializeField] private GameObject _targetLevelBG;
    [SerializeField] private UILabel _targetLevelLabel;
    [SerializeField] private ProvinceMapButton _mapButton;
    [SerializeField] private GameObject _sendScoutGroup;
    [SerializeField] private GameObject _scoutCostHolder;
    [SerializeField] private UINetworkImageButton _sendScoutButton;
    
    public bool ViewingReportFromList = false;
    
    private ResourcesWidget _sendScoutResourceCost;
    
    /// <summary>
    /// This order sets which report district fills which panel: timber, stone, ore, food, then the
    /// keep.
    /// </summary>
    private List<string> _districtIds = new List<string>()
    {  
        Utilities.DISTRICT_TIMBER_PRODUCTION,
        Utilities.DISTRICT_STONE_PRODUCTION,
        Utilities.DISTRICT_ORE_PRODUCTION,
        Utilities.DISTRICT_FOOD_PRODUCTION,
        Utilities.DISTRICT_KEEP
    };

    private UIAtlas _atlas;

    private IUIStateManager _stateManager;

    protected override void Awake()
    {
        base.Awake();
        // Removing each handler before adding it keeps at most one subscription per listener, even
        // if this setup runs again.
        _scoutButtonEventListener.onClick -= SendScout;
        _scoutButtonEventListener.onClick += SendScout;
        _viewOnMapButton.onClick -= OnViewOnMapClick;
        _viewOnMapButton.onClick += OnViewOnMapClick;
        _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_closeButton.gameObject).onClick -= OnCloseClick;
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
    }

    protected void OnCloseClick(GameObject go)
    {
        Close();
    }

    public void Close()
    {   
        _stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Sends the current TargetKingdomId to the mediator, which must be a ScoutingScreenMediator
    /// for the cast to succeed.
    /// </summary>
    private void SendScout(GameObject scoutButton)
    {
        ((ScoutingScreenMediator)_mediator).SendScout(TargetKingdomId);
    }

    /// <summary>
    /// Ends the button's network-activity state and leaves it disabled.
    /// </summary>
    public void SendScoutComplete()
    {
        _sendScoutButton.OnNetworkActivityComplete();
        _sendScoutButton.SetState(UINetworkImageButton.State.kDisabled);
    }

    public void UpdateCanAffordScout(int silverCost, Belvevik.Kotr.Model.Resources kingdomResources, int chanceOfSpot)
    {
        _alertedChanceLabel.text = string.Format(L10NUtils.Localize("scout_spot_chance"), L10NUtils.LocalizeNumber(chanceOfSpot));
        
        // silverCost is passed as the first of six amounts, and the other five are 0.
        ResourceBundle c = new ResourceBundle(silverCost, 0, 0, 0, 0, 0);
        _sendScoutResourceCost.SetCosts(c, false);

        // The button state follows the widget's affordability answer: disabled when the cost
        // cannot be met and normal otherwise, with pending network activity cleared in both cases.
        bool canAfford = _sendScoutResourceCost.UpdateCanAfford(kingdomResources);
        if (!canAfford)
        {
            _sendScoutButton.OnNetworkActivityComplete();
            _sendScoutButton.ForceState(UINetworkImageButton.State.kDisabled);
        }else{
            _sendScoutButton.OnNetworkActivityComplete();
            _sendScoutButton.ForceState(UINetworkImageButton.State.kNormal);
        }
    }

    private void OnViewOnMapClick(GameObject go)
    {
        ((ScoutingScreenMediator)_mediator).RequestOpponentLocation(TargetKingdomId);
    }

    /// <summary>
    /// Hides every stacked panel, then waits one frame at a time until the state manager reports no
    /// overlays, and only then centres the map. The do-while always yields at least once, so the
    /// hides get a frame before the overlay count is checked.
    /// </summary>
    IEnumerator ShowOpponentOnWorldMapImpl(MapPoint oppLocation)
    {
        List<string> ids = _stateManager.GetStackPanelIds();
        foreach(string id in ids)
        {
            _stateManager.HideUI(_stateManager.GetFromStack(id));
        }
        do
        {
            yield return null;
        }while(_stateManager.GetUIOverlayCount() > 0);
        ClientSingleton.ShowMapPoint(oppLocation);
    }

    public void ShowOpponentOnWorldMap(MapPoint oppLocation)
    {

        // The coroutine runs on ClientSingleton's instance, so the wait does not depend on this
        // screen's GameObject staying active.
        ClientSingleton.Instance.StartCoroutine (ShowOpponentOnWorldMapImpl(oppLocation));
    }

    public void ScoutInfoUpdated(ScoutReportData report)
    {
        // A null report means there is no scout yet: the report block is hidden and the button
        // offers a first scout.
        if (report == null)
        {
            _scoutReport.SetActive(false);
            _scoutButtonLabel.text = L10NUtils.Localize("scouting_scout_button");
        }
        else
        {
            // The level badge is shown only for a level above 0.
            if (report.PlayerLevel > 0)
            {
                _targetLevelBG.SetActive(true);
                _targetLevelLabel.gameObject.SetActive(true);
                _targetLevelLabel.text = L10NUtils.LocalizeNumber(report.PlayerLevel);
            }
            else
            {
                _targetLevelBG.SetActive(false);
                _targetLevelLabel.gameObject.SetActive(false);
            }
            
            // Marks this report as viewed in PlayerPrefs under a key built from its scout time;
            // for example, a time of 1234 writes the key SR_1234. Save writes the change to disk
            // at once.
            PlayerPrefs.SetString("SR_" + report.ScoutTime, "viewed");
            PlayerPrefs.Save();

            _scoutButtonLabel.text = L10NUtils.Localize("scouting_rescout_button");
            _lastScoutLabel.text = string.Format(L10NUtils.Localize("last_scout"), L10NUtils.LocalizeTimestamp(report.ScoutTime));

            _spottedLabel.text = report.Spotted ? L10NUtils.Localize("scout_spotted") : L10NUtils.Localize("scout_not_spotted");
            // The report's districts are looked up by the ids in _districtIds order, so both lists
            // need at least five entries.
            _scoutedDisticts[0].Populate(report.GetDistrictScoutInfo(_districtIds[0]));
            _scoutedDisticts[1].Populate(report.GetDistrictScoutInfo(_districtIds[1]));
            _scoutedDisticts[2].Populate(report.GetDistrictScoutInfo(_districtIds[2]));
            _scoutedDisticts[3].Populate(report.GetDistrictScoutInfo(_districtIds[3]));
            _scoutedDisticts[4].Populate(report.GetDistrictScoutInfo(_districtIds[4]));
            _scoutReport.SetActive(true);

            // The map button stays hidden until KingdomInfoService returns the target's info, and
            // is then shown with the target's position.
            _mapButton.gameObject.SetActive(false);
            KingdomInfoService.Request(report.TargetId,(string userId, KingdomInfo oppInfo) => {
                _mapButton.gameObject.SetActive(true);
                _mapButton.SetCoordinates(oppInfo.Position);
            }, false);
        }
    }

    public void SetTarget(string kingdomId, string kingdomName)
    {
        _sigilController.SetupSigilOwner(kingdomId, kingdomName, true);

        // SendScout and OnViewOnMapClick read this id later.
        TargetKingdomId = kingdomId;
        TargetKingdomName = kingdomName;

        _targetKingdomName.text = TargetKingdomName;
    }

    [HideInInspector]
    public string TargetKingdomId;
    [HideInInspector]
    public string TargetKingdomName;


    /// <summary>
    /// args[0] is the target kingdom id and args[1] its name, both cast to string. If args[2] is
    /// present it is cast to ScoutReportData, and the screen is marked as viewing a stored report.
    /// With fewer than two args an error is logged and the method returns right after loading the
    /// atlas, so the cost widget and mediator are not created.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        // The atlas is loaded on every init and released in ReturnUIToCache.
        _atlas = TextureManager.LoadUIAtlas("ngui_atlases/battle_report_atlas");
        foreach (ScoutedDistrictUI scoutedDistrict in _scoutedDisticts)
        {
            scoutedDistrict.SetCommanderAtlas(_atlas);
        }

        if (args.Length < 2)
        {
            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("InitUIFromCache for ScoutingScreen requires all the args describing the target Kingdom to open"));
            return;
        }

        // The cost widget is created on the first complete init and reused after that.
        if (_sendScoutResourceCost == null)
        {
            _sendScoutResourceCost = Utilities.InstantiatePrefab("ResourcesWidget", _scoutCostHolder, true).GetComponent<ResourcesWidget>();
            _sendScoutResourceCost.SetFlags(true, false, false, false, false);
            _sendScoutResourceCost.SetTitleActive(false);
        }

        string kingdomId = (string)args[0];
        string kingdomName = (string)args[1];
        _scoutReport.SetActive(false);
        SetTarget(kingdomId, kingdomName);
        if(args.Length > 2)
        {
            ViewingReportFromList = true;
            ScoutReportData report = (ScoutReportData)args[2];
            ScoutInfoUpdated(report);
        }else{
            ViewingReportFromList = false;
            _scoutButtonLabel.text = L10NUtils.Localize("scouting_scout_button");
        }
            
        // The mediator is created on the first complete init only, and its one-second update
        // interval is set at the same time.
        if(_mediator == null)
        {
            _mediator = new ScoutingScreenMediator(this);
            UpdateInterval = 1.0f;
        }
    }

    public TweenGroup.AllTweensCompleted SecondaryShowCallback { get; set; }

    /// <summary>
    /// The send button starts disabled. A report opened from the list keeps its content and only
    /// refreshes the cost; otherwise the report is hidden and the mediator refreshes everything.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback)
    {
        _sendScoutButton.OnNetworkActivityComplete();
        _sendScoutButton.ForceState(UINetworkImageButton.State.kDisabled);
        if(!ViewingReportFromList)
        {
            _scoutReport.SetActive(false);
            ((ScoutingScreenMediator)_mediator).ManualRefresh();
        }else{
            ((ScoutingScreenMediator)_mediator).UpdateScoutCost();
        }
        // The scale is reset to the TweenScale's from value so the show tween starts from its
        // first state.
        gameObject.transform.localScale = this.GetComponent<TweenScale>().from;
        // Rebuilds the caller's callback as a TweenGroup delegate with the same target and method,
        // which replaces any earlier onFinished; the secondary callback is then added after it.
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryShowCallback != null)
        {
            _showHideGroup.onFinished += SecondaryShowCallback;
        }
        _showHideGroup.Play(true);
    }

    public TweenGroup.AllTweensCompleted SecondaryHideCallback { get; set; }

    public void HideUI(OnAnimationCompleted callback)
    {
        // Cleared on hide; InitUIFromCache sets it again on the next open.
        ViewingReportFromList = false;
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        if (SecondaryHideCallback != null)
        {
            _showHideGroup.onFinished += SecondaryHideCallback;
        }
        _showHideGroup.Play(false);
    }

    public void ReturnUIToCache()
    {
        // Releases the atlas loaded in InitUIFromCache, then detaches the mediator.
        TextureManager.UnloadUIAtlas(_atlas);

        RemoveMediator();
    }
}
