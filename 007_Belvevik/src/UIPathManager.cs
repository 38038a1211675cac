using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;

/// <summary>
/// This class manages all UI Paths.
/// </summary>
/// 
public class UIPathManager
{
    private Dictionary<int,UIPath> _nonPlanningPaths = new Dictionary<int,UIPath>();  

	private MapPoint _playerLocationPoint;
	public MapPoint PlayerLocationPoint { get { return _playerLocationPoint; } set { _playerLocationPoint = value; } }
	
	/// <summary>  Planning Path is the active path showing destination user is travelling to.  Use AddPathToTarget to calculate and display </summary>
	private UIPath _planningPath;
	
	/// <summary> Draggable container used to move the pathtiles.  Tiles are offset from bottom left corner.  Anchored at Center </summary>
	private GameObject _pathtilesGroup;
	
	/// <summary> Determines best path </summary>
	private PathSystemManager _pathSystemManager;
	
	public delegate void OnMarkerInfoClickHandler(GameObject marker);
	
	/// <summary> Used by other UI widgets to link to the marker click </summary>
	private OnMarkerInfoClickHandler _markerClickMethod;
	
	/// <summary> Reference to monitor the towers for range detections </summary>
	private WatchTowerManager _watchTowerManager;

	/// <summary> The instance to notify the tutorial of events </summary>
	private TutorialManager _tutorialManager;
	
	/// <summary> Replaced material on the Paths to allow for top and bottom overlaps of the tiles </summary>
	private Material _lineMaterial;
	
	/// <summary> Width of a tile used to position some of the objects within UI space </summary>
	private float _tileWidth;
	
	/// <summary> Height of a tile used to position some of the objects within UI space </summary>
	private float _tileHeight;
	
	/// <summary> The scale of one tile </summary>
	private Vector3 _tileScale;
	
	/// <summary> Manager to check current attacks/battles </summary>
	private WorldMapManager _worldmapManager;
	
	/// <summary> The spawned panel to include the Army info widget </summary>
	private GameObject _markerPanel;
	
	/// <summary> The Army path represented by the spawned MarkerInfo Panel </summary>
	private int _pathId;
	
	/// <summary> Handles all inital and transistion states </summary>
	private IUIStateManager _stateManager;
	
	/// <summary> The id of the planning path.  This id is a constant </summary>
	public const int    PLANNING_PATH_ID = 666;
	
	public bool PathFinderReady { get; protected set; }
	                       
	/// <summary>
	/// Constructor
	/// </summary>
	public UIPathManager (WorldMapManager worldmapManager, GameObject pathtilesGroup, Material lineMaterial, float tileWidth, float tileHeight,
	                      WatchTowerManager watchTowerManager)
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		// get widgets
		_worldmapManager = worldmapManager;
		
		// init
		_tileWidth = tileWidth;
		_tileHeight = tileHeight;
		_tileScale = new Vector3(_tileWidth, _tileHeight, 1.0f);
		_lineMaterial = lineMaterial;
		
		// get pathfinding
		_pathSystemManager = new PathSystemManager();
		_pathtilesGroup = pathtilesGroup;
		
		PathFinderReady = false;
		
		_watchTowerManager = watchTowerManager;
		
		// event registration
		SettlementControl.OnSettlementBGClicked += BackgroundClick;
		// Tower changes update only the detection points of public paths.
		WatchTowerManager.OnWatchTowerChangeDelegate += RecalcPublicPathsDetectionPoint;

