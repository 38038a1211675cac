#region Namespaces

using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

#endregion

namespace Belvevik.Kotr.Service
{
    public class WorldMapService : GSService
    {
        #region Constructors

        /// <summary>
        /// Listeners are registered once per service instance; each update replaces the cached
        /// model, so the getters below always read the most recent Kingdom, StaticModel and
        /// WorldState.
        /// </summary>
        public WorldMapService(ServerContext context) : base(context)
        {
            Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);
            Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
            Models.RegisterModelListener<WorldState>(HandleWorldStateUpdate);
        }

        #endregion

        #region Private Methods and Event Handlers

        private void HandleKingdomUpdate(GSModel model)
        {
            // The "as" cast yields null for any other model type, which leaves the cache empty
            // rather than throwing.
            _kingdom = model as Kingdom;
        }

        /// <summary>
        ///     Handles model updates from server
        /// </summary>
        private void HandleWorldStateUpdate(GSModel model)
        {
            _worldState = model as WorldState;
        }

        /// <summary>
        ///     This function handles when a StaticModel update is received.
        /// </summary>
        /// <param name="model">The Model.</param>
        private void HandleStaticModelUpdate(GSModel model)
        {
            _staticModel = model as StaticModel;
        }

        #endregion

        #region Public Methods

        public void RequestMapInfo()
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MAP_GET_INFO);
            // The endpoint is sent an empty JSON object as its body.
            request.Body = "{}";
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
            {
                if (requestSuccessful)
                    MapEvents.TriggerMapInfoReceived();
                else
                {
                    LogUtils.LogWarning("Map Service: An error occurred loading map info.");
                    // The error is looked up by the request's Uid, so the same request object must
                    // be used after dispatch.
                    MapEvents.TriggerMapInfoFailed(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        ///     Returns whether a tile is in our range, or not.
        /// </summary>
        /// <param name="x">The x coord of the tile.</param>
        /// <param name="y">The y coord of the tile.</param>
        public bool IsTileInRange(int x, int y)
        {
            // Casting to long before subtracting and squaring keeps large coordinate differences
            // from overflowing int. For example, a kingdom at (10, 10), tile (13, 14) and a max
            // distance of 5 give 9 + 16 = 25 <= 25, so the tile is in range.
            long deltaX = (long)_kingdom.Location.X - x;
            long deltaY = (long)_kingdom.Location.Y - y;
            long maxDistance = _staticModel.Config.MaxTravelDistance;
            // Comparing squared distances avoids a square root, and a tile exactly on the circle
            // counts as in range.
            return (deltaX*deltaX + deltaY*deltaY) <= maxDistance*maxDistance;
        }

        /// <summary>
        ///     Returns our [Kingdom's] region position.
        /// </summary>
        /// <returns>The region position.</returns>
        public MapPoint GetOurKingdomLocation()
        {
            // This returns null when no kingdom has been received yet; HasKingdomLocation checks
            // the same condition without relying on the exception.
            try
            {
                return _kingdom.Location;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        public bool HasKingdomLocation()
        {
            return _kingdom != null && _kingdom.Location != null;
        }

        /// <summary>
        ///     Returns the region id (index) of the given regionPosition.
        ///     The region id is the index of this region in the Open Regions list.
        /// </summary>
        /// <param name="regionPosition">The region position.</param>
        /// <returns>The id/index of this region in the Open Regions list.</returns>
        public int GetRegionId(MapPoint regionPosition)
        {
            // This returns -1 when the region is not in the open list. The match depends on
            // MapPoint equality.
            return GetOpenRegions().IndexOf(regionPosition);
        }

        /// <summary>
        ///     Returns our [capital's] region position.
        /// </summary>
        /// <returns>The region position.</returns>
        public MapPoint GetOurRegion()
        {
            var ourLocation = GetOurKingdomLocation();
            // MapUtils.TileToRegion dereferences the tile, so this cannot work before a kingdom
            // location is known.
            return MapUtils.TileToRegion(ourLocation);
        }

        /// <summary>
        ///     Returns our id in our region (index)
        ///     The region id is the index of this region in the Open Regions list.
        /// </summary>
        /// <returns>Our id in our region (index) in our region's world</returns>
        public int GetOurRegionId()
        {
            return GetRegionId(GetOurRegion());
        }

        /// <summary>
        ///     Returns the location of a region, based on its ID/index.
        /// </summary>
        /// <param name="regionId">The ID of the region (its index within the open realms).</param>
        /// <returns>The location of the region.</returns>
        public MapPoint GetRegionLocation(int regionId)
        {
            var openRegions = GetOpenRegions();

            // Out-of-range ids, including the -1 that GetRegionId returns, map to null instead of
            // throwing.
            if (regionId < 0 || regionId >= openRegions.Count) return null;

            return openRegions[regionId];
        }

        /// <summary>
        ///     Returns a list of open regions for our world.
        /// </summary>
        /// <returns>The list of open regions.</returns>
        public List<MapPoint> GetOpenRegions()
        {
            return GetOpenRegions(GetOurWorld());
        }

        /// <summary>
        ///     Returns a list of open regions for a specific world.
        /// </summary>
        /// <param name="world">The world position of the specific world for which to get open regions for.</param>
        /// <returns>The list of open regions.</returns>
        public List<MapPoint> GetOpenRegions(MapPoint world)
        {
            // This requires a WorldState to have been received; until then _worldState is null.
            return _worldState.GetOpenRegionsForWorld(world);
        }

        /// <summary>
        ///     Returns our [Kingdom's] world position.
        /// </summary>
        /// <returns>The world position.</returns>
        public MapPoint GetOurWorld()
        {
            MapPoint ourLocation = GetOurKingdomLocation();
            return MapUtils.TileToWorld(ourLocation);
        }

        /// <summary>
        ///     Returns our [capital's] world coord index/id.
        ///     The world id is the index of the world, within the Open Worlds list.
        /// </summary>
        /// <returns>Our world id (index).</returns>
        public int GetOurWorldId()
        {
            return GetWorldId(GetOurWorld());
        }

        /// <summary>
        ///     Returns the world id (index) of the region at given worldPosition.
        ///     The world id is the index of this world within the Open Worlds list.
        /// </summary>
        /// <param name="worldPosition">The world position.</param>
        /// <returns>The world id (index) of the region.</returns>
        public int GetWorldId(MapPoint worldPosition)
        {
            return GetOpenWorlds().IndexOf(worldPosition);
        }

        /// <summary>
        ///     This function returns all open worlds.
        /// </summary>
        public List<MapPoint> GetOpenWorlds()
        {
            // This returns the WorldState's own list, not a copy.
            return _worldState.OpenWorldIds;
        }

        /// <summary>
        ///     Returns the distance between two map points. Currently there's no support for this 
        ///     calculation going across the world wrap, so worlds/realms must have the same X, or same Y, 
        ///     in order to be calculated properly.
        /// </summary>
        /// <param name="mapPointA">The first map point.</param>
        /// <param name="mapPointB">The second map point.</param>
        public int GetRealmDistance(MapPoint mapPointA, MapPoint mapPointB)
        {
            // This is the Manhattan distance. For example, (1, 2) and (4, 0) give 3 + 2 = 5.
            return Math.Abs(mapPointA.X - mapPointB.X) + Math.Abs(mapPointA.Y - mapPointB.Y);
        }

        /// <summary>
        ///     Returns a list of closing regions.
        /// </summary>
        /// <returns>The list of closing regions.</returns>
        public List<MapPoint> GetClosingRegions()
        {
            // The result is a new list, so callers may change it without affecting the closing
            // map.
            return new List<MapPoint>(_worldState.ClosingRegionIds.Keys);
        }

        /// <summary>
        ///     Returns whether region is closing.
        /// </summary>
        /// <param name="realm">The region to check.</param>
        /// <returns>True if the region is closing.</returns>
        public bool IsRealmClosing(MapPoint realm)
        {
            return _worldState.ClosingRegionIds.ContainsKey(realm);
        }

        /// <summary>
        ///     Returns whether our kingdom's region is closing.
        /// </summary>
        /// <returns>True if our kingdom's region is closing.</returns>
        public bool IsOurRealmClosing()
        {
            return IsRealmClosing(GetOurRegion());
        }

        /// <summary>
        ///     Returns the amount of time left, in milliseconds, until we can move
        ///     an area of the map server.
        /// </summary>
        /// <param name="realm">The realm in question.</param>
        public long GetRealmTimeRemaining(MapPoint realm)
        {
            // Not closing, so no time remainding.
            if (!IsRealmClosing(realm))
                return -1;

            // The closing time is compared against the context's UTC clock, so the stored times
            // are taken to be UTC.
            var timeDeltaWhenOpens = _worldState.ClosingRegionIds[realm] - KotrContext.Instance.DateTimeFactory.UtcNow;
            return (long) Math.Max(0, timeDeltaWhenOpens.TotalMilliseconds);
        }

        /// <summary>
        /// This is the remaining time for our own region, with the same -1 and 0 meanings as
        /// GetRealmTimeRemaining.
        /// </summary>
        public long GetOurRealmTimeRemaining()
        {
            return GetRealmTimeRemaining(GetOurRegion());
        }

        /// <summary>
        /// A realm is closing soon when it is closing and has less than the configured warning time
        /// left. For example, a 10-minute warning is 600000 ms.
        /// </summary>
        public bool IsRealmClosingSoon(MapPoint realm)
        {
            long timeLeft = GetRealmTimeRemaining(realm);
            // A negative value means the realm is not closing, which is never a warning.
            if (timeLeft < 0)
                return false;

            var minMoveWarningTime =
                TimeSpan.FromSeconds(_staticModel.Config.MapConfig.MapClosingWarningMinutes*60);
            return timeLeft < minMoveWarningTime.TotalMilliseconds;
        }

        /// <summary>
        ///     Returns the gold cost to move our kingdom.
        /// </summary>
        /// <returns>Gold cost for moving our kingdom.</returns>
        public int GetMoveKingdomCost()
        {
            return _staticModel.Config.MoveKingdomCost;
        }

        /// <summary>
        ///     Returns if the region is in our world and if it is currently open.
        /// </summary>
        /// <returns>True if region is open.</returns>
        public bool IsRegionOpenInOurWorld(MapPoint region)
        {
            // The null check is needed because List.Contains would otherwise compare against a
            // null entry.
            if (region == null)
                return false;

            return GetOpenRegions().Contains(region);
        }

        /// <summary>
        ///     Returns if the tile is in our world.
        /// </summary>
        /// <returns>True if tile is in our world.</returns>
        public bool IsTileInOurWorld(MapPoint location)
        {
            if (location == null)
                return false;

            // Both points are converted at world scale, so this compares world coordinates.
            return MapUtils.TileToWorld(location).Equals(GetOurWorld());
        }

        /// <summary>
        ///     This function converts some given coordinates, in a region, into "global" coordinates.
        /// </summary>
        public MapPoint CoordsToGlobal(int region, int x, int y)
        {
            // An invalid region index, or missing state, is reported as a null result rather than
            // an exception. For example, region (2, 3) with a region size of 64 and x = 5, y = 6
            // gives (133, 198).
            try
            {
                MapPoint regionLoc = GetOpenRegions()[region];
                int globalX = x + (regionLoc.X*MapUtils.GetRegionSize());
                int globalY = y + (regionLoc.Y*MapUtils.GetRegionSize());
                return new MapPoint(globalX, globalY);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Backing Fields

        private Kingdom _kingdom;
        private WorldState _worldState;
        private StaticModel _staticModel;
        #endregion
    }
}
