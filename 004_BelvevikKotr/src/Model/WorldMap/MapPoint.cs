using System;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// A position on the map (a tile, chunk, region or world coordinate). Two points are equal when
    /// their X and Y are equal, so a point can be used as a dictionary key or found in a list.
    /// </summary>
    [Serializable]
    public class MapPoint
    {
        public MapPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        //////////////////////////////////////////////
        //                PROPERTIES                //
        //////////////////////////////////////////////
        public int X { get; set; }

        public int Y { get; set; }

        //////////////////////////////////////////////
        //             PUBLIC FUNCTIONS             //
        //////////////////////////////////////////////
        public override bool Equals(object obj)
        {
            MapPoint other = obj as MapPoint;
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return X == other.X && Y == other.Y;
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }

        public static bool operator ==(MapPoint a, MapPoint b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(MapPoint a, MapPoint b)
        {
            return !(a == b);
        }
    }
}
