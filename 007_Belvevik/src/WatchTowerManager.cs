/*
 * Draws the watch tower's detection range on the world map around a kingdom tile. It uses two
 * Vectrosity circles plus scaled sprite objects: one set for the current radius and one, toggled
 * separately, for the radius after the next upgrade. Start creates a WatchTowerMediator when none
 * is set, and the data arrives through UpdatePositionRadius and UpdateUpgradeInfo. Both methods
 * convert leagues to local units with the same factor and recentre the shared holder. A static
 * event reports each radius update, and OverrideLocation pins the centre so that later updates
 * change only the radius until ClearOverrideLocation.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Kotr.View.WorldMap.UI.API;
using UnityEngine;
using Vectrosity;
using Resources = Belvevik.Kotr.Model.Resources;


public class WatchTowerManager : MediatedUi, IWatchTowerUI
{
    private const float LineTickness = 6f;

    public delegate void WatchTowerRadiusChangeEvent (MapPoint kingdomLocation, float r1);
    /// <summary>
    /// Static, so every subscriber hears the updates of every instance; OnDestroy on any instance
    /// sets it to null, dropping all subscribers at once.
    /// </summary>
    private static WatchTowerRadiusChangeEvent OnWatchTowerChange;

    /// <summary>
    /// Wraps the static delegate so outside code can only add or remove handlers, while invoking
    /// stays inside this class.
    /// </summary>
    public static event WatchTowerRadiusChangeEvent OnWatchTowerChangeDelegate
    {
        add
        {
            OnWatchTowerChange += value;
        }
        remove
        {
            OnWatchTowerChange -= value;
        }
    }

    [SerializeField]
    private GameObject _watchTowerHolder;
    [SerializeField]
    private GameObject _watchTowerR1;
    [SerializeField]
    private GameObject _watchTowerNextRadius;
    [SerializeField]
    private Material _lineMaterial;
    [SerializeField]
    private Color _lineColor;
    [SerializeField]
    private Material _nextRadiuslineMaterial;
    [SerializeField]
    private Color _nextRadiusLineColor;
    [SerializeField]
    private float _scaleTexture = 1.6f;

    public MapPoint KingdomLocation
    {
        get;
        set;
    }

    public float R1
    {
        get;
        private set;
    }

    public int CurrentLevel
    {
        get;
        private set;
    }

    /// <summary>
    /// Created lazily by the first UpdatePositionRadius and then reused; later calls only recompute
    /// its circle points.
    /// </summary>
    private VectorLine _r1Circle;
    /// <summary>
    /// Rebuilt from scratch whenever the next-level leagues value differs from _cachedNewLeagues.
    /// </summary>
    private VectorLine _nextRadiusCircle;
    /// <summary>
    /// Remembered so that a freshly rebuilt next-radius line takes on the visibility last
    /// requested.
    /// </summary>
    private bool _showNextUpgradeCircle;
    /// <summary>
    /// While true, UpdatePositionRadius keeps KingdomLocation and only takes the new radius.
    /// </summary>
    private bool _overrideLocation;
    private float _cachedNewLeagues;

    public void UpgradeCompleted()
    {
    }

    public void UpgradeStarted()
    {
    }

    /// <summary>
    /// The flag is set before UpdatePositionRadius runs so that call keeps this point; the radius
    /// stays at the last R1, and a null point leaves nothing redrawn.
    /// </summary>
    public void OverrideLocation(MapPoint point)
    {
        _overrideLocation = true;
        KingdomLocation = point;
        UpdatePositionRadius(KingdomLocation, R1);
    }

    /// <summary>
    /// Only drops the flag, so the centre stays at the overridden point until a later
    /// UpdatePositionRadius call; the refresh is skipped when no mediator exists yet.
    /// </summary>
    public void ClearOverrideLocation()
    {
        _overrideLocation = false;
        if(_mediator != null)
        {
            ((WatchTowerMediator)_mediator).ManualRefresh();
        }
    }

    /// <summary>
    /// Only currentLevel and leaguesNew are used here. Leagues become local units as 128 × leagues
    /// × 0.001, so 10 leagues gives a radius of 1.28 and a sprite scale of 2.56, which is the
    /// diameter. The sprite is rescaled on every call, but the line is rebuilt only when the value
    /// changes.
    /// </summary>
    public void UpdateUpgradeInfo(int currentLevel, float currentLeagues, int levelNew, float leaguesNew, long inprogressTime, float progress, IUpgradeQuery cost, Resources currentRes, int goldCost)
    {
        CurrentLevel = currentLevel;
        // Recentres the holder on KingdomLocation while keeping its current depth, so an
        // overridden location applies here too.
        _watchTowerHolder.transform.localPosition = MapTouchCapture.GetCameraPositionForTile(KingdomLocation, _watchTowerHolder.transform.localPosition.z);

        var mapLayer = LayerMask.NameToLayer("Map");

        var newMeters = 128f * leaguesNew * 0.001f;
        _watchTowerNextRadius.transform.localScale = new Vector3(newMeters*2,newMeters*2, 1f);
        // Exact float comparison: any difference, however small, rebuilds the line, while equal
        // values reuse it.
        if(_nextRadiusCircle == null || _cachedNewLeagues != leaguesNew)
        {
            _cachedNewLeagues = leaguesNew;
            if(_nextRadiusCircle != null)
            {
                VectorLine.Destroy(ref _nextRadiusCircle);
                _nextRadiusCircle = null;
            }

            _nextRadiusCircle = new VectorLine("NextRadius", new Vector3[128+1], _nextRadiuslineMaterial, LineTickness);
            _nextRadiusCircle.vectorObject.transform.parent = _watchTowerHolder.transform;
            _nextRadiusCircle.vectorObject.transform.localPosition = Vector3.zero;
            _nextRadiusCircle.vectorObject.transform.localScale = Vector3.one;
            _nextRadiusCircle.joins = Joins.Weld;
            _nextRadiusCircle.layer = mapLayer;
            _nextRadiusCircle.SetColor(_nextRadiusLineColor);
            _nextRadiusCircle.MakeCircle(Vector3.zero, newMeters);
            _nextRadiusCircle.SetTextureScale(_scaleTexture);
            _nextRadiusCircle.Draw3D();
        }

        // Reapplies the stored visibility so that a newly built line follows the last
        // ShowNextUpgradeCircle choice.
        ShowNextUpgradeCircle(_showNextUpgradeCircle);
    }

    /// <summary>
    /// Safe to call before any line exists; the flag is kept and applied when UpdateUpgradeInfo
    /// builds the line.
    /// </summary>
    public void ShowNextUpgradeCircle(bool show)
    {
        _showNextUpgradeCircle = show;
        _watchTowerNextRadius.SetActive(_showNextUpgradeCircle);
        if(_nextRadiusCircle != null)
        {
            _nextRadiusCircle.active = _showNextUpgradeCircle;
        }
    }

    public void AddCallbackForStartUpgrade(StartUpgrade callback)
    {
    }

    public void AddCallbackForSpeedupUpgrade(StartUpgrade callback)
    {
    }



    public void UpdatePositionRadius(MapPoint kingdomLocation, float r1)
    {
        // A null location leaves everything unchanged, including R1, and raises no event.
        if(kingdomLocation == null)
        {
            return;
        }

        var mapLayer = LayerMask.NameToLayer("Map");
        if(!_overrideLocation)
            KingdomLocation = kingdomLocation;
        R1 = r1;
        _watchTowerHolder.transform.localPosition = MapTouchCapture.GetCameraPositionForTile(KingdomLocation, _watchTowerHolder.transform.localPosition.z);

        // Same conversion as the next radius: an R1 of 25 gives a radius of 3.2 units and a sprite
        // scale of 6.4.
        var r1Meters = 128f * R1 * 0.001f;
        _watchTowerR1.transform.localScale = new Vector3(r1Meters*2, r1Meters*2, 1f);

        // Create Now
        if(_r1Circle == null)
        {
            _r1Circle = new VectorLine("Radius1", new Vector3[128+1], _lineMaterial, LineTickness);
            _r1Circle.vectorObject.transform.parent = _watchTowerHolder.transform;
            _r1Circle.vectorObject.transform.localPosition = Vector3.zero;
            _r1Circle.vectorObject.transform.localScale = Vector3.one;
            _r1Circle.joins = Joins.Weld;
            _r1Circle.layer = mapLayer;
            _r1Circle.SetColor(_lineColor);
        }
        // Points are recomputed on every call, so the existing line follows radius changes without
        // being recreated.
        _r1Circle.MakeCircle(Vector3.zero, r1Meters);
        _r1Circle.SetTextureScale(_scaleTexture);
        _r1Circle.Draw3D();

        // The holder becomes visible only once a radius has been drawn here.
        _watchTowerHolder.SetActive(true);

        // Subscribers receive the possibly overridden centre together with the new radius.
        if(OnWatchTowerChange != null)
        {
            OnWatchTowerChange(KingdomLocation, R1);
        }
    }

    void Start()
    {
        if(_r1Circle != null)
        {
            _r1Circle.SetTextureScale(_scaleTexture);
        }
        // A mediator assigned elsewhere is kept; otherwise one is made for this view and
        // UpdateInterval is set to 1.
        if(_mediator == null)
        {
            _mediator = new WatchTowerMediator(this);
            this.UpdateInterval = 1;
        }
    }

    public void ResetUI()
    {
    }


    protected override void OnDestroy()
    {
        OnWatchTowerChange = null;
        if(_r1Circle != null)
        {
            // Destroy takes the field by ref, so the line and the field reference are released
            // together.
            VectorLine.Destroy(ref _r1Circle);
        }
        base.OnDestroy();
    }
}
