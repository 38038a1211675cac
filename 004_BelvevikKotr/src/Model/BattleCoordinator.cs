/*
 * Enums for commander state, battle type and battle outcome, each with explicit values.
 * BattleOutcome starts at 1, so its zero default names no member.
 */
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model
{
    public enum CommanderState
    {
        IDLE = 0,
        TRAVELLING = 1,
        ATTACKING = 2,
        GATHERING = 3,
        RETURNING = 4,
        DEFENDING = 5,
        HOLDING = 6,
        LOOT_IDLE = 7,
        HEALING = 8,
        INJURED = 9
    }

    public enum BType
    {
        RAID = 0,
        PVE = 1,
        RESOURCE_TILE = 2,
        INTERCEPTION = 3,
        SCOUT = 4,
        UNKNOWN = 5
    }


    public enum BattleOutcome
    {
        WIN = 1,
        LOSE = 2,
        SHIELDED = 3
    }
}
