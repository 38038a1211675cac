using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The battles the player is in and that have not been fought yet, both outgoing and incoming;
    /// stored and announced on every update.
    /// </summary>
    public class PendingBattles : GSModel
    {
        public PendingBattles(List<Battle> battles)
        {
            Battles = battles;
        }

        internal override ModelAction Action
        {
            get { return ModelAction.STORE_AND_NOTIFY; }
        }

        public List<Battle> Battles { get; private set; }

        /// <summary>
        /// The outgoing battle the player's commander with the given id is marching to, or null.
        /// </summary>
        public Battle GetBattleForCommander(int commanderId)
        {
            foreach (Battle battle in Battles)
            {
                if (battle.IsAttacker && battle.AttackerArmies.Core == commanderId)
                {
                    return battle;
                }
            }
            return null;
        }

        internal override void Reset()
        {
        }
    }
}
