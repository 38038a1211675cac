/*
 * Map panel column for an incoming attack. SetData stores a commander's map data, fills the target
 * widget with that commander's PvP targets and shows the travel time left. After that, Update
 * refreshes the time every frame from the stored commander. The data-received registration and
 * RequestData members of the column interface do nothing here, because the data is pushed in
 * through SetData.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;

public class ArmyMarkerIncomingAttack : MonoBehaviour, IMapPanelColumn
{
    [SerializeField] private UILabel _timeRemaining;
    [SerializeField] private PrefabInstantiator _targetsHolder;
    private AttackTargetsWidget _targets;

    private CommanderMapData _data;

    protected void Awake()
    {
        _targets = _targetsHolder.InstantiatePrefab<AttackTargetsWidget>();
        _data = null;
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
        // Awake clears _data, so nothing is refreshed until SetData has run once.
        if (_data != null)
        {
            UpdateTimeRemaining(_data.Commander.TravelTimeRemaining);
        }
    }

    public void SetData(CommanderMapData data)
    {
        _data = data;
        // The targets are copied into a new list before the widget gets them.
        _targets.SetTargets(new System.Collections.Generic.List<string>(data.Commander.PvPTargets), false);
        UpdateTimeRemaining(data.Commander.TravelTimeRemaining);
    }

    public void UpdateTimeRemaining(long millis)
    {
            _timeRemaining.text = L10NUtils.LocalizeTime(millis, false);
    }
}
