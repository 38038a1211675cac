using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using UnityEngine;

/// <summary>
/// The world map screen: owns the tile and path managers, turns tile taps into selections (or into
/// a new kingdom location while moving the kingdom), shows the radial menus and attack screens for
/// the selected tile, and pans the map. Game state comes through WorldMapMediator.
/// Scene arguments: "command" (one of the *_CMD values), "goto" (a MapPoint), "trackpath" (a path
/// id) and "target" (a kingdom id to attack).
/// </summary>
public class WorldMapManager : MediatedUi
{
	public const string SHOW_HOME_CMD = "show_home";
	public const string SHOW_MAP_POINT_CMD = "show_map_point";
	public const string TRACK_ON_PATH_CMD = "track_on_path";
	public const string OPEN_ATTACK_SCREEN_CMD = "open_attack_screen";

	/// <summary>
	/// Seconds between two refreshes of the army paths and their markers.
	/// </summary>
	private const float PathsRefreshInterval = 1f;

	public enum MapMode
	{
		Normal,
		MovingKingdom
	}

	public enum AttackTargetType
	{
		KingdomAttack
	}

	public delegate void TileHandler(MapPoint location);
	public delegate void SimpleHandler();

	[SerializeField]
	private List<MeshRenderer> _dynamicTileMeshRenderers;
	[SerializeField]
	private Material _fontMaterial;
	[SerializeField]
	private Font _tileFont;
	[SerializeField]
	private UIAtlas _tileAtlas;
	[SerializeField]
	private UIAtlas _mapAtlas;
	[SerializeField]
	private UIAtlas _sigilAtlas;
	[SerializeField]
	private MeshFilter _terrainMeshFilter;
	[SerializeField]
	private MeshFilter _openTileMeshFilter;
	[SerializeField]
	private GameObject _pathTilesGroup;
	[SerializeField]
	private Material _lineMaterial;
	[SerializeField]
	private WatchTowerManager _watchTowerManager;
	[SerializeField]
	private RealmTowerClick _towerClick;
	[SerializeField]
	private RemoteKingdomRadialMediatedUI _remoteKingdomRadial;
	[SerializeField]
	private UserKingdomRadialMediatedUI _userKingdomRadial;
	[SerializeField]
	private GameObject _settlementPlacedEffect;

	/// <summary>
	/// Called, with no arguments, each time a tile tapped in MovingKingdom mode is a place the
	/// kingdom may move to.
	/// </summary>
	public SimpleHandler MapLocationAllowedCallback;

	private TileHandler _relocateKingdomTileHandler;
	private TileHandler _onTileSelected;
	private SimpleHandler _onUpdatePaths;
	private SimpleHandler _onUpdateAlliance;

	private IUIStateManager _stateManager;
	private MapMode _mode = MapMode.Normal;
	private MapPoint _moveTarget;
	private Dictionary<AttackTargetType, MapPoint> _attackTargets = new Dictionary<AttackTargetType, MapPoint>();
	private bool _loadingRealm;
	private float _nextPathsRefresh;

	public UIPathManager PathManager { get; private set; }
	public UITileManager TileManager { get; private set; }

	private WorldMapMediator Mediator
	{
		get { return (WorldMapMediator)_mediator; }
	}

	#region Unity methods
	private void Start()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_stateManager.SceneComponents["WorldMapManager"] = this;

		_mediator = new WorldMapMediator(this);
		// The tile texts and the kingdom markers' range sprite are drawn with these.
		TileTextRenderer.dynamicFont = _tileFont;
		DigitKingdomTile.AttackValidator = BattleService.TargetInLevelBand;
		TileManager = new UITileManager(this, _dynamicTileMeshRenderers, _fontMaterial, _tileAtlas, _mapAtlas, _sigilAtlas, _terrainMeshFilter, _openTileMeshFilter);

		ClientSingleton.Instance.TutorialManager.RegisterWorldMapManager(this);

		MapControl.OnTileTapped += OnTileTapped;
		_remoteKingdomRadial.AddMenuDismissedListener(OnRemoteKingdomRadialDismissed);
		_userKingdomRadial.AddMenuDismissedListener(OnUserKingdomRadialDismissed);

