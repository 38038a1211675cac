/*
 * Reward kinds with explicit values from 0 to 11, where UNKNOWN is the zero default.
 */
namespace Belvevik.Kotr.Api
{
	public enum RewardType 	
	{
		UNKNOWN = 0,
		GOLD = 1,
		SILVER = 2,
		TROOPS = 3,
		CRAFTING_MATERIAL = 4,
		CRAFTING_STONE = 5,
		CRAFTING_ITEM = 6,
		CHEST = 7,
		TIMBER = 8,
		STONE = 9,
		FOOD = 10,
		ORE = 11
	}
}
