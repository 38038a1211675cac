/*
 * Enumerates the keep and four production districts with explicit values 0 to 4.
 */
namespace Belvevik.Kotr.Service
{
	public enum DistrictIndex
	{
		KEEP = 0,
		TIMBER_PRODUCTION = 1,
		STONE_PRODUCTION = 2,
		ORE_PRODUCTION = 3,
		FOOD_PRODUCTION = 4
	}
}
