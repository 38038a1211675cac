/*
 * Keeps the client's copy of the current realm map: a static tile grid, a dynamic tile grid and a
 * RealmData view built from both. Both grids are fetched by POST requests whose callbacks read
 * back the resulting StaticGrid or DynamicGrid model. The static grid must be loaded first,
 * because the dynamic load and its checks take their region from any stored static tile. After
 * that, TileContainer model updates are merged chunk by chunk into the dynamic grid, and Kingdom
 * and WorldState updates refresh the player location and the open regions. The realm's region and
 * last server timestamp are handed to the dispatcher as default request data under the map_state
 * key.
 */
using Belvevik.Kotr.Error;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using System.Collections.Generic;
using Belvevik.Server.Api;
using System;
using System.Linq;

namespace Belvevik.Kotr.Service
{
    /// <summary>
    /// Service respnosible for loading realm data and routing realm updates.
    /// </summary>
    public class RealmService : GSService
    {
        /// <summary>
        /// Both grids start empty with a size argument of 1000. The listeners are registered here,
        /// so Kingdom, WorldState and tile model updates reach this service from construction on,
        /// even before any grid is loaded.
        /// </summary>
        internal RealmService(ServerContext ctx) : base(ctx)
        {
            _staticTiles = new SparseSquareMatrix<Tile>(1000);
            _dynamicTiles = new SparseSquareMatrix<Tile>(1000);
            LastDynamicTileUpdate = null;

            Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);
            Models.RegisterModelListener<WorldState>(HandleWorldStateUpdate);
            Models.RegisterModelListener<TileContainer>(HandleTileUpdate);
        }

        #region Interface
        /// <summary>
        /// Key under which the dynamic loading data is set as default request data.
        /// </summary>
        private static readonly string DYNAMIC_TILE_UPDATE_KEY = "map_state";

        /// <summary>
        /// Load the static grid for the current realm.
        /// </summary>
        public void LoadStaticGrid(bool force)
        {
            // Needs a Kingdom model to have arrived first, since _kingdom is only set in
            // HandleKingdomUpdate; the kingdom's tile location is converted to its region.
            MapPoint realmPoint = _kingdom.Location;
            LoadStaticGrid(MapUtils.TileToRegion(realmPoint), force);
        }

        public void LoadStaticGrid(MapPoint realmPoint, bool force)
        {
            LogUtils.LogDebug("RealmService: Loading static grid for realm {0}.", realmPoint);

            // The request is skipped only when it is not forced, static tiles exist, and the
            // region of an arbitrary stored tile equals the requested one; every static tile is
            // treated as lying in one region. StaticMapUpdated still fires, so listeners react the
            // same way either way.
            if (!force && !_staticTiles.IsEmpty() && realmPoint.Equals(MapUtils.TileToRegion(_staticTiles.GetAny().Point)))
            {
                LogUtils.LogDebug("RealmService: Static grid already available, realm is same as current and request is not forced - returning existing tiles.");
                MapEvents.TriggerStaticMapUpdated();
                return;
            }

            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MAP_GET_STATIC_GRID);

