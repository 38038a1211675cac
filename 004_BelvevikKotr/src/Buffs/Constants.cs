/*
 * Enums describing buffs. Several use char literals, so their numeric values are the character
 * codes.
 */
namespace Belvevik.Kotr.Buffs
{
	public enum BuffTypes 
	{
		SHRINE = 'S',  // 83
        /// <summary>
        /// A trailing comma after the last member is allowed.
        /// </summary>
        KILL_STREAK = 'K',  // 75
	}
		
	public enum BuffValueTypes
	{
		/// <summary>
		/// No explicit values, so members run from 0 in declaration order.
		/// </summary>
		INCREASE_ATTACK,
		DECREASE_HEAL_TIME,
		INCREASE_SPEED,
		INCREASE_HEALTH,
		INCREASE_GATHERING_SPEED,
		INCREASE_XP_GAINED,
		INCREASE_RARE_ITEM_DROP_RATE,
		INCREASE_CARRY,
		INCREASE_RESOURCES,
        UNLOCK_COMMANDER,
        GIVE_SHIELD
	}
		
	public enum BuffAppliesTypes
	{
		USER = 'U',		// 85
		ALLIANCE = 'A'	// 65
	}
		
	public enum BuffUnitTypes
	{
		ALL = 'A',			// 65
		UNIT_TYPE = 'T',	// 84
		UNIT_ID = 'U',  	// 85
	}
		
	public enum BuffSituations
	{
		AGAINST_INFANTRY,
		AGAINST_RANGED,
		AGAINST_CAVALRY,
		AGAINST_MONSTER,
		AGAINST_MONSTER_HUNTER,
		AGAINST_SUPPLY_WAGON,
		/// <summary>
		/// ALL is 100 and the members after it continue from there, so CRT_BATTLE is 101 and
		/// PVP_DEFENSE is 102.
		/// </summary>
		ALL = 100,
        CRT_BATTLE,
        PVP_DEFENSE,
        PVP_ATTACK,
        REALM_TOWER_BATTLE,
        ORC_BATTLE,
        PVP_ATTACK_OR_DEFENSE,
        SHRINE_ATTACK,
        SHRINE_DEFENSE,
        SHRINE_ATTACK_OR_DEFENSE,
        KINGS_TOWER_ATTACK,
        KINGS_TOWER_DEFENSE,
        KINGS_TOWER,
        GATEHOUSE_ATTACK,
        GATEHOUSE_DEFENSE,
        GATEHOUSE
	}
	
}
