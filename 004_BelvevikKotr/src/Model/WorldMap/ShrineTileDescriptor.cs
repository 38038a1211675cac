/*
 * Reads a shrine tile's type and buff id from its tile data after the base class has set up the
 * shared conquerable data.
 */
using System;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class ShrineTileDescriptor : ConquerableTileDescriptor
    {
        public ShrineTileDescriptor(ConquerableTileData data)
            : base(data)
        {
			// The integer is cast to Info.ShrineTypes with no range check.
			Type = (Info.ShrineTypes) Convert.ToInt32(data.TileData["type"]);
            BuffId = Convert.ToInt32(data.TileData["buff_id"]);
        }

		public Info.ShrineTypes Type { get; private set; }
        public int BuffId { get; private set; }
    }
}
