/*
 * Tracks the open worlds, the open regions of each world and a time for each closing region, all
 * keyed by MapPoint. The constructor creates empty collections, and the private setters keep those
 * same instances for the object's life, so callers fill them in place. Action reports
 * STORE_AND_NOTIFY. Reset does nothing, so the contents survive a reset. GetOpenRegionsForWorld
 * reads the per-world map without failing on a world it does not know.
 */
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.Parse;
using Belvevik.Kotr.Model.WorldMap;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class WorldState : GSModel
    {
		internal override ModelAction Action
		{ 
			get { return ModelAction.STORE_AND_NOTIFY; }
		}

        public WorldState()
        {
			OpenWorldIds = new List<MapPoint>();
			OpenRegionIds = new Dictionary<MapPoint, List<MapPoint>>();
			ClosingRegionIds = new Dictionary<MapPoint, DateTime>();
        }

		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
        public List<MapPoint> OpenWorldIds
        {
            get;
            private set;
        }

		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
		public Dictionary<MapPoint, List<MapPoint>> OpenRegionIds
        {
            get;
            private set;
        }

		//////////////////////////////////////////////
		//                PROPERTIES                //
		//////////////////////////////////////////////
		public Dictionary<MapPoint, DateTime> ClosingRegionIds
		{
			get;
			private set;
		}

        //////////////////////////////////////////////
        //             PUBLIC FUNCTIONS             //
        //////////////////////////////////////////////
        public List<MapPoint> GetOpenRegionsForWorld(MapPoint worldId)
        {
            // A known world returns its stored list, so changes to it show in OpenRegionIds. An
            // unknown world gets a new empty list that is not stored, so adding to it changes
            // nothing here.
            if (OpenRegionIds.ContainsKey(worldId))
            {
                return OpenRegionIds[worldId];
            }
            else
            {
                return new List<MapPoint>();
            }
        }

        //////////////////////////////////////////////
        //             INTERNAL FUNCTIONS           //
        //////////////////////////////////////////////
        internal override void Reset()
        {

        }
    }
}
