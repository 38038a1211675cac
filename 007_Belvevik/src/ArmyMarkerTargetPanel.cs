/*
 * Extra map panel column that shows where an army is headed and how long its trip has left.
 * SetData picks one of two layouts. A battle type of RAID gives the PvP layout, with target player
 * info and a target list; any other type gives the non-player layout. For PvP, SetData clears the
 * player info and asks the mediator to fetch the target's kingdom and alliance, which come back
 * through OnTargetInfoReceived. The title shows the recalled, returning or attacking state in that
 * order of priority. Update keeps the time label current while data is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

public class ArmyMarkerTargetPanel : MediatedUi, IMediatedWidget, IMapPanelColumn
{
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _time;
    [SerializeField] private GameObject _timeDivGroup;
    [SerializeField] private GameObject _centerDivGroup;
    [SerializeField] private PrefabInstantiator _playerHolder;
    [SerializeField] private PrefabInstantiator _targetsHolder;
    [SerializeField] private PrefabInstantiator _nonPlayerTargetHolder;
    private MapPlayerInfo _playerInfo;
    private AttackTargetsWidget _targetsWidget;
    private MapNonPlayerTargetInfo _nonPvpTargetInfo;

    private static readonly string ATTACK_LOC_KEY = "army_marker_attacking";
    private static readonly string RETURNING_LOC_KEY = "army_marker_returning";
    private static readonly string RECALLING_LOC_KEY = "army_marker_recalled";

    private CommanderMapData _data;

    protected override void Awake()
    {
        // base.Awake sets up the base class's widget map, error list and services before the child
        // widgets are created here.
        base.Awake();
        _playerInfo = _playerHolder.InstantiatePrefab<MapPlayerInfo>();
        _targetsWidget = _targetsHolder.InstantiatePrefab<AttackTargetsWidget>();
        _nonPvpTargetInfo = _nonPlayerTargetHolder.InstantiatePrefab<MapNonPlayerTargetInfo>();

        _data = null;

        InitWidgetMediator();
    }

    /// <summary>
    /// Valid only after SetData has stored data; the mediator reads it while requesting the
    /// target's info.
    /// </summary>
    public string TargetUserId { get { return _data.Commander.TargetId; } }

    public void InitWidgetMediator()
    {
        if (_mediator == null)
        {
            _mediator = new ArmyMarkerTargetPanelMediator(this);
            _mediator.RegisterEvents();
        }
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    #region IMapPanel implementation

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void RegisterForDataReceived(UIEventListener.VoidDelegate callback)
    {
    }

    public void UnregisterForDataReceived(UIEventListener.VoidDelegate callback)
    {
    }

    public void RequestData()
    {
    }

    public object GetData()
    {
        return _data;
    }

    public MapBackgroundPanel MapPanel { get; set; }

    #endregion

    void Update()
    {
        if (_data != null)
        {
            UpdateTimeRemaining(_data.Commander.TravelTimeRemaining);
        }
    }

    public void OnTargetInfoReceived(string targetUserId, KingdomInfo targetKingdomInfo, Belvevik.Kotr.Model.Info.AllianceInfo targetAllianceInfo, bool isForPlayer)
    {
        // The owner flag is inverted before it is passed on, matching how the main panel fills its
        // player widget.
        _playerInfo.SetData(targetUserId, targetKingdomInfo, targetAllianceInfo, !isForPlayer);
    }

    public void SetData(CommanderMapData data, bool isForPlayer)
    {
        _data = data;

        // RAID is the only battle type treated as PvP; every other type uses the non-player
        // layout.
        var isOnPvpMission = data.Commander.BattleType == BType.RAID;
        _playerInfo.gameObject.SetActive(isOnPvpMission);
        _targetsWidget.gameObject.SetActive(isOnPvpMission);
        _timeDivGroup.SetActive(isOnPvpMission);
        _nonPvpTargetInfo.gameObject.SetActive(!isOnPvpMission);
        _centerDivGroup.SetActive(!isOnPvpMission);

        if (isOnPvpMission)
        {
            // Cleared first so that the earlier target's details do not stay on screen while the
            // new request is pending.
            _playerInfo.ClearData();
            (_mediator as ArmyMarkerTargetPanelMediator).RequestTargetPlayerInfo(isForPlayer);
            // The targets are copied into a new list; this panel passes true where the
            // incoming-attack panel passes false.
            _targetsWidget.SetTargets(new List<string>(data.Commander.PvPTargets), true);
        }
        else
        {
            _nonPvpTargetInfo.SetData(data);
        }

        // Recalled takes precedence over returning, so a recalled army that is also returning is
        // titled as recalled.
        if (data.Commander.WasRecalled)
        {
            _title.text = L10NUtils.Localize(RECALLING_LOC_KEY);
        }
        else if (data.Commander.IsReturning)
        {
            _title.text = L10NUtils.Localize(RETURNING_LOC_KEY);
        }
        else
        {
            _title.text = L10NUtils.Localize(ATTACK_LOC_KEY);
        }

        UpdateTimeRemaining(data.Commander.TravelTimeRemaining);
    }

    public void UpdateTimeRemaining(long millis)
    {
        _time.text = L10NUtils.LocalizeTime(millis, false);
    }
}
