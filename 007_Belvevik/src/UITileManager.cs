/*
 * Keeps the world map's tile display in step with realm data and the camera's visible tile
 * rectangle. Static terrain and optional empty plots are baked into cached per-area meshes and
 * merged into a single mesh for each mesh group. Interactive tiles (kingdoms, resources, shrines,
 * towers, PVE spawns) live in 25×25 chunks keyed by their top-left tile. The first refresh starts
 * coroutines that poll kingdom data, and Update draws the last visible chunks and army markers
 * each frame. UpdateGrid must supply realm data before anything creates chunks or meshes, because
 * those paths read _realmData without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.View.WorldMap;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

public class UITileManager
{
	/// <summary>
	/// Constants shared by chunk snapping: ChunkSize is the edge length in tiles of every chunk.
	/// </summary>
	private const int ExtraTiles = 2;
	private const int ChunkSize = 25;
	
	/// <summary>
	/// Half of the 128-unit tile edge used in CreateTerrainMesh, so each quad spans ±64 around the
	/// tile centre.
	/// </summary>
	private Vector2 _halfTileVector = Vector2.zero;
	
	private RealmData _realmData;
	private List<Target> _pveTargets;
	private List<Tile> _resourceTiles;
	private List<Tile> _shrineTiles;
	/// <summary>
	/// Army markers keyed by their path; UpdateArmies diffs the incoming paths against these keys.
	/// </summary>
	private Dictionary<UIPath, DigitArmyMarker> _armyPaths;
	/// <summary>
	/// UV rectangles from every mesh group's atlas, keyed by sprite name; CreateTerrainMesh looks
	/// up "TypeId_Variation" keys here.
	/// </summary>
	private Dictionary<string, Rect> _tileUVs;
	private StringBuilder _sb = new StringBuilder(10);	
	private static readonly string TILE_SEPERATOR = "_";
	
	/// <summary>
	/// Chunks keyed by top-left tile, always a multiple of ChunkSize on both axes (see
	/// TileToChuckId).
	/// </summary>
	private Dictionary<MapPoint, UITileChunk> _chunks = new Dictionary<MapPoint, UITileChunk>();
	
	/// <summary>
	/// Coroutine intervals in seconds: own kingdom every 1 s, visible kingdoms every 5 s.
	/// </summary>
	private readonly float RefreshPlayerTileTimeout = 1f;
	private readonly float VisibleChunksRefreshTimeout = 5f;
	private readonly float RefreshGridTimeout = 60f;
	
	// Tile rending sets
	private HashSet<MapPoint> _pveTilePositionSet;
	private HashSet<MapPoint> _resourceTilePositionSet;
	/// <summary>
	/// Mesh ids most recently combined into the meshes; ShowTileMeshes rebuilds only when a needed
	/// id is not in this list.
	/// </summary>
	private List<MapPoint> _terrainMeshesShowing;
	MapRect _tileCoordinateSpaceRect;
	/// <summary>
	/// Starts as an all-zero rect so the first non-forced ShowInteractiveTiles with a different
	/// rect still proceeds.
	/// </summary>
	MapRect _previousVisbleRect;
	bool _showEmptyTiles;
	
	private Dictionary<MeshGroup.MeshGroupType, MeshGroup> _meshGroups;		
	
	private DynamicTileRender _DynamicTileRenderer;
	private WorldMapManager _worldMapManager;
	
	
	
	/// <summary>
	/// Guards the coroutine loops and ensures UpdateTileSpaceRect starts them only once until
	/// RemoveCoroutines clears it.
	/// </summary>
	bool _periodicRefreshStarted;
	
	private bool _showPortals = true;
	
	/// <summary>
	/// One shared tile object for the local player's kingdom, reused whenever SetTile meets the
	/// player's kingdom tile.
	/// </summary>
	private DigitKingdomTile _playerKingdomTile;
    private string _userId;
	private KingdomInfo _playerKingdomInfo = new KingdomInfo();
	
	private MapRect _visibleRect;
	/// <summary>
	/// Chunks chosen by the last UpdateChunks; Update draws these and
	/// RefreshVisibleChunksKingdomData polls them. Null until the first visible-rect pass.
	/// </summary>
	private List<UITileChunk> lastVisibleChunks;
	
	public UITileManager(WorldMapManager worldMapManager, List<MeshRenderer> dynamicTileMeshRenderers, Material fontMat, UIAtlas tileAtlas, UIAtlas mapAtlas, UIAtlas sigilAtlas, MeshFilter meshFilter, MeshFilter openTileMeshFilter)
	{
		// The user id is read once here and compared later to decide whether a tile belongs to the
		// local player.
		_worldMapManager = worldMapManager;
        _userId = _worldMapManager.GetUserId();
		
		// The renderer owns the font material and atlases that every tile and army marker
		// constructor below receives.
		_DynamicTileRenderer = new DynamicTileRender(dynamicTileMeshRenderers, 1000, fontMat, mapAtlas, sigilAtlas);
		
		_pveTargets = new List<Target>();
		_resourceTiles = new List<Tile>();
		_shrineTiles = new List<Tile>();
		_armyPaths = new Dictionary<UIPath, DigitArmyMarker>();
		_pveTilePositionSet = new HashSet<MapPoint>();
		_resourceTilePositionSet = new HashSet<MapPoint>();
		_terrainMeshesShowing = new List<MapPoint>();
		
		// This is polymorphic: terrain, open tiles
		_meshGroups = new Dictionary<MeshGroup.MeshGroupType, MeshGroup>(MeshGroup.GroupTypeCount);
		// Both groups must exist before CreateTileUVDictionary runs, since it reads each group's
		// atlas.
		_meshGroups.Add(MeshGroup.MeshGroupType.ENVIRONMENT, new MeshGroup(meshFilter, tileAtlas, MeshGroup.MeshGroupType.ENVIRONMENT));
		_meshGroups.Add(MeshGroup.MeshGroupType.OPEN_TILE, new MeshGroup(openTileMeshFilter, mapAtlas, MeshGroup.MeshGroupType.OPEN_TILE));
		
		_halfTileVector = new Vector2(64f, 64f);
		
		// Subscribing to the static event ties this instance's lifetime to MapControl until
		// RemoveCoroutines or the finalizer unsubscribes.
		MapControl.OnWorldTileSpaceRectChange += OnWorldTileRectUpdated;
		_tileCoordinateSpaceRect = MapTouchCapture.GetWorldTileSpaceRect();
		_previousVisbleRect = new MapRect(0, 0, 0, 0);
		
		CreateTileUVDictionary();
	}
	
	public void RemoveCoroutines()
	{
		// Clearing the flag makes both polling loops exit at their next check rather than
		// immediately.
		_periodicRefreshStarted = false;
		MapControl.OnWorldTileSpaceRectChange -= OnWorldTileRectUpdated;
	}
	
	/// <summary>
	/// Gates ShowInteractiveTiles; ClearChunks sets it false and callers must set it true again
	/// before chunks are rebuilt.
	/// </summary>
	public bool Ready { get; set; }
	
	/// <summary>
	/// The handler is removed here and in RemoveCoroutines; the static MapControl event keeps this
	/// instance reachable until the handler is removed.
	/// </summary>
	~UITileManager()
	{
		MapControl.OnWorldTileSpaceRectChange -= OnWorldTileRectUpdated;
		
		RemoveCoroutines();
		
		if (_pveTargets != null)
		{
			_pveTargets.Clear();
			_pveTargets = null;
		}
		if (_resourceTiles != null)
		{
			_resourceTiles.Clear();
			_resourceTiles = null;
		}
		if (_shrineTiles != null)
		{
			_shrineTiles.Clear();
			_shrineTiles = null;
		}
		if (_armyPaths != null)
		{
			_armyPaths.Clear();
			_armyPaths = null;
		}
		if (_tileUVs != null)
		{
			_tileUVs.Clear();
			_tileUVs = null;
		}
		if (_pveTilePositionSet != null)
		{
			_pveTilePositionSet.Clear();
			_pveTilePositionSet = null;
		}
		if (_resourceTilePositionSet != null)
		{
			_resourceTilePositionSet.Clear();
			_resourceTilePositionSet = null;
		}
		if (_terrainMeshesShowing != null)
		{
			_terrainMeshesShowing.Clear();
			_terrainMeshesShowing = null;
		}
		if (_meshGroups != null)
		{
			_meshGroups.Clear();
			_meshGroups = null;
		}
		if (_chunks != null)
		{
			_chunks.Clear();
			_chunks = null;
		}

		_realmData = null;
		_DynamicTileRenderer = null;
		_playerKingdomTile = null;
		_worldMapManager = null;
	}
	
	public void ShowPortals(bool show)
	{
		// A forced refresh only happens when the value actually changes.
		if(_showPortals != show)
		{
			_showPortals = show;
			UpdateTileSpaceRect(true);
		}
	}
	
	public void ShowEmptyTiles(bool show)
	{
		_showEmptyTiles = show;
		if(!show)
		{
			// Hiding empty plots clears the open-tile group right away; showing them relies on the
			// forced refresh below to recombine that group.
			_meshGroups[MeshGroup.MeshGroupType.OPEN_TILE].Clear(true);
		}
		UpdateTileSpaceRect(true);
	}
	
	public void ClearAllianceInfluence()
	{
		DigitKingdomTile.ClearAllianceInfluence();
	}
	
	public void ShowAllianceInfluence(string allianceId, AllianceInfo alliance)
	{
		DigitKingdomTile.ShowAllianceInfluence(allianceId, alliance);
	}
	
	/// <summary>
	/// A forced refresh rebuilds meshes and chunk visibility even when the visible rect has not
	/// moved.
	/// </summary>
	public void Refresh(bool force = false)
	{
		UpdateTileSpaceRect(force);
	}
	
	public void ClearChunks()
	{
		// Disables ShowInteractiveTiles until Ready is set again, so chunks are not recreated
		// mid-reset.
		Ready = false;
		
		foreach(UITileChunk chunk in _chunks.Values)
        {
            foreach(DigitBaseTile tile in chunk.Tiles)
            {
				if(chunk != null)
				{
					tile.ReleaseSigilSprite();
				}
            }
        }
		
		// Markers are dropped here too, so the next UpdateArmies treats every path as new.
		_armyPaths.Clear();
        foreach (UITileChunk chunk in _chunks.Values)
        {
            chunk.ProcessErrorTiles();
        }
        // Chunks are rebuilt on demand later by GetOrCreateChunk, which rescans realm data for
        // spawn points.
        _chunks.Clear();
		_resourceTiles.Clear();		
	}
	
	public void ClearMeshes()
	{
		if(_meshGroups != null)
		{
			foreach (KeyValuePair<MeshGroup.MeshGroupType, MeshGroup> entry in _meshGroups)
			{
				if(entry.Value != null)
					entry.Value.Clear(true);
			}
		}
	}
	
	public bool IsPositionEmpty(int tileX, int tileY)
	{
		// Answers from realm data, not chunks, so a point with no realm tile counts as empty even
		// if a PVE marker is drawn there.
		Tile tile = _realmData.GetTile(tileX, tileY);
		return (tile == null);
	}
	
	private void OnWorldTileRectUpdated(MapRect wTileRect)
	{
		
		// With empty plots shown, a forced pass runs first so the open-tile mesh is recombined;
		// the following non-forced pass then finds nothing changed.
		if(_showEmptyTiles)
		{
			UpdateTileSpaceRect(true);
		}
		
		UpdateTileSpaceRect(false);
	}
	
	public void UpdateGrid(RealmData realmData)
	{
		// Replaces the realm data that chunk creation and mesh building read, then forces a full
		// refresh.
		_realmData = realmData;
		UpdateTileSpaceRect(true);
	}
	
	/// <summary>
	/// Set difference by UIPath equality. Example: known {A, B}, incoming {B, C} gives newPathIds
	/// {C} and oldPathIds {A}; B keeps its existing marker, C gets a new one and A's is removed.
	/// </summary>
	public void UpdateArmies(Dictionary<int, UIPath> armyPaths)
	{
		// generate new paths based on diferences between new paths and last known paths
		List<UIPath> newPathIds = new List<UIPath>();
		List<UIPath> oldPathIds = new List<UIPath>();
		
		newPathIds.AddRange(armyPaths.Values);
		oldPathIds.AddRange(_armyPaths.Keys);
		
		foreach(UIPath path in _armyPaths.Keys)
		{
			if(newPathIds.Contains(path))
			{
				newPathIds.Remove(path);
			}
		}
		
		foreach(UIPath path in armyPaths.Values)
		{
			if(oldPathIds.Contains(path))
			{
				oldPathIds.Remove(path);
			}
		}
		
		foreach(UIPath path in newPathIds)
		{
			bool isJourney = true;
			// New markers are journeys only within the first 4 seconds after the level loads;
			// after that every new marker gets isJourney false.
			if(Time.timeSinceLevelLoad > 4) // if we are in the eay phases of initial load, then draw the attacking path.
			{
				isJourney = false;
			}
			// If armyPaths holds two equal paths that are not yet known, the second Add throws on
			// the duplicate key.
			_armyPaths.Add(path, new DigitArmyMarker(path, WorldMapMediator.GridUpperLeft, isJourney, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas));
		}
		
		foreach(UIPath path in oldPathIds)
		{
			_armyPaths.Remove(path);
		}
	}
	
	private void CreateCRTile(Tile resourceTile, UITileChunk chunk)
	{
		ResourceTileDescriptor resourceTileDescriptor = resourceTile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>();
		DigitCRTTile crTile = new DigitCRTTile(resourceTileDescriptor.Resource,
												resourceTileDescriptor.Level,
												resourceTile.ConquerableTileData.UserId,
												(resourceTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED),
												resourceTile.Point,
												_realmData.BoundsUpperLeft,
												_DynamicTileRenderer.FontMat,
												_DynamicTileRenderer.MapAtlas,
												_DynamicTileRenderer.SigilAtlas);
		
		// Only occupied tiles need owner data. The local player's info is applied synchronously
		// from the cached copy, while other owners are requested and applied through the tile's
		// callback.
		if (resourceTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED)
		{
			if (_userId == crTile.UserID)
			{
				crTile.KingdomInfoRecievedCallback(crTile.UserID, _playerKingdomInfo);
			}
			else
			{
				_worldMapManager.RequestKingdomInfo(crTile.UserID, crTile.KingdomInfoRecievedCallback);
			}
		}
		
		// The new tile is added only if the point is still free, so an existing tile at that point
		// is kept.
		if(chunk.GetTile(resourceTile.Point) == null)
		{
			chunk.AddTile(crTile);
		}
	}
	
	private void CreateShrineTile(Tile conquerableTile, UITileChunk chunk)
	{
		ShrineTileDescriptor descriptor = conquerableTile.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>();
		DigitShrineTile shrineTile = new DigitShrineTile(descriptor.Type,
														conquerableTile.ConquerableTileData.UserId,
														(conquerableTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED),
														conquerableTile.Point,
														_realmData.BoundsUpperLeft,
														_DynamicTileRenderer.FontMat,
														_DynamicTileRenderer.MapAtlas,
														_DynamicTileRenderer.SigilAtlas);
		
		// Same ownership handling as CreateCRTile: cached info for the local player, asynchronous
		// request for others.
		if (conquerableTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED)
		{
			if (_userId == shrineTile.UserID)
			{
				shrineTile.KingdomInfoRecievedCallback(shrineTile.UserID, _playerKingdomInfo);
			}
			else
			{
				_worldMapManager.RequestKingdomInfo(shrineTile.UserID, shrineTile.KingdomInfoRecievedCallback);
			}
		}
		
		if (chunk.GetTile(conquerableTile.Point) == null)
		{
			chunk.AddTile(shrineTile);
		}
	}

    public void LoadUIGrid(List<Tile> dynamicTiles, List<Target> staticTargets)
    {
		// Emptying the previous targets makes UpdateStaticTargets diff against an empty list on a
		// fresh load.
		_pveTargets.Clear();
		UpdateStaticTargets(staticTargets);

        foreach (Tile tile in dynamicTiles)
        {
            SetTile(tile);
        }
    }
	
	public void UpdateStaticTargets(List<Target> staticTargets)
	{
		// A null list leaves both the tiles and _pveTargets unchanged.
		if(staticTargets != null)
		{
			List<Target> tilesToAdd;
			List<Target> tilesToRemove;
			List<Target> tilesToUpdate;
			// Splits the incoming targets against the previous list into targets to add, remove
			// and update.
			Utilities.CreateDiffLists<Target>(staticTargets, _pveTargets, out tilesToAdd, out tilesToRemove, out tilesToUpdate);
			
			foreach (Target target in tilesToAdd)
			{
				// GetOrCreateChunk may build the chunk here and pre-populate its spawn-point PVE
				// tiles, which is why an existing PVE tile is often found and reused.
				UITileChunk chunk = GetOrCreateChunk(target.Position.X, target.Position.Y);
				DigitBaseTile tile = chunk.GetTile(target.Position);
				
				DigitPVETile pveTile = tile as DigitPVETile;
				if (pveTile != null)
				{
					//We have a PVE tile already there. Know we are going to make this location empty.
					pveTile.SetAll(target.ResourceType, target.Level, true);
					pveTile.SetTilePosition(target.Position, _realmData.BoundsUpperLeft);
				}
				else
				{
					DigitPVETile newPveTile = new DigitPVETile(target.ResourceType, target.Level, target.Position, _realmData.BoundsUpperLeft, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas,_DynamicTileRenderer.SigilAtlas);
					chunk.AddTile(newPveTile);
				}
			}
			
			foreach (Target target in tilesToRemove)
			{
				UITileChunk chunk = GetOrCreateChunk(target.Position.X, target.Position.Y);
				DigitBaseTile tile = chunk.GetTile(target.Position);
				DigitPVETile pveTile = tile as DigitPVETile;
				if (pveTile != null)
				{
					//This is the tile that is empty. We know that it is empty
					pveTile.SetEmpty();
				}
			}
			
			foreach (Target target in tilesToUpdate)
			{
				UITileChunk chunk = GetOrCreateChunk(target.Position.X, target.Position.Y);
				DigitBaseTile tile = chunk.GetTile(target.Position);
				DigitPVETile pveTile = tile as DigitPVETile;
				if (pveTile != null)
				{
					pveTile.SetAll(target.ResourceType, target.Level, false);
				}
			}
			
			// Stores a copy, so later changes to the caller's list do not alter the next diff.
			_pveTargets = new List<Target>(staticTargets);
		}
	}
	
	public void ClearTiles(List<MapPoint> tilesToRemove)
	{

        foreach (MapPoint mapPoint in tilesToRemove)
        {
			// Uses GetChunk rather than GetOrCreateChunk so removing tiles never creates chunks;
			// points in absent chunks are skipped.
			UITileChunk chunk = this.GetChunk(mapPoint.X, mapPoint.Y);
			if(chunk == null)
				continue;
			
			DigitBaseTile tile = chunk.GetTile(mapPoint);
			if (tile != null)
			{
				chunk.RemoveTile(tile);	
			}
        }
	}
	
	public void UpdateTiles(List<Tile> tilesToUpdate)
	{
        foreach(Tile tile in tilesToUpdate)
        {
            SetTile(tile);
        }
	}
	
	private void SetTile(Tile tile)
	{
		if (tile == null)
		{
			Debug.LogError("Tile is null");
			return;
		}
		
        UITileChunk chunk = GetOrCreateChunk(tile.Point.X, tile.Point.Y);
		// Whatever tile already occupies the point is removed first, so a type not handled by the
		// switch leaves the point empty.
		DigitBaseTile chunkTile = chunk.GetTile(tile.Point);
		
		if(chunkTile != null)
		{
			chunk.RemoveTile(chunkTile);	
		}
		
		switch(tile.Type)
		{
		case TileType.Conquerable:
            ConquerableTileData tileData = tile.ConquerableTileData;
			switch(tileData.Type)
			{
			case ConquerableType.Resource:
				CreateCRTile(tile, chunk);
			break;
			case ConquerableType.Shrine:
				CreateShrineTile(tile, chunk);
			break;
			case ConquerableType.RealmTower:
				// Towers register click colliders and hand their tile to the tower click handler
				// before a map tile is created.
				_worldMapManager.SetTowerClickColliders(tile.Point);
				_worldMapManager.GetTowerClick().SetTowerTile(tile);
				DigitTowerTile towerTile = new DigitTowerTile(new MapPoint(tile.X, tile.Y), _realmData.BoundsUpperLeft, _worldMapManager.GetTowerClick(), _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
				_worldMapManager.RequestKingdomInfo(tileData.UserId, towerTile.KingdomInfoRecievedCallback);
				
				chunk.AddTile(towerTile);
			break;
			case ConquerableType.RealmTowerDefence:
				
				// Defence tiles only feed the tower click handler; no map tile is added to the
				// chunk.
				_worldMapManager.GetTowerClick().AddWallTile(tile);
				if (!string.IsNullOrEmpty(tile.ConquerableTileData.UserId))
				{
					_worldMapManager.RequestKingdomInfo(tile.ConquerableTileData.UserId, (userId, info) =>
					{
						_worldMapManager.GetTowerClick().AddKingdomInfo(tile, info);
					});
				}
				else
				{
					// Unowned defence tiles are still reported, with null kingdom info.
					_worldMapManager.GetTowerClick().AddKingdomInfo(tile, null);
				}
            break;
			}
			break;
		case TileType.Kingdom:
			// The player's own kingdom refreshes the cached info from the model and reuses one
			// shared tile placed at the model's position rather than this tile's point.
			if (tile.KingdomTileData.UserId.Equals(_userId))
			{
                _worldMapManager.UpdateInfoWithKingdomModel(ref _playerKingdomInfo);
				if(_playerKingdomTile == null)
				{
					_playerKingdomTile = new DigitKingdomTile(_userId,
					                                          _playerKingdomInfo.Position,
					                                          _realmData.BoundsUpperLeft,
											                  _DynamicTileRenderer.FontMat,
											                  _DynamicTileRenderer.MapAtlas,
											                  _DynamicTileRenderer.SigilAtlas);
				}
				
				chunk.AddTile(_playerKingdomTile);
				_playerKingdomTile.KingdomInfoRecievedCallback(tile.KingdomTileData.UserId, _playerKingdomInfo);
			}
			else
			{
				DigitKingdomTile kingTile = new DigitKingdomTile(tile.KingdomTileData.UserId,
                                                            tile.Point,
                                                            _realmData.BoundsUpperLeft,
                                                            _DynamicTileRenderer.FontMat,
                                                            _DynamicTileRenderer.MapAtlas,
                                                            _DynamicTileRenderer.SigilAtlas);
				chunk.AddTile(kingTile);
				_worldMapManager.RequestKingdomInfo(kingTile.UserID, kingTile.KingdomInfoRecievedCallback);
			}
			break;
		case TileType.SpawnPoint:
			// Adds an empty PVE marker only when the point currently has no tile.
			DigitBaseTile targetTile = chunk.GetTile(tile.Point);
			if(targetTile == null)
			{
				DigitPVETile pveTile = new DigitPVETile(tile.Point, _realmData.BoundsUpperLeft, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
				chunk.AddTile(pveTile);
			}
			break;
		}
	}
	
	private void CreateTileUVDictionary()
	{
		_tileUVs = new Dictionary<string, Rect>();
		// All groups share one dictionary, so a sprite name present in two atlases makes Add throw
		// and halts construction.
		foreach (KeyValuePair<MeshGroup.MeshGroupType, MeshGroup> entry in _meshGroups)
		{
			List<UIAtlas.Sprite> spriteList = entry.Value.Atlas.spriteList;
			foreach(UIAtlas.Sprite sprite in spriteList)
			{
				Rect uv;
				UIAtlas adjacentTileAtlas = entry.Value.Atlas;
				Texture texture = adjacentTileAtlas.spriteMaterial.mainTexture;
				// Atlases already in texture coordinates are used as is; pixel rectangles are
				// normalised by the texture size, e.g. x = 128 and width 64 on a 1024-wide texture
				// gives 0.125 to 0.1875.
				if( adjacentTileAtlas.coordinates == UIAtlas.Coordinates.TexCoords)
				{
					uv = sprite.inner;
				}
				else
				{
					uv = NGUIMath.ConvertToTexCoords(sprite.inner, texture.width, texture.height);	
				}
				
				_tileUVs.Add(sprite.name, uv);
			}
		}
	}
	
	// Unified Method which should be called anytime the current worldtilerect updates.
	void UpdateTileSpaceRect(bool forceTileChanges = false)
	{
		// The rect is re-read from MapTouchCapture rather than taken from the event argument, so
		// every caller works from the current rect.
		_tileCoordinateSpaceRect = MapTouchCapture.GetWorldTileSpaceRect();
		ShowTileMeshes(_tileCoordinateSpaceRect, forceTileChanges);
		ShowInteractiveTiles(_tileCoordinateSpaceRect, forceTileChanges);
		if (!_periodicRefreshStarted)
		{				
			_periodicRefreshStarted = true;
			// Removing before adding keeps exactly one subscription, since the constructor already
			// subscribed.
			MapControl.OnWorldTileSpaceRectChange -= OnWorldTileRectUpdated;
			MapControl.OnWorldTileSpaceRectChange += OnWorldTileRectUpdated;
			KotrContext.Instance.CoroutineStarter.StartCoroutine(RefreshVisibleChunksKingdomData());
			KotrContext.Instance.CoroutineStarter.StartCoroutine(RefreshOurKingdomData());
		}
	}
	
	List<MapPoint> MapRectToChunkIds(MapRect worldSpaceScreenRect)
	{
		List<MapPoint> chunkIds = new List<MapPoint>();
		
		// Snaps outward to chunk boundaries. Example: Left 30, Right 80, Top 10, Bottom 40 gives x
		// in {25, 50, 75} and y in {0, 25}, six chunk ids; an edge already on a boundary, such as
		// Right = 75, excludes the chunk starting there.
		double chunkSize = ChunkSize;
		int minY = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Top / chunkSize) * chunkSize);
		int maxY = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Bottom / chunkSize) * chunkSize);
		int minX = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Left / chunkSize) * chunkSize);
		int maxX = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Right / chunkSize) * chunkSize);
		
		for (int j = minY; j < maxY; j += ChunkSize)
		{
			for (int i = minX; i < maxX; i += ChunkSize)
			{
				chunkIds.Add(new MapPoint(i, j));
			}
		}
		
		return chunkIds;
	}
	
	List<MapPoint> MapRectToMeshIds(MapRect worldSpaceScreenRect)
	{
		List<MapPoint> meshIds = new List<MapPoint>();
		
		// Same outward snapping as MapRectToChunkIds, but in steps of the mesh width; ids are
		// produced row by row, x varying fastest.
		int minY = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Top / MeshGroup.TILES_PER_MESH_WIDTH) * MeshGroup.TILES_PER_MESH_WIDTH);
		int maxY = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Bottom / MeshGroup.TILES_PER_MESH_WIDTH) * MeshGroup.TILES_PER_MESH_WIDTH);
		int minX = Convert.ToInt32(Math.Floor(worldSpaceScreenRect.Left / MeshGroup.TILES_PER_MESH_WIDTH) * MeshGroup.TILES_PER_MESH_WIDTH);
		int maxX = Convert.ToInt32(Math.Ceiling(worldSpaceScreenRect.Right / MeshGroup.TILES_PER_MESH_WIDTH) * MeshGroup.TILES_PER_MESH_WIDTH);
		
		for(int i = minY; i < maxY; i += Convert.ToInt32(MeshGroup.TILES_PER_MESH_WIDTH))
		{
			for(int j = minX; j < maxX; j += Convert.ToInt32(MeshGroup.TILES_PER_MESH_WIDTH))
			{
				meshIds.Add(new MapPoint(j, i));
			}
		}
		
		return meshIds;
	}
	
	void ShowTileMeshes(MapRect worldSpaceScreenRect, bool forceUpdate)
	{
		List<MapPoint> meshesToShow = MapRectToMeshIds(worldSpaceScreenRect);
		
		bool updateMeshes = false;
		// A rebuild is needed only if some required mesh is missing, so shrinking the view keeps
		// the larger combined mesh until forced.
		foreach(MapPoint id in meshesToShow)
		{
			if(!_terrainMeshesShowing.Contains(id))
			{
				updateMeshes = true;
				break;
			}
		}
		
		if(forceUpdate || updateMeshes)
		{
			CombineMeshes(meshesToShow, MeshGroup.MeshGroupType.ENVIRONMENT);
			
			if(_showEmptyTiles)
			{
				CombineMeshes(meshesToShow, MeshGroup.MeshGroupType.OPEN_TILE);
			}
			// Recorded only after a rebuild, so the list always matches what was last combined.
			_terrainMeshesShowing = meshesToShow;
		}
	}
	
	void CombineMeshes(List<MapPoint> meshesToShow, MeshGroup.MeshGroupType type)
	{
		// An empty request returns early and leaves the previous combined mesh in place.
		if(meshesToShow.Count == 0)
		{
			return;
		}
		
		CombineInstance[] incomingMeshes = new CombineInstance[meshesToShow.Count];
		for(int i = 0; i < meshesToShow.Count; ++i)
		{
			// Each mesh comes from GetMesh's cache or is built once and cached there.
			incomingMeshes[i].mesh = GetMesh(meshesToShow[i], type);
		}
		
		// The first combine creates and assigns a new mesh; later ones overwrite the shared mesh's
		// contents in place. Submeshes are merged and transforms ignored, since vertices are
		// already in map space.
		Mesh shouldStartCombine = _meshGroups[type].MeshFilterObj.sharedMesh;
		if(shouldStartCombine == null)
		{
			shouldStartCombine = new Mesh();
			shouldStartCombine.CombineMeshes(incomingMeshes, true, false);
			_meshGroups[type].MeshFilterObj.mesh = shouldStartCombine;
		}
		else
		{
			_meshGroups[type].MeshFilterObj.sharedMesh.CombineMeshes(incomingMeshes, true, false);
		}
	}
	
	void ShowInteractiveTiles(MapRect visibleRect, bool forceUpdate)
	{
		if(!Ready)
		{
			return;
		}
		
		// Without force, an unchanged rect skips chunk work entirely.
		if (!forceUpdate && visibleRect == _previousVisbleRect)
		{
			return;
		}


		_visibleRect = visibleRect;
		
		List<MapPoint> visibleChunksPoints = MapRectToChunkIds(visibleRect);
		UpdateChunks(visibleChunksPoints);
		// Stored after UpdateChunks, so a throw there leaves the old rect and the next call
		// retries.
		_previousVisbleRect = visibleRect;
	}
	
	IEnumerator RefreshGrid()
	{
		yield return new WaitForSeconds(10);
		while(_periodicRefreshStarted)
		{
			if(_chunks != null && lastVisibleChunks != null)
			{
				foreach(UITileChunk chunk in _chunks.Values)
				{
					if(!lastVisibleChunks.Contains(chunk))
					{
						foreach(DigitBaseTile tile in chunk.Tiles)
						{
							tile.ReleaseSigilSprite();
						}
					}
				}
			}
			yield return new WaitForSeconds(RefreshGridTimeout);
		}
	}
	
	IEnumerator RefreshOurKingdomData()
	{
		while(_periodicRefreshStarted)
		{			
            if (_playerKingdomTile != null)
            {
				// Copies current model data into the cached info every second, then repositions
				// and re-renders the shared player tile.
				_worldMapManager.UpdateInfoWithKingdomModel(ref _playerKingdomInfo);
				DigitKingdomTile.ownAllianceId = _playerKingdomInfo.Alliance;
                _playerKingdomTile.SetTilePosition(_playerKingdomInfo.Position, _realmData.BoundsUpperLeft);
				_playerKingdomTile.KingdomInfoRecievedCallback(_userId, _playerKingdomInfo);
			}
            
			yield return new WaitForSeconds(RefreshPlayerTileTimeout);
		}
	}
	
	IEnumerator RefreshVisibleChunksKingdomData()
	{
		while(_periodicRefreshStarted)
		{
			if(lastVisibleChunks != null)
			{
				// Iterates a snapshot, so reassigning lastVisibleChunks during the per-chunk
				// yields does not affect this pass.
				List<UITileChunk> copiedLastVisibleChunks = new List<UITileChunk>(lastVisibleChunks);
				foreach(UITileChunk chunk in copiedLastVisibleChunks)
				{
					// Go through each tile and request an update on the info of the kingdoms
					foreach(DigitBaseTile tile in chunk.Tiles)
					{
						// Exact type comparison, so subclasses of DigitKingdomTile are not polled;
						// the player's tile is skipped because RefreshOurKingdomData updates it.
						if(tile.GetType() == typeof(DigitKingdomTile))
						{
							DigitKingdomTile kingdomTile = (DigitKingdomTile)tile;
							if(!kingdomTile.Equals(_playerKingdomTile))
							{
								_worldMapManager.RequestKingdomInfo(kingdomTile.UserID, kingdomTile.KingdomInfoRecievedCallback);
							}
						}
					}
					
					// One frame per chunk spreads kingdom info requests across frames.
					yield return null;
				}
			}
			
			yield return new WaitForSeconds(VisibleChunksRefreshTimeout);
		}
	}

	// Chunk Handling 
	void UpdateChunks(List<MapPoint> visibleChunksPoints)
	{
		List<UITileChunk> updatedVisibleChunks = new List<UITileChunk>(visibleChunksPoints.Count);
		foreach(MapPoint chunkId in visibleChunksPoints)
		{
			// Ids from MapRectToChunkIds are already chunk-aligned, so parentChunkId equals
			// chunkId and the lookup below hits the same key.
			MapPoint parentChunkId = TileToChuckId(chunkId.X, chunkId.Y);
			if(!_chunks.ContainsKey(parentChunkId))
			{
                // Missing chunks are created here, which scans realm data for spawn points and
                // needs _realmData.
                UITileChunk chunk = this.GetOrCreateChunk(chunkId.X, chunkId.Y);
				chunk.ShouldRender = true;
                updatedVisibleChunks.Add(chunk);			
			}
			else
			{
				UITileChunk chunk = _chunks[chunkId];
				chunk.ShouldRender = true;
				updatedVisibleChunks.Add(chunk);	
			}		
		}
		
		// Every chunk not in the visible set is marked not to render but stays in _chunks with its
		// tiles.
		foreach(UITileChunk chunk in _chunks.Values)
		{
			if(!visibleChunksPoints.Contains(chunk.TopLeft))
			{
				chunk.ShouldRender = false;
			}
		}
		
		lastVisibleChunks = updatedVisibleChunks;	
	}

	public void Update()
	{
		// Nothing is drawn before the first chunk pass has run.
		if(lastVisibleChunks == null)
			return;
		
		// The static own-alliance and own-kingdom fields are set each frame before drawing, so
		// kingdom tiles compare against current values.
		DigitKingdomTile.ownAllianceId = this._playerKingdomInfo.Alliance;
		DigitKingdomTile.ownKingdomId = this._userId;
		                    
        _DynamicTileRenderer.DrawChunks(lastVisibleChunks, _armyPaths, _visibleRect);
	}
	
	private MapPoint TileToChuckId(int x, int y)
	{
        // Floors toward negative infinity, so negatives map correctly: x = 57 gives 50, x = -3
        // gives -25 (floor of -0.12 is -1).
        double chunkSize = ChunkSize;
        int topLeftX = Convert.ToInt32(Math.Floor(((double)x) / chunkSize) * chunkSize);
        int topLeftY = Convert.ToInt32(Math.Floor(((double)y) / chunkSize) * chunkSize);
		
		return new MapPoint(topLeftX, topLeftY);
	}
	
	public UITileChunk GetChunk(int x, int y)
	{
		UITileChunk chunk = null;
		MapPoint chunkId = TileToChuckId(x, y);
		if(_chunks.ContainsKey(chunkId))
		{
			chunk = _chunks[chunkId];
		}
		return chunk;
	}
	
	private UITileChunk GetOrCreateChunk(int x, int y)
	{
		// A fresh chunk is allocated on every call but is kept only when no chunk exists for the
		// id.
		UITileChunk chunk = new UITileChunk();
		MapPoint chunkId = TileToChuckId(x, y);
		if (_chunks.ContainsKey(chunkId))
		{
			chunk = _chunks[chunkId];
		}
		else
		{
            chunk.SetMapPoints(chunkId.X, chunkId.Y, chunkId.X + ChunkSize, chunkId.Y + ChunkSize);
			_chunks.Add(chunkId, chunk);
			
			// Check target tiles for the newly created chunk, need to go through the raw tile data in case of empty PVE tiles.
			for(int j = chunk.TopLeft.Y ; j < chunk.BottomRight.Y; ++j)
			{
				for(int i = chunk.TopLeft.X; i < chunk.BottomRight.X; ++i)
				{
					Tile tile = this._realmData.GetTile(i, j);
					if(tile != null && tile.Type == TileType.SpawnPoint)
					{
						DigitPVETile pveTile = chunk.GetTile(tile.Point) as DigitPVETile;
						if(pveTile == null)
						{
							pveTile = new DigitPVETile(tile.Point, _realmData.BoundsUpperLeft, _DynamicTileRenderer.FontMat, _DynamicTileRenderer.MapAtlas, _DynamicTileRenderer.SigilAtlas);
							chunk.AddTile(pveTile);
						}
					}
				}
			}
		}
		return chunk;
	}
	
	bool IsInsideRect(MapRect visibleRect, int x, int y)
	{
		return visibleRect.Contains(x, y);
	}
		
	private Mesh CreateEnvironmentTilesMesh(int left, int top, int right, int bottom)
	{
		List<Tile> environmentTiles = new List<Tile>();
		
		// Half-open ranges: right and bottom are excluded, matching a mesh id plus the mesh width.
		for (int y = top; y < bottom; ++y)
		{
			for (int x = left; x < right; ++x)
			{
				Tile tile = _realmData.GetTile(x, y);
				if (tile != null && tile.IsEnvironment())
				{
					environmentTiles.Add(tile);
				}
			}
		}
		
		return CreateTerrainMesh(environmentTiles);
	}
	
	private Mesh CreateOpenTilesMesh(int left, int top, int right, int bottom)
	{
		List<Tile> openTiles = new List<Tile>();
		for (int y = top; y < bottom; ++y)
		{
			for (int x = left; x < right; ++x)
			{
				Tile tile = _realmData.GetTile(x, y);
				// Empty plots are points with no realm tile that are not listed as PVE or resource
				// positions; each becomes a dummy environment tile named "plot".
				if(tile == null)
				{
					MapPoint mapPoint = new MapPoint(x, y);
					bool isPvETarget = _pveTilePositionSet.Contains(mapPoint);
					if(isPvETarget)
					{
						continue;
					}
					bool isResourceTile = _resourceTilePositionSet.Contains(mapPoint);
					if(isResourceTile)
					{
						continue;
					}
					Tile dummyPlot = Tile.CreateDummyEnvironmentTile("plot", mapPoint.X, mapPoint.Y);
					openTiles.Add(dummyPlot);
				}
			}
		}
		
		return CreateTerrainMesh(openTiles);
	}
	
	private Mesh CreateTerrainMesh(List<Tile> tilesToCreate)
	{
		Mesh mesh = new Mesh();
		
		if(tilesToCreate.Count == 0)
		{
			return mesh;	
		}
		
		// Arrays are sized for every tile. Skipped tiles leave trailing zero entries, whose index
		// triples collapse onto vertex 0 and draw no area.
		Vector3[] vertices = new Vector3[4 * tilesToCreate.Count];
		Vector3[] normals = new Vector3[4 * tilesToCreate.Count];
		Vector2[] uvs = new Vector2[4 * tilesToCreate.Count];
		int[] indices = new int[6 * tilesToCreate.Count];
		int vi = 0;
		int ii = 0;
		float unitsPerPixel = 1000f;
		
		foreach (Tile tile in tilesToCreate)
		{
			if (tile.Type != TileType.Environment)
			{
				continue;
			}
			// Tiles are 128 units apart relative to the realm's upper-left, with Y negated so rows
			// go down. Example: tile (105, 210) with upper-left (100, 200) gives pX 640 and pY
			// -1280, so vertex 0 is (0.576, -1.344, -10).
			float pX = (tile.X - _realmData.BoundsUpperLeft.X) * 128f;
			float pY = -(tile.Y - _realmData.BoundsUpperLeft.Y) * 128f;
			
			// Set Verts
			vertices[vi] = new Vector3((pX - _halfTileVector.x) / unitsPerPixel, (pY - _halfTileVector.y) / unitsPerPixel, -10f);
			vertices[vi + 1] = new Vector3((pX + _halfTileVector.x) / unitsPerPixel, (pY - _halfTileVector.y) / unitsPerPixel, -10f);
			vertices[vi + 2] = new Vector3((pX - _halfTileVector.x) / unitsPerPixel, (pY + _halfTileVector.y) / unitsPerPixel, -10f);
			vertices[vi + 3] = new Vector3((pX + _halfTileVector.x) / unitsPerPixel, (pY + _halfTileVector.y) / unitsPerPixel, -10f);
			
			// Set Vert Normals
			normals[vi] = Vector3.forward;
			normals[vi + 1] = Vector3.forward;
			normals[vi + 2] = Vector3.forward;
			normals[vi + 3] = Vector3.forward;
			
			// Set UVs by finding the uv for referencing the specific tile data involved
			_sb.Length = 0;
			_sb.Append(tile.EnvironmentTileData.TypeId);
			_sb.Append(TILE_SEPERATOR);
			_sb.Append(tile.EnvironmentTileData.Variation);
			
			try
			{
				Rect uv = _tileUVs[_sb.ToString()];
				
				uvs[vi] = new Vector3(uv.xMin, uv.yMin);
				uvs[vi + 1] = new Vector3(uv.xMax, uv.yMin);
				uvs[vi + 2] = new Vector3(uv.xMin, uv.yMax);
				uvs[vi + 3] = new Vector3(uv.xMax, uv.yMax);
				
				// Two triangles per quad, (vi, vi+2, vi+1) and (vi+2, vi+3, vi+1), sharing the
				// diagonal between vertices 1 and 2.
				indices[ii] = vi;
				indices[ii + 1] = vi + 2;
				indices[ii + 2] = vi + 1;
				indices[ii + 3] = vi + 2;
				indices[ii + 4] = vi + 3;
				indices[ii + 5] = vi + 1;
					
				// Counters advance only after a successful UV lookup, so a tile with a missing
				// sprite is logged and its slots reused by the next tile.
				vi = vi + 4;
				ii = ii + 6;
			}
			catch(Exception e)
			{
				Belvevik.Lumberjack.Logger.LogUi(LogLevel.EXCEPTION, string.Format("Tile type is {0}\ntried to make map uv for: {1}\nMissing tile information, cannot render tile properly : {2}", tile.Type, _sb.ToString(), e.ToString()));
			}
		}
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.triangles = indices;
		mesh.uv = uvs;
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		return mesh;
	}
	
	Mesh GetMesh(MapPoint meshId, MeshGroup.MeshGroupType type)
	{
		// Meshes are built once per id and group and then reused, so later realm changes for that
		// area show only after the group's dictionary is emptied.
		if(_meshGroups[type].MeshDict.ContainsKey(meshId))
		{
			return _meshGroups[type].MeshDict[meshId];
		}
		
		int x = meshId.X;
		int y = meshId.Y;
		Mesh mesh = null;
		
		if(type == MeshGroup.MeshGroupType.ENVIRONMENT)
		{
			mesh = CreateEnvironmentTilesMesh(x, y, x + (int)MeshGroup.TILES_PER_MESH_WIDTH, y + (int)MeshGroup.TILES_PER_MESH_WIDTH);	
		}
		else if(type == MeshGroup.MeshGroupType.OPEN_TILE)
		{
			mesh = CreateOpenTilesMesh(x, y, x + (int)MeshGroup.TILES_PER_MESH_WIDTH, y + (int)MeshGroup.TILES_PER_MESH_WIDTH);
		}
		
		// Types other than the two groups cache a null mesh.
		_meshGroups[type].MeshDict.Add(meshId, mesh);		
		return mesh;
	}

	public Target GetFirstPVETargetOfLevel(int level)
	{
		// Returns the first match in the order of the last target list, or null when no target has
		// that level.
		foreach (Target target in this._pveTargets)
		{
			if (target.Level == level)
				return target;
		}

		return null;
	}
	
	public void RefreshTextOfUITiles()
	{
		// Flags every tile in every chunk, visible or not, for text re-rendering.
		foreach(KeyValuePair<MapPoint, UITileChunk> entry in _chunks)
        {
            UITileChunk chunk = entry.Value;
			foreach(DigitBaseTile tile in chunk.Tiles)
            {
				tile.ReRenderText = true;
            }
        }
	}
}
