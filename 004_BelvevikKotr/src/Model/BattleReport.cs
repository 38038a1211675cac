/*
 * Turns a BattleResult into a read-only report of one battle from the viewer's side. The
 * constructor copies names, ids, levels and outcome flags, and it separates the keep from the
 * targeted districts. It also works out an XP bonus. It then merges each side's per-commander unit
 * results into one troop list and one commander summary per side. Unit types come from the
 * MilitaryService reached through KotrContext, and the bonus comes from ServerConfig, so both must
 * be ready before a report is built. Two reports are equal when their Ids match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model {
    public class BattleReport {
        private BattleOutcome _result;
        private string _attackerSigil;
        private string _defenderSigil;
        private KingdomInfo _defenderInfo;
        private List<int> _wallLevels;
        private bool _attackerStreakLost;
        private bool _attackerStreakIncreased;

        public BattleReport(BattleResult result) {
            AttackerStreakIncreased = result.AttackerResult.StreakIncreased;
            AttackerStreakLost = result.AttackerResult.StreakLost;
            Id = result.Id;
            // A battle without modifiers gets a multiplier of 1, so scaling by CooldownXPMod then
            // leaves values unchanged.
            CooldownXPMod = result.BattleModifiers != null ? result.BattleModifiers.CooldownXPMod : 1;
            AttackerId = result.AttackerResult.UserId;
            AttackerName = result.AttackerResult.Name;
            AttackerSigil = result.AttackerResult.Sigil;

            DefenderId = result.DefenderResult.UserId;
            DefenderName = result.DefenderResult.Name;
            DefenderSigil = result.DefenderResult.Sigil;

            IsAttacker = result.IsAttacker;
            // The rating delta and winner flag come from OurResult, which is the attacker's result
            // when IsAttacker is true and the defender's result otherwise.
            BattleRatingDelta = result.OurResult.BattleRatingDelta;
            // Compares the text form of the outcome, so an outcome other than WIN, LOSE or
            // SHIELDED reads as UNKNOWN and counts as not winning.
            IsWinner = result.OurResult.WinStatus.Equals("WIN");
            IsDefenderShielded = result.DefenderResult.WinStatus.Equals("SHIELDED");

            Result = result.OurResult.Result;

            // TargetedDistricts is the same list object as result.Targets, so removing KEEP below
            // also changes the BattleResult's list.
            TargetedDistricts = result.Targets;
            WallLevels = result.WallLevels;

            AttackerLevel = result.AttackerResult.PlayerLevel;
            DefenderLevel = result.DefenderResult.PlayerLevel;

            // The keep becomes a flag rather than a district. Remove drops the first KEEP entry,
            // so targets KEEP, A, B give KeepAttacked true and DistrictsAttacked 2.
            if (result.Targets.Contains("KEEP")) {
                KeepAttacked = true;
                TargetedDistricts.Remove("KEEP");
            } else {
                KeepAttacked = false;
            }

            DistrictsAttacked = TargetedDistricts.Count;
            ServerBattleTime = result.ServerBattleTime;

            // The commander maps and troop lists must exist before SetupTroops runs, because it
            // fills them in place.
            AttackingCommanders = new Dictionary<int, BattleCommander>();
            DefendingCommanders = new Dictionary<int, BattleCommander>();

            BattleType = result.BattleType;
            BattleLog = result.BattleLog;

            AttackingTroops = new List<UnitSlot>();
            DefendingTroops = new List<UnitSlot>();

            SetupTroops(result.AttackerResult.CommanderResults, AttackingTroops, AttackingCommanders);
            SetupTroops(result.DefenderResult.CommanderResults, DefendingTroops, DefendingCommanders);

            Spoils = result.Spoils;
            IsCrossRealm = result.IsCrossRealm;
            XpBonus = 0;

            // Only the attacker in a cross-realm battle gets the configured bonus. Every other
            // report keeps an XpBonus of 0.
            if (IsCrossRealm && IsAttacker) {
                XpBonus += ServerConfig.StaticModel.Config.CrossRealmAttackBonus;
            }

            AttackerInfo = result.AttackerResult.Info;
            DefenderInfo = result.DefenderResult.Info;
        }

        public string Id { get; protected set; }

        public bool IsWinner { get; protected set; }

        protected BattleOutcome Result { set { _result = value; } }

        public bool IsAttacker { get; protected set; }

        public string AttackerName { get; protected set; }

        public string AttackerId { get; protected set; }

        protected string AttackerSigil { set { _attackerSigil = value; } }

        public KingdomInfo AttackerInfo { get; protected set; }

        public string DefenderName { get; protected set; }

        public string DefenderId { get; protected set; }

        protected string DefenderSigil { set { _defenderSigil = value; } }

        protected KingdomInfo DefenderInfo { set { _defenderInfo = value; } }

        public int DistrictsAttacked { get; protected set; }

        public bool KeepAttacked { get; protected set; }

        public bool IsDefenderShielded { get; protected set; }

        public Dictionary<int, BattleCommander> AttackingCommanders { get; protected set; }

        public Dictionary<int, BattleCommander> DefendingCommanders { get; protected set; }

        public List<UnitSlot> AttackingTroops { get; protected set; }

        public List<UnitSlot> DefendingTroops { get; protected set; }

        public DateTime ServerBattleTime { get; protected set; }

        public DateTime BattleTime {
            get { return DateTimeUtils.ServerToLocalTime(ServerBattleTime); }
        }

        public Spoils Spoils { get; protected set; }

        public string BattleType { get; protected set; }

        public List<string> TargetedDistricts { get; protected set; }
        protected List<int> WallLevels { set { _wallLevels = value; } }

        public BattleLog BattleLog { get; private set; }

        public int AttackerLevel { get; private set; }

        public int DefenderLevel { get; private set; }

        public float XpBonus { get; private set; }

        public bool IsCrossRealm { get; private set; }

        private bool AttackerStreakLost { set { _attackerStreakLost = value; } }

        private bool AttackerStreakIncreased { set { _attackerStreakIncreased = value; } }

        public int BattleRatingDelta { get; private set; }

        public float CooldownXPMod { get; private set; }

        /// <summary>
        /// Merges one side's commander results. Each unit id appears once in troopList, with Count
        /// and Injured summed over all commanders. Each commander key gets a BattleCommander whose
        /// first value is that commander's injured share of its counted troops.
        /// </summary>
        private void SetupTroops(Dictionary<int, CommanderBattleResult> commanderResults,
            List<UnitSlot> troopList, Dictionary<int, BattleCommander> commanderInfo) {
            var armyService = KotrContext.Instance.ServerContext.Api.Services.GetService<Service.MilitaryService>();

            foreach (var attackingSlotZero in commanderResults) {
                var totalTroops = 0;
                var totalInjured = 0;

                foreach (var unitBattleResult in attackingSlotZero.Value.Slots) {
                    // A slot with unit id 0, or with no injured and no surviving troops, is left
                    // out of both the merged list and the commander's share.
                    if (unitBattleResult.UnitId == 0 || unitBattleResult.Total == 0) {
                        continue; //No collecting for this one.
                    }

                    UnitSlot unitSlotEntry = null;
                    // Searches the list one entry at a time for an entry with the same unit id and
                    // uses only the first match.
                    foreach (var unitSlot in troopList.Where(unitSlot => unitSlot.UnitId == unitBattleResult.UnitId)) {
                        unitSlotEntry = unitSlot;
                        break;
                    }

                    if (unitSlotEntry == null) {
                        // The MilitaryService is asked for the unit's spec only when the unit id
                        // is first added, to record its Type.
                        unitSlotEntry = new UnitSlot(unitBattleResult.UnitId, unitBattleResult.Total, unitBattleResult.Injured, armyService.GetUnitSpec(unitBattleResult.UnitId).Type);
                        troopList.Add(unitSlotEntry);
                    } else {
                        unitSlotEntry.Count += unitBattleResult.Total;
                        unitSlotEntry.Injured += unitBattleResult.Injured;
                    }

                    totalTroops += unitBattleResult.Total;
                    totalInjured += unitBattleResult.Injured;
                }
                // The value is injured over total: 30 injured of 120 troops gives 0.25. A
                // commander with no counted slots keeps the value 1.
                var hp = 1f;
                if (totalTroops > 0) {
                    hp = (float)totalInjured / totalTroops;
                }

                // This is assignment rather than Add, so a key already in commanderInfo is
                // overwritten instead of throwing.
                commanderInfo[attackingSlotZero.Key] = new BattleCommander(hp, attackingSlotZero.Value.ExpGained,
                    attackingSlotZero.Value.CommanderLevel, attackingSlotZero.Value.StreakGained, attackingSlotZero.Value.StreakLost);
            }
        }

        /// <summary>
        /// Sums Count over the slots. Count is filled from Total, so injured troops are included.
        /// An empty list gives 0.
        /// </summary>
        private int GetTroopCount(List<UnitSlot> units) {
            var count = 0;
            foreach (var slot in units) {
                count += slot.Count;
            }
            return count;
        }

        public int GetAttackingTroopCount() {
            return GetTroopCount(AttackingTroops);
        }

        public int GetDefendingTroopCount() {
            return GetTroopCount(DefendingTroops);
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type check is exact, so an instance of a subclass never equals a BattleReport.
            // Matching is then by Id alone, and two null Ids count as equal.
            if (obj.GetType() != typeof(BattleReport)) return false;
            var other = (BattleReport)obj;
            return Id == other.Id;
        }

        public override int GetHashCode() {
            // Hashes the same Id that Equals compares, with 0 for a null Id, so equal reports get
            // equal hashes.
            return (Id != null ? Id.GetHashCode() : 0);
        }
    }
}
