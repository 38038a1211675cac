/*
 * Value pair holding the winner and loser battle ratings as floats.
 */
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Service
{
    public struct BattleRatingsTuple
    {
        public float Winner;
        public float Loser;
    }
}
