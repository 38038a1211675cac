/*
 * Wraps the list of map points handed to the constructor by reference. Outside code can read the
 * list, but only derived types can reassign it.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class TravelPath
    {
        public TravelPath(List<MapPoint> points)
        {
            Points = points;
        }

        //////////////////////////////////////////////
        //                PROPERTIES                //
        //////////////////////////////////////////////
        public List<MapPoint> Points
        {
            get;
            protected set;
        }
    }
}