		// Subscribers that are created in the same frame miss the first OnEnable, so the
		// activation is raised once more here.
		WorldMap.TriggerOnWorldMapActivated();

		// A track or attack command waits in the scene arguments until its path or grid exists;
		// the others are done with the first grid setup. On the first visit the home realm's grids
		// are loaded first (the login loads only its static grid); the view is set up, on the "goto" point if any, when they arrive.
		Belvevik.Kotr.Services.TransitionManager transitionManager = ClientSingleton.Instance.TransitionManager;
		string command = transitionManager.GetSceneArg("command") as string;
		if (RealmService.RealmIsLoaded)
		{
			Mediator.InitialGridSetup(transitionManager.GetSceneArg("goto") as MapPoint);
		}
		else
		{
			CreatePathManager();
			Mediator.GetHomeStaticGrid(transitionManager.GetSceneArg("goto") as MapPoint);
			PathService.LoadPublicPaths(WorldMapService.GetOurRegion());
		}
		if (command != TRACK_ON_PATH_CMD && command != OPEN_ATTACK_SCREEN_CMD)
		{
			transitionManager.ClearSceneArgs();
		}
	}

	private void OnEnable()
	{
		WorldMap.TriggerOnWorldMapActivated();
	}

	private void Update()
	{
		if (TileManager != null)
		{
			TileManager.Update();
		}

		// Markers move along their paths, so paths are refreshed at a fixed interval.
		if (Time.time >= _nextPathsRefresh)
		{
			_nextPathsRefresh = Time.time + PathsRefreshInterval;
			UpdatePaths();
		}
	}

	protected override void OnDestroy()
	{
		MapControl.OnTileTapped -= OnTileTapped;

		if (_stateManager != null)
		{
			_stateManager.SceneComponents.Remove("WorldMapManager");
		}

		if (ClientSingleton.Instance != null)
		{
			ClientSingleton.Instance.TutorialManager.UnegisterWorldMapManager();
		}

		if (TileManager != null)
		{
			TileManager.RemoveCoroutines();
		}

		base.OnDestroy();
	}
	#endregion

	#region Mediator handlers
	public void SetRelocateKingdomTileHandler(TileHandler handler, bool remove = false)
	{
		_relocateKingdomTileHandler -= handler;
		if (!remove)
		{
			_relocateKingdomTileHandler += handler;
		}
	}

	public void SetOnTileSelectedHandler(TileHandler handler, bool remove = false)
	{
		_onTileSelected -= handler;
		if (!remove)
		{
			_onTileSelected += handler;
		}
	}

	public void SetOnUpdatePathsHandler(SimpleHandler handler, bool remove = false)
	{
		_onUpdatePaths -= handler;
		if (!remove)
		{
			_onUpdatePaths += handler;
		}
	}

	public void SetOnUpdateAllianceHandler(SimpleHandler handler, bool remove = false)
	{
		_onUpdateAlliance -= handler;
		if (!remove)
		{
			_onUpdateAlliance += handler;
		}
	}

	private void UpdatePaths()
	{
		if (_onUpdatePaths != null)
		{
			_onUpdatePaths();
		}
	}
	#endregion

	#region Grid
	public void CreatePathManager()
	{
		if (PathManager == null)
		{
			PathManager = new UIPathManager(this, _pathTilesGroup, _lineMaterial, MapTouchCapture.TileWidth, MapTouchCapture.TileHeight, _watchTowerManager);
		}
	}

	public void InitFromModel(string userId, RealmData realmData, MapPoint ourKingdomLocation, MapPoint ourRegion)
	{
		TileManager.UpdateGrid(realmData);
		PathManager.PlayerLocationPoint = ourKingdomLocation;
	}

	/// <summary>
	/// Another realm is now shown: everything drawn for the old one is cleared.
	/// </summary>
	public void OnRegionChanged(RealmData realmData, MapPoint ourKingdomLocation)
	{
		ShowNoRadialMenu(null);
		PathManager.ClearAllPaths();
		TileManager.ClearChunks();
		TileManager.UpdateGrid(realmData);
		PathManager.PlayerLocationPoint = ourKingdomLocation;

		WorldMap.TriggerOnRegionChanged();
	}

	public void UpdateGridComplete(RealmData realmData, int width, int height, MapPoint upperLeft, MapPoint ourKingdomLocation)
	{
		if (_loadingRealm)
		{
			_loadingRealm = false;
			MapControl.TriggerFreezeUserMapInteraction(false);
			UIStateManagerEvents.TriggerOnSpinnerHide();
		}

		TileManager.UpdateGrid(realmData);
		PathManager.PlayerLocationPoint = ourKingdomLocation;
		PrePopulatePathFinder();

		if (_onUpdateAlliance != null)
		{
			_onUpdateAlliance();
		}

		ApplyPendingCommand();
	}

	public void LoadUIGrid(List<Target> pveTargets, List<Tile> dynamicTiles)
	{
		TileManager.LoadUIGrid(dynamicTiles, pveTargets);
	}

	/// <summary>
	/// The path finder needs our kingdom's location; without one it stays not ready.
	/// </summary>
	public void PrePopulatePathFinder()
	{
		MapPoint home = Mediator.GetOurKingdomLocation();
		if (home != null && RealmService.RealmIsLoaded)
		{
			PathManager.PopulatePathfindingMatrix(RealmService.GetRealmData(), home);
		}
	}

	public void PathsUpdated()
	{
		ApplyPendingCommand();
	}

	public void BattleStarted()
	{
		ShowNoRadialMenu(null);
		UpdatePaths();
	}

	public void ArmyReturned(string commanderId)
	{
		PathManager.RemovePath(Belvevik.Kotr.Service.CommanderService.GetPathHash(int.Parse(commanderId), CommanderState.RETURNING));
		UpdatePaths();
	}

	public void PlaySettlementPlacedEffect()
	{
		MapPoint home = Mediator.GetOurKingdomLocation();
		if (home != null)
		{
			// Re-activating restarts the effect.
			_settlementPlacedEffect.transform.localPosition = TileToLocalPosition(home);
			_settlementPlacedEffect.SetActive(false);
			_settlementPlacedEffect.SetActive(true);
		}
	}

	public Target GetFirstPVETargetOfLevel(int level)
	{
		return TileManager.GetFirstPVETargetOfLevel(level);
	}

	public RealmTowerClick GetTowerClick()
	{
		return _towerClick;
	}

	public void SetTowerClickColliders(MapPoint towerLocation)
	{
		_towerClick.transform.localPosition = TileToLocalPosition(towerLocation);
		_towerClick.gameObject.SetActive(true);
	}

	/// <summary>
	/// True when the point lies in the realm that is shown now.
	/// </summary>
	public static bool IsWorldPointInCurrentGrid(MapPoint point)
	{
		MapPoint upperLeft = WorldMapMediator.GridUpperLeft;
		if (point == null || upperLeft == null)
		{
			return false;
		}

		int size = MapUtils.GetRegionSize();
		return point.X >= upperLeft.X && point.X < upperLeft.X + size
			&& point.Y >= upperLeft.Y && point.Y < upperLeft.Y + size;
	}

	/// <summary>
	/// Local position of a tile on the map, with the realm's upper left tile at the origin and
	/// rows going down.
	/// </summary>
	private Vector3 TileToLocalPosition(MapPoint tile)
	{
		MapPoint realmTile = MapTouchCapture.GetRealmRealativeTileForModelTile(tile);
		return new Vector3(realmTile.X * MapTouchCapture.TileWidth, -realmTile.Y * MapTouchCapture.TileHeight, 0f);
	}
	#endregion

	#region Realm
	public string GetUserId()
	{
		return Mediator.GetUserId();
	}

	public void RequestKingdomInfo(string userId, InfoRecievedCallback<KingdomInfo> callback, bool force = false)
	{
		Mediator.RequestKingdomInfo(userId, callback, force);
	}

	public void UpdateInfoWithKingdomModel(ref KingdomInfo kingdomInfo)
	{
		Mediator.UpdateInfoWithKingdomModel(ref kingdomInfo);
	}

	public MapPoint ConvertToRealmPoint(MapPoint point)
	{
		return Mediator.ConvertToRealmPoint(point);
	}

	public int ConvertRealmPointToIndex(MapPoint realmPoint)
	{
		return WorldMapService.GetRegionId(realmPoint);
	}

	public int GetRealmSize()
	{
		return Mediator.GetRealmSize();
	}

	public int GetProvinceId()
	{
		return WorldMapService.GetOurWorldId();
	}

	public bool IsViewingRealmClosing()
	{
		return RealmService.RealmIsLoaded && WorldMapService.IsRealmClosing(RealmService.GetRealmData().RealmPoint);
	}

	public bool IsViewingRealmClosingSoon()
	{
		return RealmService.RealmIsLoaded && WorldMapService.IsRealmClosingSoon(RealmService.GetRealmData().RealmPoint);
	}

	public long GetViewingRealmTimeRemaining()
	{
		return WorldMapService.GetRealmTimeRemaining(RealmService.GetRealmData().RealmPoint);
	}

	public bool IsOurRealmClosing()
	{
		return WorldMapService.IsOurRealmClosing();
	}

	/// <summary>
	/// Moving out of a closing realm is free.
	/// </summary>
	public int GetMoveKingdomCost()
	{
		return WorldMapService.IsOurRealmClosing() ? 0 : WorldMapService.GetMoveKingdomCost();
	}

	public long GetMoveSettlementCooldown()
	{
		return Belvevik.Kotr.Context.KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().LastMovedCooldownRemaining;
	}

	public bool HaveCommandersAwayFromKingdom()
	{
		CommanderState[] awayStates = { CommanderState.TRAVELLING, CommanderState.ATTACKING, CommanderState.GATHERING, CommanderState.RETURNING, CommanderState.HOLDING };
		foreach (CommanderState state in awayStates)
		{
			if (CommanderService.GetRosteredCommandersByState(state).Count > 0)
			{
				return true;
			}
		}
		return false;
	}

	public void ShowLoadingRealmDialog()
	{
		_loadingRealm = true;
		MapControl.TriggerFreezeUserMapInteraction(true);
		UIStateManagerEvents.TriggerOnSpinnerShown();
	}
	#endregion

	#region Panning
	/// <summary>
	/// A point in the shown realm is panned to; any other point (or null, for home) loads its
	/// realm first and is jumped to when the grid arrives.
	/// </summary>
	public void PanToAnyRealmTile(MapPoint target)
	{
		if (IsWorldPointInCurrentGrid(target))
		{
			MapTouchCapture.SetPanToTileTarget(target);
		}
		else
		{
			Mediator.InitialGridSetup(target);
		}
	}

	public void PanToRealmTile(int realmIndex, int x, int y)
	{
		MapPoint target = WorldMapService.CoordsToGlobal(realmIndex, x, y);
		if (target != null)
		{
			PanToAnyRealmTile(target);
		}
	}

	public void PanHome()
	{
		MapPoint home = Mediator.GetOurKingdomLocation();
		if (IsWorldPointInCurrentGrid(home))
		{
			MapTouchCapture.SetPanToTileTarget(home);
		}
		else
		{
			Mediator.GetHomeStaticGrid();
		}
	}

	/// <summary>
	/// The camera follows the path's marker; a path not drawn yet is tracked once the paths are
	/// updated (the command stays in the scene arguments until then).
	/// </summary>
	public void TrackPath(int pathId)
	{
		UIPath path = PathManager != null ? PathManager.GetPath(pathId) : null;
		if (path != null && path.GetMarker() != null)
		{
			MapTouchCapture.TrackObject(path.GetMarker().transform);
		}
	}

	public void OpenAttackScreen(string targetId, MapPoint location)
	{
		if (IsWorldPointInCurrentGrid(location))
		{
			((RemoteKingdomRadialMenu)_remoteKingdomRadial.GetMenu()).OpenAttackScreenOnAppear = true;
			MapTouchCapture.SetPanToTileTarget(location);
			OnTileTapped(location);
		}
		else
		{
			Dictionary<string, object> args = new Dictionary<string, object>();
			args["command"] = OPEN_ATTACK_SCREEN_CMD;
			args["goto"] = location;
			args["target"] = targetId;
			ClientSingleton.Instance.TransitionManager.ForceSetSceneArgs(args);
			Mediator.InitialGridSetup(location);
		}
	}

	/// <summary>
	/// Carries out a track or attack command left in the scene arguments, once what it needs is
	/// there.
	/// </summary>
	private void ApplyPendingCommand()
	{
		Belvevik.Kotr.Services.TransitionManager transitionManager = ClientSingleton.Instance.TransitionManager;
		string command = transitionManager.GetSceneArg("command") as string;
		MapPoint location = transitionManager.GetSceneArg("goto") as MapPoint;

		if (command == TRACK_ON_PATH_CMD)
		{
			int pathId = (int)transitionManager.GetSceneArg("trackpath");
			if (PathManager != null && PathManager.GetPath(pathId) != null)
			{
				transitionManager.ClearSceneArgs();
				TrackPath(pathId);
			}
		}
		else if (command == OPEN_ATTACK_SCREEN_CMD && IsWorldPointInCurrentGrid(location))
		{
			string targetId = (string)transitionManager.GetSceneArg("target");
			transitionManager.ClearSceneArgs();
			OpenAttackScreen(targetId, location);
		}
	}
	#endregion

	#region Selection and moving the kingdom
	public MapMode Mode
	{
		get { return _mode; }
		set
		{
			_mode = value;
			_moveTarget = null;
			ShowNoRadialMenu(null);
		}
	}

	private void OnTileTapped(MapPoint location)
	{
		if (_mode == MapMode.MovingKingdom)
		{
			_moveTarget = IsKingdomLocationAllowed(location) ? location : null;
			if (_moveTarget != null && MapLocationAllowedCallback != null)
			{
				MapLocationAllowedCallback();
			}
		}
		else if (_onTileSelected != null)
		{
			_onTileSelected(location);
		}
	}

	/// <summary>
	/// A kingdom may move to an empty tile of the shown realm when that realm is open in our world
	/// and not closing.
	/// </summary>
	private bool IsKingdomLocationAllowed(MapPoint location)
	{
		MapPoint realm = MapUtils.TileToRegion(location);
		return IsWorldPointInCurrentGrid(location)
			&& WorldMapService.IsRegionOpenInOurWorld(realm)
			&& !WorldMapService.IsRealmClosing(realm)
			&& TileManager.IsPositionEmpty(location.X, location.Y);
	}

	public void OnConfirmMoveKingdom()
	{
		if (_moveTarget != null && _relocateKingdomTileHandler != null)
		{
			_relocateKingdomTileHandler(_moveTarget);
		}
	}
	#endregion

	#region Radial menus and attack screens
	public void ShowNoRadialMenu(MapPoint location)
	{
		_remoteKingdomRadial.ShowHideRadialMenu(false);
		_userKingdomRadial.ShowHideRadialMenu(false);
		ClearPlannedPath();
	}

	public void ClearPlannedPath()
	{
		if (PathManager != null)
		{
			PathManager.ClearPlannedPath();
		}
	}

	public TravelPath GetTravelPath(AttackTargetType targetType)
	{
		MapPoint target;
		return _attackTargets.TryGetValue(targetType, out target) ? PathManager.GetTravelPath(target) : null;
	}

	public void ShowSelfRadialMenu(MapPoint location, string userId, string kingdomName, string killStreakTitle, int level, int watchTowerLevel, bool shielded)
	{
		ShowNoRadialMenu(location);

		MapPoint realmTile = MapTouchCapture.GetRealmRealativeTileForModelTile(location);
		_userKingdomRadial.transform.localPosition = TileToLocalPosition(location);
		_userKingdomRadial.SetKingdomInformation(userId, kingdomName, killStreakTitle, level, watchTowerLevel, shielded,
			ConvertRealmPointToIndex(MapUtils.TileToRegion(location)), realmTile.X, realmTile.Y);
		_userKingdomRadial.SetMenuVisible(true);
		_userKingdomRadial.ShowHideRadialMenu(true);
	}

	public void ShowEnemyRadialMenu(MapPoint location, bool inDistanceRange, bool inLevelRange, bool pvpOnTargetAllowed,
		string userId, string kingdomName, string killStreakTitle, int level, bool shielded)
	{
		ShowNoRadialMenu(location);

		MapPoint home = Mediator.GetOurKingdomLocation();
		float distance = home != null ? Mathf.Sqrt((location.X - home.X) * (location.X - home.X) + (location.Y - home.Y) * (location.Y - home.Y)) : 0f;
		MapPoint realmTile = MapTouchCapture.GetRealmRealativeTileForModelTile(location);

		_attackTargets[AttackTargetType.KingdomAttack] = location;
		PathManager.CreatePlanningPathToTarget(location, null);

		_remoteKingdomRadial.transform.localPosition = TileToLocalPosition(location);
		_remoteKingdomRadial.SetKingdomInformation(userId, kingdomName, killStreakTitle, level, distance, inDistanceRange, inLevelRange,
			pvpOnTargetAllowed, shielded, ConvertRealmPointToIndex(MapUtils.TileToRegion(location)), realmTile.X, realmTile.Y);
		_remoteKingdomRadial.SetMenuVisible(true);
		_remoteKingdomRadial.ShowHideRadialMenu(true);
	}

	public void ShowPveAttackMenu(MapPoint location, bool inRange, bool showPlannedPath, Target target)
	{
		if (!OpenAttackScreenAllowed(location, inRange, showPlannedPath))
		{
			return;
		}

		ShowAttackScreen("SendPVEAttackScreen", this, L10NUtils.Localize("pve_name"), target, PathManager.GetTravelPath(location));
	}

	public void ShowResourceTileAttackMenu(MapPoint location, bool inRange, bool showPlannedPath, Tile tile)
	{
		if (!OpenAttackScreenAllowed(location, inRange, showPlannedPath))
		{
			return;
		}

		ResourceTileDescriptor resourceTile = tile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>();
		string name = L10NUtils.Localize("resource_tile_" + resourceTile.Resource.ToString().ToLower());
		ShowAttackScreen("SendTileAttackScreen", this, location, name, resourceTile.Level, (int)resourceTile.Resource, PathManager.GetTravelPath(tile));
	}

	public void ShowShrineTileAttackMenu(MapPoint location, bool inRange, bool showPlannedPath, Tile tile, bool towerMode)
	{
		if (!OpenAttackScreenAllowed(location, inRange, showPlannedPath))
		{
			return;
		}

		ShowAttackScreen("ShrineAttackScreen", this, tile, tile.ConquerableTileData.UserId, PathManager.GetTravelPath(tile), towerMode);
	}

	/// <summary>
	/// Closes the radial menus and, for a target in range, draws the planned path to it; out of
	/// range the player is told so and nothing opens.
	/// </summary>
	private bool OpenAttackScreenAllowed(MapPoint location, bool inRange, bool showPlannedPath)
	{
		ShowNoRadialMenu(location);

		if (!inRange)
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("map_cannot_attack"), L10NUtils.Localize("map_distance_out_of_range"), 0);
			return false;
		}

		if (showPlannedPath)
		{
			PathManager.CreatePlanningPathToTarget(location, null);
		}
		return true;
	}

	private void ShowAttackScreen(string screenId, params object[] args)
	{
		GameObject screen = _stateManager.InstantiateUI(screenId, args);
		if (screen != null)
		{
			_stateManager.ShowUI(screen);
		}
	}

	private void OnRemoteKingdomRadialDismissed()
	{
		_remoteKingdomRadial.SetMenuVisible(false);
	}

	private void OnUserKingdomRadialDismissed()
	{
		_userKingdomRadial.SetMenuVisible(false);
	}
	#endregion
}
