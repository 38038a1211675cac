/*
 * Converts map coordinates between tile, chunk, region and world scales using sizes from the
 * server's static configuration, and rounds down so that negative coordinates fall into the
 * correct cell.
 */
#region Namespaces

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;

#endregion

namespace Belvevik.Kotr.Utility
{
    public sealed class MapUtils
    {
        #region Static Members and Methods

        public static MapPoint TileToChunk(MapPoint tile)
        {
            return ChangeUpScale(tile.X, tile.Y, ServerConfig.StaticModel.MapDataConfig.ChunkSize);
        }

        public static MapPoint TileToRegion(MapPoint tile)
        {
            return ChangeUpScale(tile.X, tile.Y, ServerConfig.StaticModel.MapDataConfig.RegionSize);
        }

        public static MapPoint TileToWorld(MapPoint tile)
        {
            return ChangeUpScale(tile.X, tile.Y, ServerConfig.StaticModel.MapDataConfig.WorldSize);
        }

        public static int GetRegionSize()
        {
            return ServerConfig.StaticModel.MapDataConfig.RegionSize;
        }

        /// <summary>
        /// Scales a region up to its first tile, then rounds down into worlds. With RegionSize 10
        /// and WorldSize 100, region (3,-2) becomes tile (30,-20) and then world (0,-1).
        /// </summary>
        public static MapPoint RegionToWorld(MapPoint region)
        {
            MapPoint down = ChangeDownScale(region.X, region.Y, ServerConfig.StaticModel.MapDataConfig.RegionSize);
            return ChangeUpScale(down.X, down.Y, ServerConfig.StaticModel.MapDataConfig.WorldSize);
        }

        /// <summary>
        /// Floor division for positive b: -1 divided by 10 gives (-1-10+1)/10 = -1, where plain C#
        /// division would truncate to 0.
        /// </summary>
        private static int RoundDownDivide(int a, int b)
        {
            if (a >= 0)
                return a/b;
            return (a - b + 1)/b;
        }

        private static MapPoint ChangeUpScale(int x, int y, int width)
        {
            int newX = RoundDownDivide(x, width);
            int newY = RoundDownDivide(y, width);
            return new MapPoint(newX, newY);
        }

        private static MapPoint ChangeDownScale(int x, int y, int width)
        {
            x *= width;
            y *= width;
            return new MapPoint(x, y);
        }

        #endregion
    }
}
