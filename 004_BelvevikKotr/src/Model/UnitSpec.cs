using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Static description of one unit type of a race: its costs, battle stats, army points and
    /// how strong it is against each kind of unit.
    /// </summary>
    [Serializable]
    public class UnitSpec
    {
        /// <summary>
        /// The kind of a unit, numbered as the server sends it in "type".
        /// </summary>
        public enum UnitType
        {
            INFANTRY = 0,
            RANGED,
            CAVALRY,
            MONSTER,
            MONSTER_HUNTER,
            CHARIOT,
            CANNON,
            SNIPER,
            Structure,
            Great_Hall,
            Dragonborn
        }

        internal UnitType _type;

        internal UnitSpec()
        {
        }

        public int Id { get; internal set; }

        public UnitType EnumType { get { return _type; } }

        /// <summary>
        /// The unit kind by name, e.g. "RANGED".
        /// </summary>
        public string Type { get { return _type.ToString(); } }

        public int TimberCost { get; internal set; }

        public int SilverCost { get; internal set; }

        public int OreCost { get; internal set; }

        public int FoodCost { get; internal set; }

        public int StoneCost { get; internal set; }

        public int WorkerCost { get; internal set; }

        public int BuildPoints { get; internal set; }

        /// <summary>
        /// Milliseconds to recruit one unit: its build points times the configured milliseconds
        /// per build point.
        /// </summary>
        public long RecruitmentTime
        {
            get { return (long)BuildPoints * ServerConfig.StaticModel.Config.MsPerBuildPoint; }
        }

        public int RangeWeighting { get; internal set; }

        public int CavalryWeighting { get; internal set; }

        public int InfantryWeighting { get; internal set; }

        public int MonsterWeighting { get; internal set; }

        public int MonsterHunterWeighting { get; internal set; }

        public UnitStats BattleStats { get; internal set; }

        public int ArmyPoints { get; internal set; }

        public int EquipmentPoints { get; internal set; }

        public int InfantryStrength { get; internal set; }

        public int RangedStrength { get; internal set; }

        public int CavalryStrength { get; internal set; }

        public int MonsterStrength { get; internal set; }
    }
}
