/*
 * One kingdom's side of a battle: its identity, level, rating change, streak flags and
 * per-commander results keyed by int. The outcome is stored as an enum. Result returns it as the
 * enum and WinStatus returns it as text. Update fills the identity fields in one call.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Battles {
    public class KingdomBattleResult {
        internal BattleOutcome _winStatus;
        private string _raceId;
        private bool _viewed;

        internal KingdomBattleResult() {
            CommanderResults = new Dictionary<int, CommanderBattleResult>();
        }

        public string Name { get; internal set; }

        internal string RaceId { set { _raceId = value; } }

        public string UserId { get; internal set; }

        internal bool Viewed { set { _viewed = value; } }

        public int PlayerLevel { get; internal set; }

        public Dictionary<int, CommanderBattleResult> CommanderResults { get; protected set; }

        public KingdomInfo Info { get; internal set; }

        public bool StreakLost { get; internal set; }

        public bool StreakIncreased { get; internal set; }

        public int BattleRatingDelta { get; internal set; }

        public string Sigil { get; protected set; }

        public string WinStatus {
            get {
                // BattleReport tests this text against "WIN" and "SHIELDED", so the strings here
                // and there must match. An outcome not listed gives "UNKNOWN".
                switch ( _winStatus ) {
                    case BattleOutcome.WIN:
                        return "WIN";
                    case BattleOutcome.LOSE:
                        return "LOSE";
                    case BattleOutcome.SHIELDED:
                        return "SHIELDED";
                    default:
                        return "UNKNOWN";
                }
            }
        }

        public BattleOutcome Result {
            get { return _winStatus; }
        }

        /// <summary>
        /// Sets the info, name, race and sigil together and overwrites any earlier values.
        /// </summary>
        public void Update(KingdomInfo info, string name, string raceId, string sigil) {
            Info = info;
            Name = name;
            RaceId = raceId;
            Sigil = sigil;
        }
    }
}
