/*
 * Builds the main info panel for an army marker on the world map. SetData stores which user and
 * commander to show. RequestData asks the mediator to fetch that commander's info, and the
 * mediator calls back OnCommanderInfoReceived. That callback fills the player widget and then
 * either the own-commander or the enemy-commander widget, notifies registered listeners and, if
 * requested, adds an extra column. ShowExtraInfo builds a target or incoming-attack panel from the
 * mediator's cached data and adds it to MapPanel. If it is called before the data arrives, it only
 * sets a flag, and the column is added once the data comes in.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility.Locale;

public class ArmyMarkerMainPanel : MediatedUi, IMediatedWidget, IMapPanelColumn
{
    public enum ExtraInfoType
    {
        TARGET,
        INCOMING
    }

    [SerializeField] private PrefabInstantiator _playerHolder;
    [SerializeField] private PrefabInstantiator _playerCommanderHolder;
    [SerializeField] private PrefabInstantiator _enemyCommanderHolder;
    private MapPlayerInfo _playerInfo;
    private MapCommanderInfo _playerComanderInfo;
    private MapCommanderInfo _enemyComanderInfo;
    private UIEventListener.VoidDelegate _onDataReceived;
    private string _userId = string.Empty;
    private int _commanderId;
    private ExtraInfoType _extraInfoType;
    private bool _showFullInfo;
    private bool _isForPlayer;
    private bool _infoGotYet;

    protected override void Awoken()
    {
        base.Awoken();

        _playerInfo = _playerHolder.InstantiatePrefab<MapPlayerInfo>();

        _playerComanderInfo = _playerCommanderHolder.InstantiatePrefab<MapCommanderInfo>();
        // Removing the handler before adding it keeps the recall handler from being attached
        // twice.
        _playerComanderInfo.GetRecallClickListener().onClick -= OnRecallClick;
        _playerComanderInfo.GetRecallClickListener().onClick += OnRecallClick;

        _enemyComanderInfo = _enemyCommanderHolder.InstantiatePrefab<MapCommanderInfo>();

        InitWidgetMediator();
    }

    public void InitWidgetMediator()
    {
        if (_mediator == null)
        {
            // Only one mediator is created, so later calls do nothing while one exists.
            _mediator = new ArmyMarkerMainPanelMediator(this);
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
        // Unsubscribing first means a callback registered twice still fires only once.
        UnregisterForDataReceived(callback);
        _onDataReceived += callback;
    }

    public void UnregisterForDataReceived(UIEventListener.VoidDelegate callback)
    {
        _onDataReceived -= callback;
    }

    /// <summary>
    /// Uses the user and commander ids stored by SetData, so SetData must run first; otherwise the
    /// request goes out with an empty user id and commander 0.
    /// </summary>
    public void RequestData()
    {
        (_mediator as ArmyMarkerMainPanelMediator).RequestCommanderInfo(_userId, _commanderId);
    }

    public object GetData()
    {
        return (_mediator as ArmyMarkerMainPanelMediator).Data;
    }

    public MapBackgroundPanel MapPanel { get; set; }
    #endregion

    /// <summary>
    /// Recalls the commander whose id was stored by SetData.
    /// </summary>
    void OnRecallClick(GameObject go)
    {
        (_mediator as ArmyMarkerMainPanelMediator).RecallCommander(_commanderId);
    }

    private void NotifyDataRecieved()
    {
        if (_onDataReceived != null)
        {
            _onDataReceived(gameObject);
        }
    }

    public void SetData(string userId, int commanderId, bool showFullInfo, ExtraInfoType type)
    {
        _userId = userId;
        _commanderId = commanderId;
        _showFullInfo = showFullInfo;
        _extraInfoType = type;
    }

    public bool IsInfoGotYet()
    {
        return _infoGotYet;
    }

    public void OnCommanderInfoReceived(CommanderMapData data, bool isForPlayer)
    {
        _infoGotYet = true;
        _isForPlayer = isForPlayer;
        // For the player's own commander the realm lookups are skipped, so realmId stays -1 and
        // isFromOtherRealm stays false.
        int realmId = -1;
        var isFromOtherRealm = false;
        if (!_isForPlayer)
        {
            realmId = (_mediator as ArmyMarkerMainPanelMediator).GetPlayerRealmId(data.Kingdom);
            isFromOtherRealm = (_mediator as ArmyMarkerMainPanelMediator).IsPlayerFromOtherRealm(data.Kingdom);
        }

        _playerInfo.SetData(_userId, data.Kingdom, data.Alliance, realmId, isFromOtherRealm, !isForPlayer);
        // Exactly one of the two commander widgets is visible, chosen by ownership.
        _playerComanderInfo.gameObject.SetActive(isForPlayer);
        _enemyComanderInfo.gameObject.SetActive(!isForPlayer);

        if (isForPlayer)
        {
            _playerComanderInfo.SetData(data.Commander);
        }
        else
        {
            _enemyComanderInfo.SetData(data.Commander);
        }

        NotifyDataRecieved();

        // A ShowExtraInfo call made before the data arrived set _showFullInfo, so the column is
        // added now.
        if (_showFullInfo)
        {
            ShowExtraInfo();
        }
    }

    public void ShowExtraInfo()
    {
        // With no data yet, the request is only remembered and carried out later by
        // OnCommanderInfoReceived.
        if (!_infoGotYet)
        {
            _showFullInfo = true;
            return;
        }

        var data = (_mediator as ArmyMarkerMainPanelMediator).Data;
        GameObject panel = null;

        if (_extraInfoType == ExtraInfoType.TARGET)
        {
            panel = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("ArmyMarkerTargetPanel");
             panel.GetComponent<ArmyMarkerTargetPanel>().SetData(data, _isForPlayer);
        }
        else
        {
            panel = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("ArmyMarkerIncomingAttack");
            panel.GetComponent<ArmyMarkerIncomingAttack>().SetData(data);
            // Only the incoming-attack variant changes the map panel's icon.
            MapPanel.SetIcon("badge-incoming");
        }

        // MapPanel must be assigned before this point, since both branches add the new panel to it
        // as a column.
        MapPanel.AddExtraInfoWidget((IMapPanelColumn)panel.GetComponent(typeof(IMapPanelColumn)), true);
    }
}
