/*
 * Describes a tile rectangle as a value type, built either from an origin and a size or from its
 * edges through FromLTRB. Left and Top are X and Y, while Right and Bottom are derived, so
 * changing Width or Height moves the far edges. Equality and hashing compare all four fields.
 */
using System;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// A rectangle of map tiles. Left and Top are inside the rect, Right and Bottom are just past
    /// it, so a rect from (10, 20) to (15, 30) is 5 tiles wide and 10 tiles high.
    /// </summary>
    [Serializable]
    public struct MapRect
    {
        public MapRect(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// FromLTRB(10, 20, 15, 30) gives X 10, Y 20, Width 5, Height 10; a right edge below the
        /// left yields a negative width, for which Contains is never true.
        /// </summary>
        public static MapRect FromLTRB(int left, int top, int right, int bottom)
        {
            return new MapRect(left, top, right - left, bottom - top);
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Left { get { return X; } }

        public int Top { get { return Y; } }

        public int Right { get { return X + Width; } }

        public int Bottom { get { return Y + Height; } }

        public bool Contains(int x, int y)
        {
            // Half-open test: for the rect from (10, 20) to (15, 30), x 14 is inside and x 15 is
            // not.
            return x >= Left && x < Right && y >= Top && y < Bottom;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MapRect))
            {
                return false;
            }
            MapRect other = (MapRect)obj;
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override int GetHashCode()
        {
            // Mixes all four fields with the multiplier 397, so equal rects always hash alike, as
            // Equals requires.
            return ((X * 397 ^ Y) * 397 ^ Width) * 397 ^ Height;
        }

        public override string ToString()
        {
            return string.Format("(L {0}, T {1}, R {2}, B {3})", Left, Top, Right, Bottom);
        }

        public static bool operator ==(MapRect a, MapRect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MapRect a, MapRect b)
        {
            return !a.Equals(b);
        }
    }
}
