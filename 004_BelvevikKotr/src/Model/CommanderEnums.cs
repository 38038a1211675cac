/*
 * Unit slot and resource type enums numbered from 0 in declaration order, with UNKNOWN last in
 * ResourceTypes.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Items;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public enum UnitSlotState {
		ACTIVE = 0,
		INJURED,
		HEALING,
		OUT_OF_ACTION
	}

	public enum ResourceTypes {
		ORE = 0,
		FOOD,
		TIMBER,
		STONE,
		SILVER,
		KEEP,
		UNKNOWN
	}

}
