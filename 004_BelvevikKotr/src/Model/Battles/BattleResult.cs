/*
 * Holds one battle: both kingdoms' results, the targets, wall levels, spoils, log and modifiers.
 * IsAttacker picks the viewer's side through OurResult. BattleReport reads it once to build its
 * view.
 */
using System;
using System.Collections.Generic;
using Belvevik.Gripeclient.Model;

namespace Belvevik.Kotr.Model.Battles
{
	public class BattleResult
	{
		internal BType _battleType; 
		private bool _hasSlaveWagon;
		
		internal BattleResult ()
		{
            // Targets and WallLevels start as empty lists and have private setters, so they are
            // never null after construction.
            Targets = new List<string>();
            WallLevels = new List<int>();
		}

        public string Id { get; internal set; }
        public DateTime ServerBattleTime { get; internal set; }

        public string BattleType {
            get {
                // Maps the internal enum to the text that BattleReport stores. Any value other
                // than RAID, PVE or RESOURCE_TILE becomes UNKNOWN.
                switch(_battleType) {
                    case BType.RAID:
                        return "RAID";
                    case BType.PVE:
                        return "PVE";
                    case BType.RESOURCE_TILE:
                        return "RESOURCE_TILE";
                     default:
                        return "UNKNOWN";
                }
            }
        }

        public KingdomBattleResult DefenderResult { get; internal set; }

        public KingdomBattleResult AttackerResult { get; internal set; }

        public Spoils Spoils { get; internal set; }
		
        public List<string> Targets { get; private set; }

        public List<int> WallLevels { get; private set; }

        public bool IsPve { get; internal set; }

        internal bool HasSlaveWagon {
            set {
                _hasSlaveWagon = value;
            }
        }

        public const int SLAVE_WAGON_ID = 17;

        public BattleLog BattleLog { get; internal set; }

        public bool IsCrossRealm { get; internal set; }

        public BattleModifiers BattleModifiers { get; internal set; }

        public bool IsAttacker { get; internal set; }

        /// <summary>
        /// Returns AttackerResult when IsAttacker is true and DefenderResult otherwise.
        /// </summary>
        public KingdomBattleResult OurResult {
            get {
                if (IsAttacker)
                    return AttackerResult;
                return DefenderResult;
            }
        }
	}
}
