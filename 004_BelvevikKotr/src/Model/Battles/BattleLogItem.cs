/*
 * Records one attack within a round: which unit struck which, the amounts on each side, the
 * injuries applied and the attack and HP totals. The setters are internal, so the values are
 * filled inside the assembly.
 */
namespace Belvevik.Kotr.Model.Battles
{
    public class BattleLogItem
    {
        private int _hpBuff;

        internal BattleLogItem()
        {
        }

        public int BattleId { get; internal set; }
        public int Round { get; internal set; }
        public bool IsAttacker { get; internal set; }
        public int AttackingUnit { get; internal set; }
        public int AttackingAmount { get; internal set; }
        public int DefendingUnit { get; internal set; }
        public int DefendingAmount { get; internal set; }
        public int InjuriesApplied { get; internal set; } 

        public int TotalAttack { get; internal set; }
        public int TotalHp { get; internal set; }

        public int AttackBuff { get; internal set; }
        internal int HpBuff { set { _hpBuff = value; } }

        /// <summary>
        /// Worked out on each read: TotalAttack 120 and AttackBuff 30 give 150.
        /// </summary>
        public int TotalDamageApplied { get { return TotalAttack + AttackBuff; } }


    }
}
