/*
 * Holds the tiles of one map region along with its bounds, the player's tile and the list of open
 * regions. It resolves portals on the region edge to neighbouring regions. Dynamic tiles take
 * precedence over static ones at the same coordinates.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class RealmData
    {
        private SparseSquareMatrix<Tile> _staticTiles;
        private SparseSquareMatrix<Tile> _dynamicTiles;

        public RealmData(MapPoint realmPoint, MapPoint playerPoint, SparseSquareMatrix<Tile> staticTiles, SparseSquareMatrix<Tile> dynamicTiles)
        {
            _staticTiles = staticTiles;
            _dynamicTiles = dynamicTiles;

            RealmPoint = realmPoint;

            // Region coordinates times RegionSize give the tile bounds. With RegionSize 50, region
            // (2, 3) spans (100, 150) to (150, 200), where the lower right is one past the last
            // tile.
            BoundsUpperLeft = new MapPoint(realmPoint.X * ServerConfig.StaticModel.MapDataConfig.RegionSize, 
                                           realmPoint.Y * ServerConfig.StaticModel.MapDataConfig.RegionSize);
            BoundsLowerRight = new MapPoint(BoundsUpperLeft.X + ServerConfig.StaticModel.MapDataConfig.RegionSize, 
                                            BoundsUpperLeft.Y + ServerConfig.StaticModel.MapDataConfig.RegionSize);

            PlayerLocation = playerPoint;

            // Starts empty, so IsPortalEnabled returns false until the open regions are filled in.
            OpenRegions = new List<MapPoint>();
        }

        internal List<MapPoint> OpenRegions { get; set; }

        public List<Tile> StaticTiles => _staticTiles.GetValueList();

        public List<Tile> DynamicTiles => _dynamicTiles.GetValueList();

        public MapPoint RealmPoint { get; private set; }

        public bool IsLocalRealm { get { return RealmPoint == MapUtils.TileToRegion(PlayerLocation); } }

        public MapPoint BoundsUpperLeft { get; private set; }

        public MapPoint BoundsLowerRight { get; private set; }

        public int Width { get { return ServerConfig.StaticModel.MapDataConfig.RegionSize; } }

        public int Height { get { return ServerConfig.StaticModel.MapDataConfig.RegionSize; } }

        internal MapPoint PlayerLocation { get; set; }
         
        public Tile GetTile(MapPoint point)
        {
            return GetTile(point.X, point.Y);
        }

        /// <summary>
        /// A dynamic tile hides the static one beneath it. Null is returned only when neither
        /// matrix has a tile there.
        /// </summary>
        public Tile GetTile(int x, int y)
        {
            Tile tile = _dynamicTiles[x, y];
            if(tile == null)
            {
                tile = _staticTiles[x, y];
            }
            return tile;
        }

        /// <summary>
        /// A portal is enabled if the region it connects to is open
        /// </summary>
        public bool IsPortalEnabled(Tile portalTile)
        {
            if(portalTile == null)
            {
                throw new ArgumentNullException("portalTile");
            }

            if(portalTile.Type == TileType.Portal)
            {
                var target = GetPortalTarget(portalTile);
                return OpenRegions.Contains(target);
            }
            return false;
        }

        /// <summary>
        /// Tile coordinates are absolute, so an edge is found with modulo Width. With Width 50, X
        /// 100 moves the target one region left, and X 149 moves it one region right. A corner tile
        /// shifts both axes, and a tile away from the edge returns this region. Y is also tested
        /// against Width, which equals Height.
        /// </summary>
        public MapPoint GetPortalTarget(Tile portalTile)
        {
            var target = new MapPoint(RealmPoint.X, RealmPoint.Y);
            if(portalTile.X % Width == 0)
            {
                target.X--;
            }

            if((portalTile.X + 1) % Width == 0)          
            {
                target.X++;
            }

            if(portalTile.Y % Width == 0)
            {
                target.Y--;
            }

            if((portalTile.Y + 1) % Width == 0)
            {
                target.Y++;
            }

            return target;
        }
    }
}
