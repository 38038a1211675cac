/*
 * Represents a map cell placed by X and Y, with a kind and optional per-kind data objects. After
 * construction, Init sets the coordinates, Point, Type and, unless told not to, an "x:y" Id. The
 * Is methods only test Type. Equality and hashing use X and Y alone, so two tiles at the same spot
 * compare equal whatever their data. CreateDummyEnvironmentTile builds an environment tile that
 * has no Id.
 */
using Belvevik.Server.Api;
using Belvevik.Kotr.Context;
using System;

namespace Belvevik.Kotr.Model.WorldMap 
{
    public class Tile : GSModel
    {
		/// <summary>
		/// Tiles report NONE, unlike the containers that hold them.
		/// </summary>
		internal override ModelAction Action { get { return ModelAction.NONE; } }
        
		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        public string Id { get; private set; }
		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        public int X { get; private set; }
		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        public int Y { get; private set; }
		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        public MapPoint Point { get; private set; }
		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
		public TileType Type { get; private set; }
        // Specific TileData
        public EnvironmentTileData EnvironmentTileData { get; internal set; }
        public KingdomTileData KingdomTileData { get; internal set; }
        /// <summary>
        /// Code in the assembly can set these two, but only Tile itself can read them.
        /// </summary>
        internal SpawnTileData SpawnTileData { private get; set; }
        public ConquerableTileData ConquerableTileData { get; internal set; }
        internal PortalTileData PortalTileData { private get; set; }

        //////////////////////////////////////////////
		//             PUBLIC FUNCTIONS             //
		//////////////////////////////////////////////
        public void Init(int x, int y, TileType type, bool createId = true)
        {
            // With createId false, Id keeps its earlier value, which is null for a new tile.
            if (createId)
            {
                // For x 12 and y -3 the Id is "12:-3".
                Id = string.Format("{0}:{1}", x, y);
            }
            Point = new MapPoint(x, y);
            Type = type;
            X = x;
            Y = y;
        }

        public bool IsKingdom()
        {
            return Type == TileType.Kingdom;
        }

        public bool IsEnvironment()
        {
            return (Type == TileType.Environment);
        }

        public bool IsConquerable()
        {
            return (Type == TileType.Conquerable);
        }

        public bool IsPortal()
        {
            return (Type == TileType.Portal);
        }

        //////////////////////////////////////////////
		//             INTERNAL FUNCTIONS           //
		//////////////////////////////////////////////
        internal override void Reset()
        {

        }

        public static Tile CreateDummyEnvironmentTile(string typeId, int x, int y)
        {
            Tile tile = new Tile();
            // Passing false leaves this tile's Id null; only the environment data carries typeId.
            tile.Init(x, y, TileType.Environment, false);
            tile.EnvironmentTileData = new EnvironmentTileData(typeId, 0, "0");

            return tile;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // This exact type check means an instance of any subclass is never equal to a Tile.
            if (obj.GetType() != typeof(Tile))
                return false;
            Tile t = (Tile)obj;
            // Only the coordinates are compared; Id, Type and data are ignored.
            return X == t.X && Y == t.Y;
        }

        public override int GetHashCode()
        {
            // Equal tiles share a hash, but swapped coordinates collide, so (2,5) and (5,2) hash
            // alike and every (n,n) tile hashes to 0.
            return X.GetHashCode() ^ Y.GetHashCode();
        }
    }
}
