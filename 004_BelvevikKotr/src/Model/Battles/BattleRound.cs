/*
 * One numbered round of a battle. Its LogItems list starts empty and callers add BattleLogItem
 * entries to it.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Battles
{
    public class BattleRound
    {
        public BattleRound(int roundNumber)
        {
            RoundNumber = roundNumber;
            LogItems = new List<BattleLogItem>();
        }

        public int RoundNumber { get; private set;}

        public List<BattleLogItem> LogItems { get; private set; }

       
    }
}
