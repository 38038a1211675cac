/*
 * Holds one batch of BattleResult entries and the total number of reports available. As a GSModel
 * its Action is NOTIFY and Reset does nothing. MAX_CACHE_SIZE is a mutable static set to 30.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model {
    public class BattleResults : GSModel {
        public static int MAX_CACHE_SIZE = 30;
        private int _totalReportsAvailable;
        internal override ModelAction Action { get { return ModelAction.NOTIFY; } }

        public BattleResults(List<BattleResult> reports, int totalReportsAvailable) {
            Results = reports;
            TotalReportsAvailable = totalReportsAvailable;
        }

        public List<BattleResult> Results { get; protected set; }

        protected int TotalReportsAvailable { set { _totalReportsAvailable = value; } }

        internal override void Reset() {}
    }
}
