using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Gold cost ratios for speeding things up, per second of remaining time, plus the silver
    /// cost of healing per minute.
    /// </summary>
    [Serializable]
    public class SpeedupConfig
    {
        internal SpeedupConfig(float spawnCost, float equipmentCost, float healingCost, int silverHealCost,
                               float tier1UpgradeCost, float tier2UpgradeCost, float tier3UpgradeCost, float tier4UpgradeCost)
        {
            SpawnCost = spawnCost;
            EquipmentCost = equipmentCost;
            HealingCost = healingCost;
            SilverHealCost = silverHealCost;
            Tier1UpgradeCost = tier1UpgradeCost;
            Tier2UpgradeCost = tier2UpgradeCost;
            Tier3UpgradeCost = tier3UpgradeCost;
            Tier4UpgradeCost = tier4UpgradeCost;
        }

        public float SpawnCost { get; private set; }

        public float EquipmentCost { get; private set; }

        public float HealingCost { get; private set; }

        /// <summary>
        /// Silver per minute of healing left.
        /// </summary>
        public int SilverHealCost { get; private set; }

        public float Tier1UpgradeCost { get; private set; }

        public float Tier2UpgradeCost { get; private set; }

        public float Tier3UpgradeCost { get; private set; }

        public float Tier4UpgradeCost { get; private set; }
    }
}
