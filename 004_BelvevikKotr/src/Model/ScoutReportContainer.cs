using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The player's scout reports as "scout_reports" lists them, in server order; stored and
    /// announced.
    /// </summary>
    public class ScoutReportContainer : GSModel
    {
        public ScoutReportContainer()
        {
            Reports = new List<ScoutReport>();
        }

        internal override ModelAction Action
        {
            get { return ModelAction.STORE_AND_NOTIFY; }
        }

        public List<ScoutReport> Reports { get; private set; }

        internal void AddReport(ScoutReport report)
        {
            Reports.Add(report);
        }

        internal override void Reset()
        {
        }
    }
}
