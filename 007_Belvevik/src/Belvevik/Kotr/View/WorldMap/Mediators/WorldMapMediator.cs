/*
 * Connects the world map UI to the game services: it answers taps, relocation and path-refresh
 * requests from WorldMapManager, and turns service and server events into UI updates. Moving to a
 * realm other than the loaded one goes through RealmService.LoadStaticGrid and
 * PathService.LoadPublicPaths. HandleGetStaticGridResponse then asks for the dynamic grid, and
 * GridHasUpdated, the OnGridLoaded handler, finishes the UI and moves the camera. _jumpTarget and
 * _panTarget carry the requested position across that asynchronous gap. The static GridUpperLeft
 * is refreshed from the realm bounds whenever the realm or the kingdom position changes.
 * RegisterEvents and the WorldMapManager handler setters in the constructor must be undone by
 * OnDestroy, which removes the same subscriptions.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using static Belvevik.Kotr.Events.Server.GameEvents;
using static Belvevik.Kotr.Events.Server.MapEvents;
using static Belvevik.Kotr.Events.Server.NotificationEvents;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    /// <summary>
    /// Mediator for the world map view; it holds the WorldMapManager it drives and registers itself
    /// with events and UI callbacks as soon as it is constructed.
    /// </summary>
    public class WorldMapMediator : BaseMediator
    {
        /// <summary>
        /// Static, so every instance and any other reader shares one value. It is rewritten from
        /// RealmData.BoundsUpperLeft in InitialGridSetup, InitUI, GridHasUpdated and
        /// HandleSetTileResponse.
        /// </summary>
        public static MapPoint GridUpperLeft;

        protected WorldMapManager _ui;
        /// <summary>
        /// The first InitUI call does the full InitFromModel setup and sets this; every later call
        /// only tells the UI that the region changed.
        /// </summary>
        bool _uiInited = false;

        /// <summary>
        /// Cleared by HandleOnMovedUpProvince and set again by GridHasUpdated. While it is false,
        /// OnSyncComplete does not refresh our kingdom info.
        /// </summary>
        private bool _allowedSync = true;

        /// <summary>
        /// Written just before an asynchronous kingdom-info request, so SetEnemyPlayerShield can
        /// open the menu at the tile that was tapped. A later selection made before the reply
        /// arrives overwrites it.
        /// </summary>
        private MapPoint _enemyTargetlocation;
        /// <summary>
        /// Non-null only when InitialGridSetup pans inside the realm that is already loaded.
        /// HandleGetStaticGridResponse reads it when it calls GetGrid.
        /// </summary>
        private MapPoint _panTarget;
        /// <summary>
        /// Tile to centre the camera on once a grid load finishes. GridHasUpdated consumes it and
        /// sets it back to null, so each jump happens once.
        /// </summary>
        private MapPoint _jumpTarget;

        /// <summary>
        /// Incoming battles are requested and events are subscribed before the UI handlers are
        /// attached. CleanUpBeforeDestroy detaches the same four handlers by passing true to the
        /// same setters.
        /// </summary>
        public WorldMapMediator(WorldMapManager ui)
        {
            _ui = ui;

            HasGrid = true;

            GetLatestIncomingBattles();
            RegisterEvents();

            _ui.SetRelocateKingdomTileHandler(OnRelocateKingdomTile);
            _ui.SetOnTileSelectedHandler(OnUITileSelected);
            _ui.SetOnUpdatePathsHandler(OnUpdatePaths);
            _ui.SetOnUpdateAllianceHandler(OnUpdateAlliance);
        }

        #region Visit and load governing

        public bool HasGrid { get; protected set; }

        /// <summary>
        /// Three cases. With a target in an open realm other than the loaded one, that realm is
        /// loaded and the jump waits for the grid. With a target in the loaded realm, the UI is
        /// initialised and the camera moves at once. With no target, the map goes home: it loads
        /// our region if another realm is showing, otherwise it initialises and jumps immediately.
        /// </summary>
        public void InitialGridSetup(MapPoint target)
        {
            RealmData realmData = RealmService.GetRealmData();
            GridUpperLeft = realmData.BoundsUpperLeft;

            _ui.CreatePathManager();

            bool isMyKingdom = realmData.IsLocalRealm;

            if (target != null)
            {
                // Target is a tile coordinate; region membership and the comparison with
                // RealmPoint are done in realm coordinates.
                MapPoint targetRealm = ConvertToRealmPoint(target);
                // A target outside the open regions changes nothing except the warning below: no
                // load starts and neither target field is touched.
                if (GetOpenRegions().Contains(targetRealm))
                {
                    if (realmData.RealmPoint != targetRealm)
                    {
                        _jumpTarget = target;
                        _panTarget = null;

                        // Kingdom-info callbacks and the cache are cleared before the realm
                        // switch, then callbacks are accepted again. The same three-call sequence
                        // is used in GetHomeStaticGrid and GoThroughPortal.
                        KingdomInfoService.ClearCallbacks(true);
                        KingdomInfoService.ClearCache();
                        KingdomInfoService.AcceptCallbacks();

                        // The camera does not move here; GridHasUpdated applies _jumpTarget once
                        // the new grid has loaded.
                        RealmService.LoadStaticGrid(targetRealm, true);
                        PathService.LoadPublicPaths(targetRealm);
                    }
                    else
                    {
                        _jumpTarget = null;
                        _panTarget = target;

                        // Same realm: the camera moves right away, and only the dynamic grid is
                        // reloaded.
                        InitUI();
                        MapTouchCapture.SetToTilePosition(target);
                        GetGrid(false);
                    }
                }
                else
                {
                    Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, "WorldMapMediator:InitialGridSetup, Target not in an open realm");
                }
            }
            else
            {
                // GetOurKingdomLocation may give null, which the branch below handles by centring
                // on the realm.
                _jumpTarget = WorldMapService.GetOurKingdomLocation();
                _panTarget = null;

                if (!isMyKingdom)
                {
                    KingdomInfoService.ClearCallbacks(true);
                    KingdomInfoService.ClearCache();
                    KingdomInfoService.AcceptCallbacks();

                    // Our region is loaded explicitly here. GetHomeStaticGrid uses the overload
                    // with no realm argument.
                    RealmService.LoadStaticGrid(WorldMapService.GetOurRegion(), true);
                    PathService.LoadPublicPaths(WorldMapService.GetOurRegion());
                }
                else
                {
                    InitUI();

                    // A null jump target, for example with no kingdom location, falls back to the
                    // realm's centre tile.
                    if (_jumpTarget != null)
                    {
                        MapTouchCapture.SetToTilePosition(_jumpTarget);
                        _jumpTarget = null;
                    }
                    else
                    {
                        MapTouchCapture.SetToTilePosition(MapTouchCapture.GetRealmCenterModelTile());
                    }

                    // Called directly because no load is pending. InitUI has just run, so the
                    // InitUI inside GridHasUpdated takes its region-changed branch.
                    GridHasUpdated();
                }
            }
        }

        /// <summary>
        /// The first call builds the UI from the model and primes kingdom info, paths and the base
        /// refresh in that order. Later calls only pass the new realm data and our location to
        /// OnRegionChanged.
        /// </summary>
        private void InitUI()
        {
            if (!_uiInited)
            {
                RealmData realmData = RealmService.GetRealmData();
                GridUpperLeft = realmData.BoundsUpperLeft;

                _ui.InitFromModel(SettlementService.GetUserId(), RealmService.GetRealmData(),
                    WorldMapService.GetOurKingdomLocation(), WorldMapService.GetOurRegion());

                ForceRefreshOrcsAndKingdomInfo();
                OnUpdatePaths();
                Refresh();

                // Set only after Refresh, so the full setup runs again if any of the calls above
                // throws.
                _uiInited = true;
            }
            else
            {
                var realmData = RealmService.GetRealmData();
                GridUpperLeft = realmData.BoundsUpperLeft;
                _ui.OnRegionChanged(realmData, WorldMapService.GetOurKingdomLocation());
            }
        }

        /// <summary>
        /// Called at construction and again for every attack-detected notification.
        /// </summary>
        private void GetLatestIncomingBattles()
        {
            BattleService.RequestPendingBattles("incoming");
        }
        #endregion

        #region UI callbacks
        /// <summary>
        /// Relocation needs at least GetMoveKingdomCost premium currency; for example a cost of 500
        /// with a balance of 400 resets the map mode and shows the get-gold alert. With enough
        /// currency it relocates only when the realm has no tile at the location; an occupied
        /// target does nothing.
        /// </summary>
        private void OnRelocateKingdomTile(MapPoint location)
        {
            int moveKingdomCost = _ui.GetMoveKingdomCost();
            if (SettlementService.GetCurrentResources().PremiumCurrency >= moveKingdomCost)
            {
                Tile tile = RealmService.GetRealmData().GetTile(location.X, location.Y);
                if (tile == null)
                {
                    RealmService.RelocateKingdom(location);
                }
            }
            else
            {
                _ui.Mode = WorldMapManager.MapMode.Normal;
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"),
                    L10NUtils.Localize("get_gold_body"), 0);
            }
        }

        /// <summary>
        /// A null or empty user id is ignored, and the callback is then never invoked.
        /// </summary>
        public void RequestKingdomInfo(string user_id, InfoRecievedCallback<KingdomInfo> callback, bool force = false)
        {
            if (!string.IsNullOrEmpty(user_id))
            {
                KingdomInfoService.Request(user_id, callback, force);
            }
        }

        public MapPoint ConvertToRealmPoint(MapPoint point)
        {
            return MapUtils.TileToRegion(point);
        }

        public MapPoint GetOurKingdomLocation()
        {
            return WorldMapService.GetOurKingdomLocation();
        }

        public MapPoint GetOurRegion()
        {
            return WorldMapService.GetOurRegion();
        }

        /// <summary>
        /// True only at realm distance exactly 1, so a realm compared with itself at distance 0 is
        /// not a neighbour.
        /// </summary>
        public bool IsNeighbouringRealm(MapPoint mapPointA, MapPoint mapPointB)
        {
            return WorldMapService.GetRealmDistance(mapPointA, mapPointB) == 1;
        }

        /// <summary>
        /// Taps count only once we have a kingdom location, and only in our own realm or a
        /// neighbouring one. A tap on Environment or Block redirects to the first adjacent Kingdom
        /// tile that TrySelectTile accepts. The four orthogonal tiles are checked before the four
        /// diagonals, so for a tap at (10,10) a kingdom at (9,10) wins over one at (11,11).
        /// </summary>
        private void OnUITileSelected(MapPoint location)
        {
            if (WorldMapService.HasKingdomLocation())
            {
                RealmData data = RealmService.GetRealmData();

                bool isMyRealm = data.IsLocalRealm;
                bool isNeighbor = !isMyRealm ? IsNeighbouringRealm(MapUtils.TileToRegion(location), WorldMapService.GetOurRegion()) : false;

                if (isMyRealm || isNeighbor)
                {
                    MapPoint[] neighbors = new MapPoint[8]
                    {
                        new MapPoint(location.X - 1, location.Y),
                        new MapPoint(location.X, location.Y + 1),
                        new MapPoint(location.X + 1, location.Y),
                        new MapPoint(location.X, location.Y - 1),
                        new MapPoint(location.X - 1, location.Y - 1),
                        new MapPoint(location.X - 1, location.Y + 1),
                        new MapPoint(location.X + 1, location.Y - 1),
                        new MapPoint(location.X + 1, location.Y + 1)
                    };

                    Tile selectedTile = data.GetTile(location.X, location.Y);

                    if (selectedTile != null)
                    {
                        if (selectedTile.Type == TileType.Environment || selectedTile.Type == TileType.Block)
                        {
                            for (int i = 0; i < neighbors.Length; i++)
                            {
                                Tile selectedTile2 = data.GetTile(neighbors[i].X, neighbors[i].Y);

                                if (selectedTile2 != null && selectedTile2.Type == TileType.Kingdom)
                                {
                                    if (TrySelectTile(neighbors[i]))
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // This is reached when the tapped tile is null, is not Environment/Block, or had
                    // no selectable plain beside it. Its result is ignored because no further
                    // fallback exists.
                    TrySelectTile(location);
                }
            }
        }

        /// <summary>
        /// A PvE target at the position takes priority over the tile itself. The result is false
        /// only when there is neither a PvE target nor a tile. Our own kingdom opens its menu at
        /// once; another player's kingdom opens it after the asynchronous kingdom-info reply.
        /// </summary>
        private bool TrySelectTile(MapPoint location)
        {
            bool result = true;

            Tile tile = RealmService.GetRealmData().GetTile(location);

            if (PveService.IsPveAtPos(location.X, location.Y))
            {
                Target target = PveService.GetTargetByPos(location.X, location.Y);
                _ui.ShowPveAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, target);
            }
            else if (tile != null)
            {
                if (tile.IsKingdom())
                {
                    // The self menu is built from local settlement data rather than a server
                    // request.
                    if (tile.Point == WorldMapService.GetOurKingdomLocation())
                    {
                        KingdomInfo kingdomInfo = new KingdomInfo();
                        UpdateInfoWithKingdomModel(ref kingdomInfo);
                        SetSelfShield(tile.KingdomTileData.UserId, kingdomInfo);
                    }
                    else
                    {
                        // Stored before the request so the callback can find the position.
                        _enemyTargetlocation = location;
                        KingdomInfoService.Request(tile.KingdomTileData.UserId, SetEnemyPlayerShield);
                    }
                }
                else if (tile.IsConquerable())
                {
                    if (tile.ConquerableTileData.Type == ConquerableType.Resource)
                    {
                        _ui.ShowResourceTileAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, tile);
                    }
                    else
                    {
                        // The last argument is true for every conquerable type except Shrine.
                        _ui.ShowShrineTileAttackMenu(location, WorldMapService.IsTileInRange(location.X, location.Y), true, tile, !(tile.ConquerableTileData.Type == ConquerableType.Shrine));
                    }
                }
            }
            else
            {
                Debug.LogWarning("Tried to select tile {} but the tile was null.");
                _ui.ShowNoRadialMenu(location);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// A streak index of -1 means no streak title. Otherwise the key is one-based, so index 2
        /// gives "streak_name_b3".
        /// </summary>
        private void SetSelfShield(string userId, KingdomInfo kingdomInfo)
        {
            string streak = null;
            int streakIndex = MilitaryService.GetKillStreakIndex(kingdomInfo.LongestKillStreak);
            if (streakIndex > -1)
            {
                streak = L10NUtils.Localize("streak_name_b" + (streakIndex + 1).ToString());
            }

            _ui.ShowSelfRadialMenu(WorldMapService.GetOurKingdomLocation(), SettlementService.GetUserId(), SettlementService.GetKingdomName(),
                streak, kingdomInfo.Level, SettlementService.GetWatchTowerLevel(), kingdomInfo.Shielded);
        }

        /// <summary>
        /// Runs as the KingdomInfoService callback, so it uses whatever _enemyTargetlocation holds
        /// when the reply arrives. The level band and PvP permission are both derived from the
        /// target's level.
        /// </summary>
        private void SetEnemyPlayerShield(string userId, KingdomInfo kingdomInfo)
        {
            string streak = null;
            int streakIndex = MilitaryService.GetKillStreakIndex(kingdomInfo.LongestKillStreak);
            if (streakIndex > -1)
            {
                streak = L10NUtils.Localize("streak_name_b" + (streakIndex + 1).ToString());
            }

            bool isInLevelBand = BattleService.TargetInLevelBand(kingdomInfo.Level);
            bool pvpAllowed = BattleService.IsPvpAgainstTargetAllowed(kingdomInfo.Level);
            _ui.ShowEnemyRadialMenu(_enemyTargetlocation, WorldMapService.IsTileInRange(_enemyTargetlocation.X, _enemyTargetlocation.Y),
                isInLevelBand, pvpAllowed, userId, kingdomInfo.Name, streak, kingdomInfo.Level, kingdomInfo.Shielded);
        }

        public int GetRealmSize()
        {
            return MapUtils.GetRegionSize();
        }
        #endregion

        #region Local realm services

        /// <summary>
        /// Region coordinates, as compared in InitialGridSetup and GoThroughPortal.
        /// </summary>
        public List<MapPoint> GetOpenRegions()
        {
            return WorldMapService.GetOpenRegions();
        }

        #endregion

        /// <summary>
        /// Passing true to the same setters used in the constructor removes each handler.
        /// </summary>
        private void CleanUpBeforeDestroy()
        {
            _ui.SetRelocateKingdomTileHandler(OnRelocateKingdomTile, true);
            _ui.SetOnTileSelectedHandler(OnUITileSelected, true);
            _ui.SetOnUpdatePathsHandler(OnUpdatePaths, true);
            _ui.SetOnUpdateAllianceHandler(OnUpdateAlliance, true);
        }

        /// <summary>
        /// Removes all fifteen subscriptions that RegisterEvents adds; a new subscription must be
        /// added to both methods.
        /// </summary>
        public override void OnDestroy()
        {
            CleanUpBeforeDestroy();

            base.OnDestroy();

            BattleEvents.OnBattleCreated -= HandleCreateBattleResponse;
            GameEvents.OnSyncComplete -= HandleKingdomUpdate;

            MapEvents.OnGridLoaded -= GridHasUpdated;
            MapEvents.OnKingdomMoved -= HandleSetTileResponse;
            MapEvents.OnStaticMapUpdated -= HandleGetStaticGridResponse;
            MapEvents.OnMovedUpProvince -= HandleOnMovedUpProvince;

            BattleEvents.OnAttackDetected -= HandleIncomingAttackNotification;
            CommanderEvents.OnCommanderReturned -= HandleArmyReturnedNotification;

            BattleEvents.OnTileLost -= ConquerableTileStateChanged;
            BattleEvents.OnTileOccupied -= ConquerableTileStateChanged;

            ResourceTileEvents.OnCommanderRecalled -= HandleRecallStationedSquadResponse;

            PveEvents.OnAttackStarted -= HandleCreatePveBattleResponse;

            MapEvents.OnDynamicTilesUpdated -= HandleTilesAdded;
            MapEvents.OnDynamicTilesRemoved -= HandleTilesRemoved;

            PveEvents.OnPveTargetsUpdated -= HandlePveTargetUpdate;
        }

        /// <summary>
        /// Service subscriptions are added before the base class registers its own.
        /// </summary>
        public override void RegisterEvents()
        {
            ResourceTileEvents.OnCommanderRecalled += HandleRecallStationedSquadResponse;

            PveEvents.OnAttackStarted += HandleCreatePveBattleResponse;

            GameEvents.OnSyncComplete += HandleKingdomUpdate;
            CommanderEvents.OnCommanderReturned += HandleArmyReturnedNotification;

            BattleEvents.OnAttackDetected += HandleIncomingAttackNotification;
            BattleEvents.OnTileLost += ConquerableTileStateChanged;
            BattleEvents.OnTileOccupied += ConquerableTileStateChanged;
            BattleEvents.OnBattleCreated += HandleCreateBattleResponse;

            MapEvents.OnGridLoaded += GridHasUpdated;
            MapEvents.OnKingdomMoved += HandleSetTileResponse;
            MapEvents.OnStaticMapUpdated += HandleGetStaticGridResponse;
            MapEvents.OnMovedUpProvince += HandleOnMovedUpProvince;

            MapEvents.OnDynamicTilesUpdated += HandleTilesAdded;
            MapEvents.OnDynamicTilesRemoved += HandleTilesRemoved;

            PveEvents.OnPveTargetsUpdated += HandlePveTargetUpdate;

            base.RegisterEvents();
        }

        /// <summary>
        /// Replaces the tile manager's static PvE targets with the current set.
        /// </summary>
        private void HandlePveTargetUpdate()
        {
            _ui.TileManager.UpdateStaticTargets(PveService.GetCurrentTargets());
        }

        /// <summary>
        /// Blocks sync refreshes until the next GridHasUpdated, then does the same UI reset as a
        /// kingdom move.
        /// </summary>
        private void HandleOnMovedUpProvince()
        {
            _allowedSync = false;
            HandleSetTileResponse();
        }

        private void ConquerableTileStateChanged(Notification note)
        {
        }

        public override void PeriodicUpdate()
        {
        }

        /// <summary>
        /// The jump target defaults to our kingdom tile; the camera moves when the home grid
        /// finishes loading.
        /// </summary>
        public void GetHomeStaticGrid(MapPoint jumpTarget = null)
        {
            _jumpTarget = jumpTarget ?? WorldMapService.GetOurKingdomLocation();

            KingdomInfoService.ClearCallbacks(true);
            KingdomInfoService.ClearCache();
            KingdomInfoService.AcceptCallbacks();
            RealmService.LoadStaticGrid(true);
            PathService.LoadPublicPaths();
        }

        /// <summary>
        /// portalPoint is a region coordinate and must be among the open regions. Otherwise an
        /// alert is shown and no load or target change happens.
        /// </summary>
        public void GoThroughPortal(MapPoint portalPoint, MapPoint jumpTarget)
        {
            if (GetOpenRegions().Contains(portalPoint))
            {
                _jumpTarget = jumpTarget;

                KingdomInfoService.ClearCallbacks(true);
                KingdomInfoService.ClearCache();
                KingdomInfoService.AcceptCallbacks();
                RealmService.LoadStaticGrid(portalPoint, true);
                PathService.LoadPublicPaths(portalPoint);
            }
            else
            {
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("realm_not_open_title"),
                    L10NUtils.Localize("realm_not_open"), 0);
            }
        }


        private void HandleRecallStationedSquadResponse()
        {
        }

        /// <summary>
        /// The static grid has arrived; the dynamic grid is requested next.
        /// </summary>
        private void HandleGetStaticGridResponse()
        {
            GetGrid(_panTarget == null);
        }

        public void ForceRefreshCurrentResourceTiles()
        {
        }

        /// <summary>
        /// A commander counts as holding the tile when the last point of its deployment path is the
        /// tile's point. For example, a path ending at (5,6) matches a tile at (5,6). Commanders
        /// with no deployment data are skipped.
        /// </summary>
        public bool DoesCommanderThinkHolding(Tile tile)
        {
            List<CommanderData> commanders = CommanderService.GetRosteredCommandersByState(CommanderState.HOLDING);

            if (commanders != null)
            {
                foreach (CommanderData data in commanders)
                {
                    if (data.Commander.DeploymentData != null)
                    {
                        MapPoint destination = data.Commander.DeploymentData.Path.Points[data.Commander.DeploymentData.Path.Points.Count - 1];

                        if (destination == tile.Point)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Requests our own kingdom info without forcing a fetch, then overwrites the returned
        /// object in the callback with location, name, rating, sigil, shield expiry, level,
        /// alliance, protection and kill streak from the local model.
        /// </summary>
        public void ForceRefreshOrcsAndKingdomInfo()
        {
            KingdomInfoService.Request(SettlementService.GetUserId(), (userId, kingdomInfo) =>
            {
                kingdomInfo.ExplicitSetAll(
                    WorldMapService.GetOurKingdomLocation(),
                    SettlementService.GetKingdomName(),
                    SettlementService.GetBuildingRating(),
                    SettlementService.GetOurSigilConfig(),
                    SettlementService.GetShieldExpiryLocal(),
                    SettlementService.GetLevel(),
                    Context.KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance,
                    SettlementService.IsProtected(),
                    SettlementService.GetLongestKillStreak()
                    );

            }, false);
        }

        /// <summary>
        /// Incremental tile changes go straight to the tile manager without a full grid reload.
        /// </summary>
        private void HandleTilesAdded(List<Tile> tiles)
        {
            _ui.TileManager.UpdateTiles(tiles);
        }

        private void HandleTilesRemoved(List<MapPoint> tiles)
        {
            _ui.TileManager.ClearTiles(tiles);
        }

        /// <summary>
        /// Skipped while a province move is pending; see _allowedSync.
        /// </summary>
        private void HandleKingdomUpdate()
        {
            if (_allowedSync)
            {
                ForceRefreshOrcsAndKingdomInfo();
            }
        }

        public CommanderData GetCommander(int commanderId)
        {
            CommanderData commanderData = CommanderService.GetCommander(commanderId);
            return commanderData;
        }

        public MapPoint GetStaticGridUpperLeftMapPoint()
        {
            return RealmService.GetRealmData().BoundsUpperLeft;
        }

        /// <summary>
        /// Only the dynamic grid is loaded.
        /// </summary>
        public void GetGrid(bool jumpPosition = false)
        {
            RealmService.LoadDynamicGrid();
        }

        /// <summary>
        /// The commander id is passed to the UI as the raw string from the notification attributes.
        /// </summary>
        private void HandleArmyReturnedNotification(Notification note)
        {
            string commanderId = note.Attributes["commander_id"];
            _ui.ArmyReturned(commanderId);
        }

        public string GetUserId()
        {
            return SettlementService.GetUserId();
        }

        /// <summary>
        /// InitUI runs first so the UI exists before the grid data is applied. Sync is re-enabled,
        /// the grid and PvE targets are loaded into the UI, and a pending jump target is applied
        /// once and cleared.
        /// </summary>
        private void GridHasUpdated()
        {
            InitUI();

            _allowedSync = true;
            HasGrid = true;

            RealmData realmData = RealmService.GetRealmData();
            int width = realmData.Width;
            int height = realmData.Height;

            _ui.UpdateGridComplete(realmData, width, height, realmData.BoundsUpperLeft, WorldMapService.GetOurKingdomLocation());
            _ui.LoadUIGrid(PveService.GetCurrentTargets(), realmData.DynamicTiles);

            GridUpperLeft = realmData.BoundsUpperLeft;

            if (_jumpTarget != null)
            {
                MapTouchCapture.SetToTilePosition(_jumpTarget);
                _jumpTarget = null;
            }
        }

        /// <summary>
        /// Shared by the kingdom-moved and province-moved events: it refreshes the grid origin,
        /// leaves relocation mode, clears the portal path cache and then pre-populates the path
        /// finder and plays the placement effect.
        /// </summary>
        private void HandleSetTileResponse()
        {
            GridUpperLeft = RealmService.GetRealmData().BoundsUpperLeft;
            _ui.Mode = WorldMapManager.MapMode.Normal;
            UIPathManager.ClearPortalPathCache();
            _ui.PrePopulatePathFinder();
            _ui.PlaySettlementPlacedEffect();
        }


        private void HandleIncomingAttackNotification(Notification note)
        {
            GetLatestIncomingBattles();
        }

        /// <summary>
        /// Fills kingdomInfo synchronously from the settlement model. It also requests our user's
        /// info and overwrites the returned object with the same local values when the reply
        /// arrives.
        /// </summary>
        public void UpdateInfoWithKingdomModel(ref KingdomInfo kingdomInfo)
        {
            SettlementService.GetOurKingdomInfo(ref kingdomInfo);
            KingdomInfoService.Request(Context.KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId,
                (userId, info) =>
                {
                    SettlementService.GetOurKingdomInfo(ref info);
                });
        }

        #region Ui Functions
        /// <summary>
        /// Player and PvE battle creation both end in the same UI notification.
        /// </summary>
        protected void HandleCreateBattleResponse()
        {
            _ui.BattleStarted();
        }

        protected void HandleCreatePveBattleResponse()
        {
            _ui.BattleStarted();
        }

        #endregion

        #region Map Path Functions

        /// <summary>
        /// Supplies the path manager with the current commander ids in each state, all incoming
        /// attacks and the public path UIDs, hashed as AddPublicArmyPaths hashes them.
        /// </summary>
        protected void RemoveFinishedArmyPaths()
        {
            List<int> publicPathIds = new List<int>();

            foreach (PublicPath publicPath in PathService.GetPublicPaths())
            {
                publicPathIds.Add(publicPath.UID.GetHashCode());
            }

            _ui.PathManager.RemoveFinishedArmyPaths(CommanderService.GetRosteredTravellingCommandersIds(true), CommanderService.GetRosteredAttackingCommandersIds(true), CommanderService.GetRosteredGatheringCommandersIds(true), CommanderService.GetRosteredReturningCommandersIds(true), BattleService.GetAllIncomingAttacks(), publicPathIds);
        }

        /// <summary>
        /// Adds a travelling path only when none exists for its hash, so repeated refreshes do not
        /// duplicate it. The path and marker are added at once; a RAID marker is only filled after
        /// the defender's kingdom info arrives.
        /// </summary>
        protected void AddTravellingArmyPaths(KingdomInfo ourInfo)
        {
            if (CommanderService == null || SettlementService == null || _ui == null || _ui.PathManager == null)
                return;

            foreach (KeyValuePair<int, TravelPath> entry in PathService.GetTravellingPaths())
            {
                int commanderId = entry.Key;

                CommanderData commanderData = CommanderService.GetCommander(commanderId);
                int pathHash = CommanderService.GetPathHash(commanderId, CommanderState.TRAVELLING);
                if (_ui.PathManager.GetPath(pathHash) == null)
                {
                    PathMarkerData pathMarkerData = new PathMarkerData(pathHash, SettlementService.GetKingdomName(), SettlementService.GetUserId());
                    _ui.PathManager.AddArmyPathWithMarker(entry.Value.Points, UIPath.PathType.Travelling, pathHash, pathMarkerData);

                    // Only RAID battles look up the defender; other battle types fill the marker
                    // with no target info.
                    if (commanderData.PendingBattle.BattleType.Equals("RAID"))
                    {
                        KingdomInfoService.Request(commanderData.PendingBattle.DefenderUserId, (userId, targetInfo) =>
                        {
                            pathMarkerData.SetForTravelling(commanderData, ourInfo, targetInfo);
                        });
                    }
                    else
                    {
                        pathMarkerData.SetForTravelling(commanderData, ourInfo, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gathering paths have no marker and are keyed by the gathering-state path hash.
        /// </summary>
        protected void AddGatheringArmyPaths()
        {
            foreach (KeyValuePair<int, TravelPath> entry in PathService.GetGatheringPaths())
            {
                int pathHash = CommanderService.GetPathHash(entry.Key, CommanderState.GATHERING);
                if (_ui.PathManager.GetPath(pathHash) == null)
                {
                    _ui.PathManager.AddArmyPathWithoutMarker(entry.Value.Points, UIPath.PathType.Gathering, pathHash);
                }
            }
        }

        /// <summary>
        /// For a commander returning from a battle, the path is added inside the kingdom-info
        /// callback, so it appears only after the defender's info arrives. A missing battle report
        /// skips the commander for this round; because no path was added, a later refresh tries
        /// again.
        /// </summary>
        protected void AddReturningArmyPaths(KingdomInfo ourInfo)
        {
            foreach (KeyValuePair<int, TravelPath> entry in PathService.GetReturningPaths())
            {
                int commanderId = entry.Key;

                CommanderData commanderData = CommanderService.GetCommander(commanderId);
                int commanderIdWithState = CommanderService.GetPathHash(commanderId, CommanderState.RETURNING);
                if (_ui.PathManager.GetPath(commanderIdWithState) == null)
                {
                    PathMarkerData pathMarkerData = new PathMarkerData(commanderIdWithState, SettlementService.GetKingdomName(), SettlementService.GetUserId());

                    Model.BattleReport battle = BattleService.GetBattleReport(commanderData.Commander.DeploymentData.BattleReportId);
                    if (!string.IsNullOrEmpty(commanderData.Commander.DeploymentData.BattleReportId))
                    {
                        if (battle == null)
                        {
                            continue;
                        }

                        // Local copy captured by the callback below.
                        CommanderData currentCommanderData = commanderData;
                        KingdomInfoService.Request(battle.DefenderId, (userId, targetInfo) =>
                        {
                            pathMarkerData.SetForReturningFromBattle(battle, currentCommanderData, ourInfo, targetInfo);
                            _ui.PathManager.AddArmyPathWithMarker(currentCommanderData.Commander.DeploymentData.Path.Points, UIPath.PathType.Returning, commanderIdWithState, pathMarkerData);
                        });
                    }
                    else
                    {
                        pathMarkerData.SetForReturningFromNoBattle(commanderData, ourInfo);
                        _ui.PathManager.AddArmyPathWithMarker(commanderData.Commander.DeploymentData.Path.Points, UIPath.PathType.Returning, commanderIdWithState, pathMarkerData);
                    }
                }
            }
        }

        /// <summary>
        /// Undetected attacks are added if absent. A detected attack whose existing path is still
        /// marked undetected is removed and added again as detected. isShowingInfo is read before
        /// the removal, so an open info panel on hash 42 stays open when that path is rebuilt as
        /// detected.
        /// </summary>
        protected void AddAllIncomingArmyPaths(KingdomInfo ourInfo)
        {
            List<BattleImpl> unDetectedIncomingAttacks = BattleService.GetUnDetectedIncomingAttacks();

            foreach (BattleImpl undetectedBattle in unDetectedIncomingAttacks)
            {
                int battleIdHash = undetectedBattle.Id().GetHashCode();
                if (_ui.PathManager.GetPath(battleIdHash) == null)
                {
                    PathMarkerData pathMarkerData = new PathMarkerData(battleIdHash, SettlementService.GetKingdomName(), SettlementService.GetUserId());
                    BattleImpl currentBattle = undetectedBattle;
                    KingdomInfoService.Request(currentBattle.GetAttackerUserId(), (userId, attackerInfo) =>
                    {
                        pathMarkerData.SetForUnDetectedIncoming(currentBattle, attackerInfo);
                        _ui.PathManager.AddArmyPathWithMarker(currentBattle.GetPathToDefender().Points, UIPath.PathType.IncomingUndetected, battleIdHash, pathMarkerData);
                    });
                }
            }

            List<BattleImpl> detectedIncomingAttacks = BattleService.GetDetectedIncomingAttacks();

            foreach (BattleImpl detectedBattle in detectedIncomingAttacks)
            {
                int battleIdHash = detectedBattle.Id().GetHashCode();
                UIPath path = _ui.PathManager.GetPath(battleIdHash);

                bool isShowingInfo = _ui.PathManager.IsShowingInfo(battleIdHash);

                if (path != null && !path.Detected)
                {
                    _ui.PathManager.RemovePath(battleIdHash);
                    path = null;
                }

                if (path == null)
                {
                    PathMarkerData pathMarkerData = new PathMarkerData(battleIdHash, SettlementService.GetKingdomName(), SettlementService.GetUserId());
                    BattleImpl currentBattle = detectedBattle;
                    KingdomInfoService.Request(currentBattle.GetAttackerUserId(), (userId, attackerInfo) =>
                    {
                        pathMarkerData.SetForDetectedIncoming(currentBattle, attackerInfo, ourInfo);
                        _ui.PathManager.AddArmyPathWithMarker(currentBattle.GetPathToDefender().Points, UIPath.PathType.IncomingDetected, battleIdHash, pathMarkerData, isShowingInfo);
                    });
                }
            }
        }

        /// <summary>
        /// Runs only while a realm is loaded. An absent public path is created. An existing
        /// outgoing path is replaced once its public path reports RETURNING, so it is redrawn as a
        /// returning path. The marker's origin info is requested for our own user id.
        /// </summary>
        protected void AddPublicArmyPaths()
        {
            if (RealmService.RealmIsLoaded)
            {
                foreach (PublicPath publicPath in PathService.GetPublicPaths())
                {
                    UIPath path = _ui.PathManager.GetPath(publicPath.UID.GetHashCode());
                    if (path == null || (path.PathDisplayType == UIPath.PathType.PublicOutgoing && publicPath != null && publicPath.PathType == PublicPathType.RETURNING))
                    {
                        if (path != null)
                        {
                            _ui.PathManager.RemovePath(path.PathId);
                        }

                        PathMarkerData pathMarkerData = new PathMarkerData(publicPath.UID.GetHashCode(), SettlementService.GetKingdomName(), SettlementService.GetUserId());
                        PublicPath currentPath = publicPath;
                        KingdomInfoService.Request(SettlementService.GetUserId(), (userId, originInfo) =>
                        {
                            pathMarkerData.SetForPublic(currentPath, originInfo);
                            UIPath.PathType PublicPath = UIPath.PathType.PublicOutgoing;

                            if (currentPath.PathType == PublicPathType.RETURNING)
                            {
                                PublicPath = UIPath.PathType.PublicReturning;
                            }

                            _ui.PathManager.AddArmyPathWithMarker(currentPath.Path.Points, PublicPath, currentPath.UID.GetHashCode(), pathMarkerData);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes progress and time left on every marker. Only returning commanders pass true as
        /// the second argument, and incoming attacks also pass their detection state.
        /// </summary>
        protected void UpdateMarkers()
        {
            foreach (CommanderData data in
                        CommanderService.GetRosteredCommandersByState(CommanderState.TRAVELLING))
            {
                _ui.PathManager.UpdatePathMarker(
                    CommanderService.GetPathHash(data.Id, CommanderState.TRAVELLING), false,
                    data.Commander.JourneyCompletion, data.Commander.JourneyTimeLeft);
            }

            foreach (CommanderData data in
                CommanderService.GetRosteredCommandersByState(CommanderState.ATTACKING))
            {
                _ui.PathManager.UpdatePathMarker(CommanderService.GetPathHash(data.Id, CommanderState.ATTACKING),
                    false, data.Commander.JourneyCompletion, data.Commander.JourneyTimeLeft);
            }
            foreach (CommanderData data in
                   CommanderService.GetRosteredCommandersByState(CommanderState.RETURNING))
            {
                _ui.PathManager.UpdatePathMarker(CommanderService.GetPathHash(data.Id, CommanderState.RETURNING),
                    true, data.Commander.JourneyCompletion, data.Commander.JourneyTimeLeft);
            }
            foreach (BattleImpl battle in
                BattleService.GetAllIncomingAttacks())
            {
                _ui.PathManager.UpdatePathMarker(battle.Id().GetHashCode(), false, battle.GetTravelProgress(),
                    battle.GetTravelTimeRemaining(), battle.IsDetected());
            }

            if (RealmService.RealmIsLoaded)
            {
                foreach (PublicPath publicPath in PathService.GetPublicPaths())
                {
                    _ui.PathManager.UpdatePathMarker(publicPath.UID.GetHashCode(), false,
                        publicPath.JourneyCompletion, publicPath.MillisUntilArrival);
                }
            }
        }

        /// <summary>
        /// Does nothing until the path finder is ready. Finished paths are removed before new ones
        /// are added, then markers are updated and the UI is told the paths changed. Armies on the
        /// tile manager are refreshed from the path manager's paths even when the path finder is
        /// not ready.
        /// </summary>
        protected void OnUpdatePaths()
        {
            KingdomInfo ourInfo = new KingdomInfo();
            SettlementService.GetOurKingdomInfo(ref ourInfo);

            if (_ui != null)
            {
                if (_ui.PathManager != null && _ui.PathManager.PathFinderReady)
                {
                    RemoveFinishedArmyPaths();
                    AddTravellingArmyPaths(ourInfo);
                    AddGatheringArmyPaths();
                    AddReturningArmyPaths(ourInfo);
                    AddAllIncomingArmyPaths(ourInfo);
                    AddPublicArmyPaths();
                    UpdateMarkers();
                    _ui.PathsUpdated();
                }

                if (_ui.TileManager != null && _ui.PathManager != null)
                {
                    _ui.TileManager.UpdateArmies(_ui.PathManager.GetAllArmyPaths());
                }
            }
        }

        #endregion
        #region Alliance Functions

        /// <summary>
        /// With no alliance on our kingdom model, the static own-alliance id on DigitKingdomTile is
        /// set to null.
        /// </summary>
        protected void OnUpdateAlliance()
        {
            var localAlliance = Context.KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance;

            if (localAlliance != null)
            {
                AllianceInfoService.Request(localAlliance, AllianceInfoCallback, true);
            }
            else
            {
                DigitKingdomTile.ownAllianceId = null;
            }
        }

        /// <summary>
        /// For each member and pending member with a non-empty id, it requests kingdom info, tags
        /// it with this alliance and pushes it to the kingdom tile at that position when its chunk
        /// and tile exist. ShowAllianceInfluence is called once all requests are issued and does
        /// not wait for their callbacks.
        /// </summary>
        private void AllianceInfoCallback(string allianceId, AllianceInfo info)
        {
            if (info != null)
            {
                foreach (string userId in info.Members)
                {
                    if (string.IsNullOrEmpty(userId))
                        continue;

                    KingdomInfoService.Request(userId, (kuId, kingdomInfo) =>
                    {
                        kingdomInfo.SetClientSideAlliance(allianceId);
                        var point = kingdomInfo.Position;
                        var chunk = _ui.TileManager.GetChunk(point.X, point.Y);

                        if (chunk != null)
                        {
                            var kingdomTile = (DigitKingdomTile)chunk.GetTile(point);

                            if (kingdomTile != null)
                            {
                                kingdomTile.KingdomInfoRecievedCallback(kuId, kingdomInfo);
                            }
                        }
                    });
                }

                foreach (string userId in info.PendingMembers)
                {
                    if (string.IsNullOrEmpty(userId))
                        continue;

                    KingdomInfoService.Request(userId, (kuId, kingdomInfo) =>
                    {
                        kingdomInfo.SetClientSideAlliance(allianceId);
                        var point = kingdomInfo.Position;
                        var chunk = _ui.TileManager.GetChunk(point.X, point.Y);

                        if (chunk != null)
                        {
                            var kingdomTile = (DigitKingdomTile)chunk.GetTile(point);

                            if (kingdomTile != null)
                            {
                                kingdomTile.KingdomInfoRecievedCallback(kuId, kingdomInfo);
                            }
                        }
                    });
                }

                DigitKingdomTile.ShowAllianceInfluence(allianceId, info);
            }
        }
        #endregion

        /// <summary>
        /// Fills info from our settlement data.
        /// </summary>
        private void GetGridMapSettlementData(string userId, KingdomInfo info)
        {
            SettlementService.GetOurKingdomInfo(ref info);
        }

    }
}
