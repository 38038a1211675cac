/*
 * Keeps rounds per int battle key in a dictionary that starts empty. OUTER_BATTLE is 0 and
 * INNER_BATTLE is 1.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Battles
{
	public class BattleLog
	{
		public static int OUTER_BATTLE = 0;
        public static int INNER_BATTLE = 1;

		internal BattleLog()
		{
            Battles = new Dictionary<int, List<BattleRound>>();
		}

        public Dictionary<int, List<BattleRound>> Battles { get; private set; }
	}
}
