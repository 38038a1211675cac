/*
 * Kingdom state enum, where NoState is the zero default.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{
	public enum KingdomState
	{
		NoState = 0,

		ProvinceUpRequired = 1,
		ProvinceUpPending = 2
	};
}