		_tutorialManager = ClientSingleton.Instance.TutorialManager;
	}
	
	~UIPathManager()
	{
		// Without this unsubscription the static event would keep calling BackgroundClick on this
		// instance.
		SettlementControl.OnSettlementBGClicked -= BackgroundClick;
		_markerClickMethod = null;
        _watchTowerManager = null;
		_planningPath = null;		
		if(_nonPlanningPaths != null) {
			_nonPlanningPaths.Clear();
			_nonPlanningPaths = null;
		}
		
		_worldmapManager = null;
		_pathSystemManager = null;
		_stateManager = null;
	}
	
	public void ClearAllPaths(bool clearPlanningPath = true)
	{
		// Any open info panel belongs to a path that is about to disappear, so it is closed first.
		HideMarkerInfo();
		
		// ClearPath runs on every path while the keys are enumerated. The dictionary is emptied
		// only afterwards so the enumeration is not disturbed.
		foreach(int pathId in _nonPlanningPaths.Keys) {
			_nonPlanningPaths[pathId].ClearPath();
		}
		
		_nonPlanningPaths.Clear();
		
		if(clearPlanningPath) {
			ClearPlannedPath();
		}
	}

	/// <summary>
	/// Registers a click handler that will be invoked when a path marker is clicked. We use this to 
	/// close the speedup panel when a path marker is selected and the panel is open.
	/// </summary>
	/// <param name="callback"></param>
	public void RegisterMarkerInfoClickHandler(OnMarkerInfoClickHandler callback, bool justRemove)
	{
		if(callback != null)
		{
			// Removing first means a handler is never registered twice. With justRemove the call
			// only unregisters it.
			_markerClickMethod -= callback;
			if(!justRemove) {
				_markerClickMethod += callback;
			}
		}
	}
	
	/// <summary>
	/// Return the path from your current position to the target point.
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	public TravelPath GetTravelPath(MapPoint p)
	{
		if(_pathSystemManager != null && p != null)  {
			return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, p), _pathSystemManager.MatrixTopLeft);
		}
		return null;
	}

	/// <summary>
	/// Return the path from your current position to the target Tile.
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public TravelPath GetTravelPath(Tile target)
	{
		if(_pathSystemManager != null && target != null)  {
			return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, new MapPoint(target.X, target.Y)), _pathSystemManager.MatrixTopLeft);
		}
		return null;
	}

	/// <summary>
	/// Return the path from your current position to the target point.
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public TravelPath GetTravelPathFromPoint(MapPoint target)
	{
		if(_pathSystemManager != null)  {
			return NodesToTravelPath(_pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, target), _pathSystemManager.MatrixTopLeft);
		}
		return null;
	}

	/// <summary>
	/// Convert the nodes from pathFinderResult into a TravelPath object with coordinates 
	/// corrected for the matrixTopLeft.
	/// </summary>
	/// <param name="pathFinderResult"></param>
	/// <param name="matrixTopLeft"></param>
	/// <returns></returns>
	public static TravelPath NodesToTravelPath(PathFinderResult pathFinderResult, MapPoint matrixTopLeft)
	{
		if(pathFinderResult == null || matrixTopLeft == null) {
			return null;
		}
		
		List<PathFinderNode> nodes = pathFinderResult.Nodes;
		
		if(nodes == null) {
			return null;
		}
		
		List<MapPoint> points = new List<MapPoint>();
		
		if(nodes.Count > 0)
		{
			// The pathfinder nodes run from the destination back to the start, so walking them
			// backwards gives points in travel order, start first.
			for(int i = nodes.Count - 1; i >= 0; --i)
			{
				// Nodes are relative to the pathfinding matrix. Adding matrixTopLeft gives map
				// coordinates: top-left (100,200) and node (3,4) give point (103,204).
				points.Add(new MapPoint(matrixTopLeft.X + nodes[i].X, matrixTopLeft.Y + nodes[i].Y));
			}
		}
		
		return new TravelPath(points);
	}

	/// <summary>
	/// Converts points into nodes with matrix-based coordinates.
	/// </summary>
	/// <returns>The points to nodes.</returns>
	/// <param name="travelPath">Travel path.</param>
	/// <param name="matrixTopLeft">Matrix top left.</param>
	private List<PathFinderNode> PointsToNodes(List<MapPoint> travelPath, MapPoint matrixTopLeft)
	{
		// With fewer than two points there is no line to draw, so callers get null and draw
		// nothing.
		if(travelPath.Count < 2) {
			return null;
		}
		
		List<PathFinderNode> nodes = new List<PathFinderNode>();
		
		PathFinderNode prev = new PathFinderNode();
		// Nodes are built from the last point back to the first. The first node's parent is the
		// last point, in matrix coordinates.
		prev.PX = travelPath[travelPath.Count - 1].X - matrixTopLeft.X;
		prev.PY = travelPath[travelPath.Count - 1].Y - matrixTopLeft.Y;
		
		int intMapX = 0;
		int intMapY = 0;
		
		for(int i = travelPath.Count - 1; i >= 0; --i)
		{
			MapPoint p = travelPath[i];
			
			if(i != travelPath.Count - 1) {
				
				// Fills any gap between consecutive points one tile at a time. X and Y each move
				// at most one per step, so diagonal steps are allowed. Going from (12,10) to
				// (10,10) adds (11,10) and then (10,10).
				while(intMapX != p.X || intMapY != p.Y)
				{
					if(intMapX < p.X) {
						intMapX++;
					} else if(intMapX > p.X) {
						intMapX--;
					}
					
					if(intMapY < p.Y) {
						intMapY++;
					} else if(intMapY > p.Y) {
						intMapY--;
					}
					
					PathFinderNode newNode = new PathFinderNode();
					// Each node's own position is the previous node's parent, so the chain links
					// each tile to the next one toward the start.
					newNode.X = prev.PX;
					newNode.Y = prev.PY;
					newNode.PX = intMapX - matrixTopLeft.X;
					newNode.PY = intMapY - matrixTopLeft.Y;
					nodes.Add(newNode);
					prev = newNode;
				}
			}
			intMapX = p.X;
			intMapY = p.Y;
		}
		
		// The final node is the first point and has no parent set, which ends the chain.
		PathFinderNode n = new PathFinderNode();
		n.X = travelPath[0].X - matrixTopLeft.X;
		n.Y = travelPath[0].Y - matrixTopLeft.Y;
		
		nodes.Add(n);
		
		return nodes;
	}

	// The portal locations are cached to avoid frame rate hits when scrolling.
	public static List<TravelPath> s_cachedHomePortalPaths = new List<TravelPath>();
	public static Dictionary<MapPoint, MapPoint> s_cachedHomePortalRegions = new Dictionary<MapPoint, MapPoint>();

	public static void ClearPortalPathCache()
	{
		s_cachedHomePortalPaths.Clear();
		s_cachedHomePortalRegions.Clear();
	}

	public void PopulatePathfindingMatrix(RealmData realmData, MapPoint centerPoint)
	{
		_playerLocationPoint = centerPoint;
		_pathSystemManager.PopulatePathfindingMatrix(realmData, centerPoint);

		CacheHomePortalPaths(realmData);

		// This is set only after the matrix is populated. Until then CreatePlanningPathToTarget
		// draws nothing and returns -1.
		PathFinderReady = true;
	}

	private bool _preCalcingPaths = false;

	private void CacheHomePortalPaths(RealmData data)
	{
		// Only cache home realms paths, because portals are never active on foreign realms.
		if(data.IsLocalRealm && s_cachedHomePortalPaths.Count == 0 && !_preCalcingPaths)
		{
			_preCalcingPaths = true;

			List<Tile> portals = new List<Tile>();
			// The lower-right bound is exclusive on both axes.
			for(int i = data.BoundsUpperLeft.Y; i < data.BoundsLowerRight.Y; ++i) {
				for(int j = data.BoundsUpperLeft.X; j < data.BoundsLowerRight.X; ++j) {
					Tile tile = data.GetTile(j, i);
					if(tile != null && tile.IsPortal()) {
						portals.Add(tile);
					}
				}
			}

			// This reduces to MatrixTopLeft minus BoundsUpperLeft. The paths below are built
			// against BoundsUpperLeft, so adding this offset leaves them at MatrixTopLeft plus
			// node. With matrix X 50 and bounds X 40 the offset is 10, and node 3 becomes 40 + 3 +
			// 10 = 53.
			int posX = _pathSystemManager.MatrixTopLeft.X - _playerLocationPoint.X - (data.BoundsUpperLeft.X - _playerLocationPoint.X);
			int posY = _pathSystemManager.MatrixTopLeft.Y - _playerLocationPoint.Y - (data.BoundsUpperLeft.Y - _playerLocationPoint.Y);

			foreach(Tile portal in portals)
			{
				if(data.IsPortalEnabled(portal))
				{
					PathFinderResult result = _pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, portal.Point);

					// We need to cache the portal paths as absolute matrix-based coordinates.
					TravelPath path = NodesToTravelPath(result, data.BoundsUpperLeft);
					if(path == null) {
						continue;
					}
					
					// Offset the coordinates for the cache
					for(int j = 0; j < path.Points.Count; ++j) {
						MapPoint p = path.Points[j];
						path.Points[j] = new MapPoint(p.X + posX, p.Y + posY);
					}
					
					s_cachedHomePortalPaths.Add(path);
					// Dictionary.Add throws if a portal point is already a key, so each portal may
					// appear only once per fill.
					s_cachedHomePortalRegions.Add(portal.Point, data.GetPortalTarget(portal));
				}
			}

			_preCalcingPaths = false;
		}
	}
	
	/// <summary>
	/// Creates the planning path to the target.
	/// </summary>
	/// <returns>The planning path.</returns>
	/// <param name="endTilePos">End tile position.</param>
	public float CreatePlanningPathToTarget(MapPoint endTilePos, MapPoint portal)
	{
		// -1 means no path was computed: the pathfinder is not ready, or it returned no result.
		float length = -1.0f;
		if(PathFinderReady)
		{
			PathFinderResult result = null;
			DynamicTileRender.AddDebugPoint(_playerLocationPoint, Color.red);
			
			if(portal == null)
			{
				result = _pathSystemManager.FindPathBetweenTiles(_playerLocationPoint, endTilePos);
			}
			else
			{
				// When a portal is given, the route runs from endTilePos to the portal, not from
				// the player's location.
				result = _pathSystemManager.FindPathBetweenTiles(endTilePos, portal);
			}
			
			if(result != null)
			{
				length = result.Length;
				List<PathFinderNode> points = result.Nodes;
				// A single node cannot form a line, but its length is still returned.
				if(points != null && points.Count > 1) {
					MakePlanningPath(points, _pathSystemManager.MatrixTopLeft, _pathtilesGroup);
				}
			}
		}
		return length;
	}
	
	private void RecalcPublicPathsDetectionPoint(MapPoint kingdomLocation, float r1)
	{
		// notice that there is no safety included against re-assigning a variable here - we don't have to remove any listeners, just update the icons
		foreach(UIPath path in _nonPlanningPaths.Values)
		{
			if(path.PathDisplayType == UIPath.PathType.PublicOutgoing || path.PathDisplayType == UIPath.PathType.PublicReturning)
			{
				path.RecalcPublicPathDetectionPoint(kingdomLocation, r1, _worldmapManager.GetTowerClick().IsCurrentPlayerKing());
			}
		}
	}
	
	public void UpdatePathMarker(int pathId, bool isReturning, float progress, long remainingTime, bool watchTowerDetected = false)
	{
		if(_nonPlanningPaths.ContainsKey(pathId))
		{
			UIPath path = _nonPlanningPaths[pathId];
			// The current player as king sees every marker as detected.
			path.UpdateMarkerPosition(progress, remainingTime, watchTowerDetected || _worldmapManager.GetTowerClick().IsCurrentPlayerKing());
			
			// let the marker know to update its widget info
			if(_markerPanel != null && _pathId.Equals(pathId))
			{			
				// If the marker has left the current grid, the panel following it is closed and
				// tracking stops.
				if(!path.GetMarker().IsInCurrentGrid)
				{
					MapTouchCapture.StopTrackingObject();
					HideMarkerInfo();
				}
				else if(path.Detected)
				{
					MapBackgroundPanel panel = _markerPanel.GetComponent<MapBackgroundPanel>();
					GameObject mainWidget = panel.GetMainWidget();
					if(mainWidget != null)
					{
						ArmyMarkerMainPanel armyPanel = mainWidget.GetComponent<ArmyMarkerMainPanel>();
						// Extra info is added only once, and only for path types that start
						// without it.
						if(!panel.HasExtraInfoWidget())
						{
							if( path.PathDisplayType == UIPath.PathType.IncomingUndetected || 
								path.PathDisplayType == UIPath.PathType.PublicOutgoing || 
								path.PathDisplayType == UIPath.PathType.PublicReturning)
							{
								armyPanel.ShowExtraInfo();
							}
						}
					}
				}
			}
		}
	}
	
	public UIPath GetPath(int pathId)
	{
		if(_nonPlanningPaths.ContainsKey(pathId)) {
			return _nonPlanningPaths[pathId];
		}
		
		return null;
	}
	
	public void ClearPlannedPath()
	{
		if(_planningPath != null) {
			_planningPath.ClearPath();
			_planningPath = null;
		}
	}
	
	public void RemovePath(int pathId)
	{
		if(_nonPlanningPaths.ContainsKey(pathId)) 
		{
			if(_markerPanel != null) 
			{
				// The open panel is closed only when it belongs to the path being removed.
				if(_markerPanel.GetComponent<MapBackgroundPanel>().Id.Equals(pathId))
				{
					HideMarkerInfo();
				}
			}
			_nonPlanningPaths[pathId].ClearPath();
			_nonPlanningPaths.Remove(pathId);
		}
	}	
	
	public Dictionary<int,UIPath> GetAllArmyPaths()
	{
		return _nonPlanningPaths;
	}
	
	public void MakePlanningPath(List<PathFinderNode> pathPoints, MapPoint matrixTopLeft, GameObject parentGroup)
	{
		ClearPlannedPath();
		_planningPath = new UIPath(pathPoints, UIPath.PathType.Planning, PLANNING_PATH_ID, matrixTopLeft, 
		                           parentGroup, _lineMaterial, _tileScale);
	}
	
	public void MakePathWithoutMarker(List<PathFinderNode> pathPoints, UIPath.PathType pathType, int pathId, MapPoint matrixTopLeft, GameObject parentGroup)
	{
		UIPath path = new UIPath(pathPoints, pathType, pathId, matrixTopLeft, parentGroup, _lineMaterial, _tileScale);
		// Throws on a duplicate pathId, as in MakePathWithMarker.
		_nonPlanningPaths.Add(pathId, path);
	}
	
	public GameObject MakePathWithMarker(List<PathFinderNode> pathPoints, UIPath.PathType pathType, int pathId, MapPoint matrixTopLeft, 
	                                     GameObject parentGroup, PathMarkerData pathMarkerData)
	{
		UIPath path = new UIPath(pathPoints, pathType, pathId, matrixTopLeft, parentGroup, _lineMaterial, _tileScale);
		// Dictionary.Add throws on a duplicate pathId. The AddArmyPath methods check ContainsKey
		// before they get here.
		_nonPlanningPaths.Add(pathId, path);
		
		UIPathMarker marker = path.AddMarker(pathMarkerData);
		
		// register click handler
		UIEventListener listener = UIEventListener.Get(marker.gameObject);
		// Removing before adding keeps one click subscription per marker even if this runs again
		// on the same object.
		listener.onClick -= OnMarkerClicked;
		listener.onClick += OnMarkerClicked;
		
		// Public paths need their watch tower detection point worked out as soon as they exist,
		// not only when a tower changes.
		if(pathType == UIPath.PathType.PublicOutgoing || pathType == UIPath.PathType.PublicReturning) {
			path.RecalcPublicPathDetectionPoint(_watchTowerManager.KingdomLocation, _watchTowerManager.R1, _worldmapManager.GetTowerClick().IsCurrentPlayerKing());
		}
		
		if(pathType == UIPath.PathType.IncomingDetected) {
			path.Detected = true;
		}

		return marker.gameObject;
	}
	
	/// <summary>
	/// Removes the finished army paths.
	/// If the player does not have an incoming attack anymore or the attack has returned, remove that path.
	/// </summary>
	public void RemoveFinishedArmyPaths(List<int> travellingArmyIds, List<int> attackingArmyIds, List<int> gatheringArmyIds, 
	                                    List<int> returningArmyIds, List<BattleImpl> allIncomingAttacks, List<int> publicPathIds)
	{		
		// Copy the keys first, because RemovePath removes entries from _nonPlanningPaths and a
		// dictionary cannot change while its keys are being enumerated.
		List<int> pathIds = new List<int>(_nonPlanningPaths.Keys);
		
		foreach(int pathId in pathIds)
		{
			bool found = false;
			foreach(BattleImpl attack in allIncomingAttacks)
			{
				// Incoming attack paths are keyed by the hash code of the battle id. A matching
				// attack that is still travelling keeps its path even when its id is in none of
				// the army lists below.
				if(pathId.Equals(attack.Id().GetHashCode())) {
					if(!attack.IsTravelling())
					{
						RemovePath(pathId);
					}
					
					found = true;
					break;
				}
			}
			
			// A path survives only if some incoming attack or one of the id lists still claims it.
			if(!found 
			   && !travellingArmyIds.Contains(pathId) 
			   && !attackingArmyIds.Contains(pathId) 
			   && !gatheringArmyIds.Contains(pathId) 
			   && !returningArmyIds.Contains(pathId)
			   && !publicPathIds.Contains(pathId))
			{
				RemovePath(pathId);
			}
		}
	}
	
	private void HideMarkerInfo() 
	{
		if(_markerPanel != null) 
		{
			_stateManager.HideUI( _markerPanel );
			_markerPanel = null;
			// Resetting to -1 makes IsShowingInfo false for any real path id.
			_pathId = -1;
		}
		MapTouchCapture.StopTrackingObject();
	}

	private void BackgroundClick()
	{
		HideMarkerInfo();
	}

	public void ShowInfo(GameObject marker)
	{
		OnMarkerClicked(marker);
	}

	public bool IsShowingInfo(int id)
	{
		return (_markerPanel != null) && _pathId.Equals(id);
	}

	public void OnMarkerClicked(GameObject marker)
	{
		// Marker clicks are ignored until the tutorial is complete.
		if (!_tutorialManager.TutorialComplete) return;
		
		if (_markerClickMethod != null)
		{
			// External handlers run before the panel opens, for example to close other widgets.
			_markerClickMethod.Invoke(marker);
		}
		
		// While the viewed realm is closing, no info opens. The alert's callback pans the map home
		// instead.
		if(!_worldmapManager.IsViewingRealmClosingSoon())
		{
			CreateInfo(marker);
		}
		else
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, // type: 'alert' or 'confirm'
			                    L10NUtils.Localize("popup_realm_unavailable_title"),	            // title text
			                    L10NUtils.Localize("popup_realm_unavailable_text"), // message text
			                    MoveHomeCalback, 0L, false); // callback
		}		
	}
	
	private void MoveHomeCalback(Alert.Action action)
	{
		_worldmapManager.PanHome();
	}
	
	private void CreateInfo(GameObject marker)
	{
		if(marker == null) {
			return;
		}
		
		UIPathMarker pathMarker = marker.GetComponent<UIPathMarker>();
		
		if(marker == null || pathMarker == null || pathMarker.PathMarkerData == null) {
			return;
		}

		PathMarkerData data = pathMarker.PathMarkerData;

		MapBackgroundPanel.InitArgs args = new MapBackgroundPanel.InitArgs();
		args.infoAlignment = MapBackgroundPanel.ExtraInfoAlignment.APPEAR_ON_RIGHT;
		args.icon = string.Empty;
		string attackerUserId = string.Empty;
		bool detached = false;
		bool showExtraInfo = false;
		
		if(data.IsIncoming() || data.IsDetectedIncoming())
		{
			attackerUserId = data.Battle.GetAttackerUserId();
			detached = data.IsDetectedIncoming();
			showExtraInfo = !data.IsDetectedIncoming();
		}
		else if(data.PublicPath != null)
		{
			attackerUserId = data.PublicPath.Attacker;
			detached = data.PublicDetected;
			showExtraInfo = true;
		}
		else
		{
			attackerUserId = data.OurKingdomId;
			detached = true;
			showExtraInfo = true;
		}
		
		ArmyMarkerMainPanel mainPanel = Utilities.InstantiatePrefab("ArmyMarkerMainPanel").GetComponent<ArmyMarkerMainPanel>();
		mainPanel.SetData(attackerUserId, data.GetCommanderId(), detached, showExtraInfo ? ArmyMarkerMainPanel.ExtraInfoType.TARGET : ArmyMarkerMainPanel.ExtraInfoType.INCOMING );
		args.mainWidget = mainPanel;
		args.bg = showExtraInfo ? MapBackgroundPanel.BackgroundType.NORMAL : MapBackgroundPanel.BackgroundType.WARNING;
		
		_pathId = data.PathId;
		_markerPanel = _stateManager.InstantiateUI( "MapBackgroundPanel", args );
		// If the panel could not be created, the main widget is destroyed so it is not left in the
		// scene.
		if( _markerPanel == null ) {
			GameObject.Destroy(mainPanel.gameObject);
			mainPanel = null;
			return;
		}		
		
		mainPanel.MapPanel = _markerPanel.GetComponent<MapBackgroundPanel>();
		// The panel's Id lets RemovePath find out which path the open panel belongs to.
		_markerPanel.GetComponent<MapBackgroundPanel>().Id = _pathId;

		// show Army info window.
		_stateManager.ShowUI(_markerPanel);
	}
	
	/// <summary>
	/// Adds the line with the marker.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="type">Type.</param>
	/// <param name="pathId">Path identifier.</param>
	public void AddArmyPathWithMarker(List<MapPoint> path, UIPath.PathType type, int pathId, 
	                                  PathMarkerData pathMarkerData, bool showMarkerInfo = false)
	{
		// A path id already drawn is skipped, which also keeps MakePathWithMarker from adding a
		// duplicate key.
		if(!_nonPlanningPaths.ContainsKey(pathId) && path != null) 
		{
			List<PathFinderNode> points = PointsToNodes(path, _pathSystemManager.MatrixTopLeft);
			
			if(points != null && points.Count > 1) {
				GameObject newMarker = MakePathWithMarker(points, type, pathId, _pathSystemManager.MatrixTopLeft, _pathtilesGroup, pathMarkerData);
				
				if(showMarkerInfo) {
					ShowInfo(newMarker);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds the line without the marker.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="type">Type.</param>
	/// <param name="pathId">Path identifier.</param>
	public void AddArmyPathWithoutMarker(List<MapPoint> path, UIPath.PathType type, int pathId)
	{
		if(!_nonPlanningPaths.ContainsKey(pathId) && path != null) 
		{
			List<PathFinderNode> points = PointsToNodes(path, _pathSystemManager.MatrixTopLeft);
			
			if(points != null && points.Count > 1) {
				MakePathWithoutMarker(points, type, pathId, _pathSystemManager.MatrixTopLeft, _pathtilesGroup);
			}
		}
	}
}