            // The body is a fresh object holding only the region coordinates, unlike
            // RelocateKingdom, which starts from the dispatcher's default root.
            JsonNode root = new JsonNode(JsonNode.Type.OBJECT);
            root.AddField("x", realmPoint.X);
            root.AddField("y", realmPoint.Y);
            request.Body = root.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
            {
                if (requestSuccessful)
                {
                    // The callback only gets a success flag; the response data is read back as the
                    // StaticGrid model.
                    TileContainer grid = Models.FetchModel<StaticGrid>();
                    if (grid != null)
                    {
                        LogUtils.LogDebug("RealmService: Request for static grid successful.");
                        // This also clears the dynamic tiles, so the dynamic grid has to be loaded
                        // again afterwards.
                        SetStaticTileSet(grid);
                        MapEvents.TriggerStaticMapUpdated();
                    }
                    else
                    {
                        LogUtils.LogError("RealmService: Static grid for realm {0} was reported to be successful, but the model is not available.", realmPoint.ToString());
                    }
                }
                else
                {
                    LogUtils.LogWarning("RealmService: Request for static grid {0} failed! Realm data may be inaccessible.", realmPoint.ToString());
                }
            });
        }

        /// <summary>
        /// Load the dynamic grid for the region the player is currently in.
        /// </summary>
        public void LoadDynamicGrid()
        {
            if (_staticTiles.IsEmpty())
            {
                throw new Exception("Unable to load default dynamic tile set, there are no static tiles loaded yet so we don't know which region to laod.");
            }
            MapPoint tile = _staticTiles.GetAny().Point;
            MapPoint realmPoint = MapUtils.TileToRegion(tile);
            LoadDynamicGrid(realmPoint);                
        }

        /// <summary>
        /// Load the dynamic grid for a specific realm.
        /// </summary>
        public void LoadDynamicGrid(MapPoint realmPoint)
        {
            // Enabled before dispatch, so that UpdateDynamicTileLoadingData in the callback fills
            // map_state instead of setting it to null.
            SetDynamicTileUpdatesEnabled(true);

            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MAP_GET_DYNAMIC_GRID);

            JsonNode root = new JsonNode(JsonNode.Type.OBJECT);
            root.AddField("x", realmPoint.X);
            root.AddField("y", realmPoint.Y);
            request.Body = root.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
            {
                if (requestSuccessful)
                {
                    // Thrown inside the dispatcher callback if no static grid is present; no
                    // dynamic tiles or realm data are set in that case.
                    if (_staticTiles.IsEmpty())
                    {
                        throw new Exception("Unable to update dynamic tile set, there are not static tiles loaded yet. Static tiles should be loaded first.");
                    }

                    Tile tile = _staticTiles.GetAny();
                    if(tile == null)
                    {
                        throw new Exception("Static grid was loaded, but no tiles were found! Map will not function as expect.");
                    }

                    MapPoint dynamicPoint = MapUtils.TileToRegion(tile.Point);
                    MapPoint staticPoint = MapUtils.TileToRegion(_staticTiles.GetAny().Point);
                    if (!dynamicPoint.Equals(staticPoint))
                    {
                        throw new Exception(string.Format("Dynamic tiles loaded for region {0}, but static region is {1}. Static and dynamic must match", dynamicPoint, staticPoint));
                    }

                    TileContainer grid = Models.FetchModel<DynamicGrid>();
                    SetDynamicTiles(grid);
                    // RealmData takes its region from the static tiles, not from the realmPoint
                    // argument, and is given the same matrix instances this service keeps
                    // updating.
                    _realmData = new RealmData(MapUtils.TileToRegion(tile.Point), _kingdom.Location, _staticTiles, _dynamicTiles);

                    // _realmData must be set before these calls, since both do nothing while it is
                    // null; UpdateRealmState also reads _worldState, so a WorldState model must
                    // have arrived by now.
                    UpdateDynamicTileLoadingData();
                    UpdateRealmState();

                    MapEvents.TriggerGridLoaded();
                }
                else
                {
                    LogUtils.LogWarning("RealmService: Request for dynamic grid {0} failed! Realm data may be inaccessible.", realmPoint.ToString());
                }
            });
        }

        public void RelocateKingdom(MapPoint newLocation)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MAP_RELOCATE_KINGDOM);

            // Starts from the dispatcher's default root rather than an empty object, then adds the
            // target tile coordinates.
            JsonNode root = Dispatcher.GetDefaultRequestRoot();
            root.AddField("tile_x", newLocation.X);
            root.AddField("tile_y", newLocation.Y);
            request.Body = root.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
            {
                if (requestSuccessful)
                {
                    // Only raises KingdomMoved; grids and realm data are not reloaded here.
                    MapEvents.TriggerKingdomMoved();
                }
                else
                {
                    LogUtils.LogWarning("Realm Service: An error occurred relocating kingdom.");
                }
            });
        }

        public RealmData GetRealmData()
        {
            // _realmData is set only in the dynamic grid callback, so this throws until a static
            // load followed by a dynamic load has succeeded.
            if (_realmData == null)
            {
                throw new ModelNotLoadedException("Realm data is not available, you must ensure that both the static AND dynamic grid have been loaded.");
            }

            return _realmData;
        }

        public void SetDynamicTileUpdatesEnabled(bool enabled)
        {
            // Takes effect at the next UpdateDynamicTileLoadingData call; nothing is sent or
            // cleared here.
            _dynamicTileUpdatesEnabled = enabled;
        }
        #endregion
        #region Private Data
        /* Name       |          Update Frequency                 | Consumers
         * -------------------------------------------------------------------------------
         * static     |   On King Move (gets create entirely new) | Server
         * dynamic    |   Time & Position Based                   | Server
         * realmdata  |   Whenever static or dynamic update       | Client
         */
        private SparseSquareMatrix<Tile> _staticTiles;
        private SparseSquareMatrix<Tile> _dynamicTiles;

        /// <summary>
        /// Latest models from the listeners; each stays null until its first update.
        /// </summary>
        private Kingdom _kingdom;
        private WorldState _worldState;
        private RealmData _realmData;

        private bool _dynamicTileUpdatesEnabled;

        /// <summary>
        /// Server timestamp of the last full or incremental dynamic update, sent as last_updated in
        /// map_state.
        /// </summary>
        internal string LastDynamicTileUpdate { get; private set; }

        public bool RealmIsLoaded { get { return _realmData != null; } }
        #endregion
        #region Private Methods
        private void SetStaticTileSet(TileContainer tileGrid)
        {
            // Dynamic tiles from the previous region are cleared as well, while _realmData is left
            // unchanged.
            _staticTiles.Clear();
            _dynamicTiles.Clear();

            List<Tile> updatedTiles = new List<Tile>();
            foreach (Tile tile in tileGrid.Tiles.Values)
            {
                // Tiles are keyed by X,Y, so if two tiles share coordinates, the later one wins.
                _staticTiles[tile.X, tile.Y] = tile;
                updatedTiles.Add(tile);
            }

            MapEvents.TriggerStaticTilesUpdated(updatedTiles);
        }

        private void SetDynamicTiles(TileContainer tileGrid)
        {
            _dynamicTiles.Clear();
            foreach (Tile tile in tileGrid.Tiles.Values)
            {
                _dynamicTiles[tile.X, tile.Y] = tile;
            }

            LastDynamicTileUpdate = tileGrid.ServerTimestamp;
        }

        /// <summary>
        /// Merges a partial update in which only chunks listed in UpdatedChunks are touched. For
        /// example, with stored id1 and id2 in chunk c1 and id3 in c2, an update for chunks {c1}
        /// with payload {id1, id4} replaces id1, removes id2, leaves id3 and adds id4. The removed
        /// event gets id2's point, and the updated event gets the new id1 and id4.
        /// </summary>
        private void UpdateDynamicTiles(TileContainer tileGrid)
        {
            List<Tile> addedTiles = new List<Tile>();
            List<MapPoint> missingTiles = new List<MapPoint>();

            // Resolve what tiles we're going to remove/update.
            foreach (Tile tile in _dynamicTiles)
            {
                // Empty slots can come back from enumeration and are skipped.
                if (tile == null) { continue; }

                MapPoint chunkPoint = MapUtils.TileToChunk(tile.Point);
                if (tileGrid.UpdatedChunks.Contains(chunkPoint))
                {
                    if (tileGrid.Tiles.ContainsKey(tile.Id))
                    {
                        Tile newTile = tileGrid.Tiles[tile.Id];
                        addedTiles.Add(newTile);
                        // Dropping the matched id leaves only ids new to the grid for the final
                        // add loop; this changes the model's own dictionary.
                        tileGrid.Tiles.Remove(tile.Id);
                    }
                    else
                    {
                        // The tile was updated i.e., removed.
                        missingTiles.Add(tile.Point);
                    }
                }
            }

            // Apply the updates.
            foreach (Tile tile in addedTiles)
            {
                // A replacement is written at the new tile's coordinates.
                _dynamicTiles[tile.X, tile.Y] = tile;
            }

            foreach (MapPoint tile in missingTiles)
            {
                // A null result means nothing was stored at that point; only a warning is logged.
                Tile removed = _dynamicTiles.Remove(tile.X, tile.Y);
                if (removed == null)
                {
                    LogUtils.LogWarning("Removal of tile {0} failed from dynamic tiles.", tile.ToString());
                }
            }

            // Add the remaining tiles.
            foreach (Tile tile in tileGrid.Tiles.Values)
            {
                _dynamicTiles[tile.X, tile.Y] = tile;
            }
            // addedTiles now holds both replacements and new tiles, so they go out in one updated
            // event.
            addedTiles.AddRange(tileGrid.Tiles.Values);

            LastDynamicTileUpdate = tileGrid.ServerTimestamp;

            // Fire update events.
            UpdateDynamicTileLoadingData();
            
            // Events fire only for non-empty lists, so an update that changes nothing raises
            // neither event.
            if (missingTiles.Count > 0)
            {
                MapEvents.TriggerDynamicTilesRemoved(missingTiles);
            }

            if (addedTiles.Count > 0)
            {
                MapEvents.TriggerDynamicTilesUpdated(addedTiles);
            }
        }

        #region Event Handlers
        void HandleTileUpdate(GSModel model)
        {
            // Every tile container update goes through the incremental merge, not through
            // SetDynamicTiles; a model of another type becomes null here.
            UpdateDynamicTiles(model as TileContainer);
        }

        void HandleKingdomUpdate(GSModel model)
        {
            _kingdom = model as Kingdom;

            // Before the realm loads, only the stored kingdom changes; RealmData receives the
            // location when it is built.
            if (RealmIsLoaded)
            {
                _realmData.PlayerLocation = _kingdom.Location;
            }
        }

        void HandleWorldStateUpdate(GSModel model)
        {
            _worldState = model as WorldState;
            // Open regions refresh at once if realm data exists; otherwise they are filled after
            // the dynamic grid loads.
            UpdateRealmState();
        }
        #endregion
        #region Update
        void UpdateDynamicTileLoadingData()
        {
            // Stays null when updates are disabled or no realm is loaded, and that null is what
            // gets set under map_state.
            JsonNode dynamicLoadData = null;

            if (_dynamicTileUpdatesEnabled && _realmData != null)
            {
                dynamicLoadData = new JsonNode(JsonNode.Type.OBJECT);

                // Dereferences _realmData, so region data is only added once a dynamic grid has
                // loaded while updates are enabled.
                MapPoint point = _realmData.RealmPoint;
                // For example, realm point (3,5) gives region_id "mr:3:5".
                dynamicLoadData.AddField("region_id", string.Format("mr:{0}:{1}", point.X, point.Y));
                dynamicLoadData.AddField("last_updated", LastDynamicTileUpdate);
            }

            Dispatcher.SetDefaultRequestData(DYNAMIC_TILE_UPDATE_KEY, dynamicLoadData);
        }

        void UpdateRealmState()
        {
            if (_realmData != null)
            {
                // Cleared first, so repeated world state updates replace the list instead of
                // appending to it.
                _realmData.OpenRegions.Clear();

                // Open regions are looked up by the world point derived from the realm's region,
                // not by the region itself.
                MapPoint worldPoint = MapUtils.RegionToWorld(_realmData.RealmPoint);
                _realmData.OpenRegions.AddRange(_worldState.OpenRegionIds[worldPoint]);
            }
        }
        #endregion
        #endregion
    }
}
