/*
 * Holds tiles in a string-keyed dictionary, a list of updated chunk points and a server timestamp
 * string. Action reports NOTIFY. Reset empties both collections but leaves ServerTimestamp
 * unchanged. The Tiles alias at the top names Dictionary<string, Tile>, which shares its name with
 * the property.
 */
using Belvevik.Server.Api;
using System;
using System.Collections.Generic;
using Tiles = System.Collections.Generic.Dictionary<string, Belvevik.Kotr.Model.WorldMap.Tile>;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class TileContainer : GSModel
    {
		internal override ModelAction Action
		{
			get { return ModelAction.NOTIFY; }
		}

        public TileContainer()
        {
			// Both collections exist from construction on. Tiles has an internal setter and can be
			// replaced, while UpdatedChunks cannot.
			Tiles = new Dictionary<string, Tile>();
			UpdatedChunks = new List<MapPoint>();
        }

		//////////////////////////////////////////////
    	//                PROPERTIES                // 
    	//////////////////////////////////////////////
        internal Tiles Tiles { get; set; }

    	//////////////////////////////////////////////
    	//                PROPERTIES                // 
    	//////////////////////////////////////////////
        internal List<MapPoint> UpdatedChunks { get; private set; }

        internal string ServerTimestamp { get; set; }

		//////////////////////////////////////////////
    	//             INTERNAL FUNCTIONS           // 
    	//////////////////////////////////////////////
        internal override void Reset()
        {
			// Clearing in place means any outside code holding these collections sees them
			// emptied.
			Tiles.Clear();
			UpdatedChunks.Clear();
        }
        
    }
}
