using System;
using Belvevik.Kotr.Api;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model.Scouting
{
    /// <summary>
    /// A scout report as the screens show it. The target's kingdom name is asked of the kingdom
    /// info service when the report is made and stays null until the answer arrives.
    /// </summary>
    public class ScoutReportData
    {
        private ScoutReport _report;

        public ScoutReportData(IInfoService<KingdomInfo> kingdomInfoService, ScoutReport report)
        {
            _report = report;
            kingdomInfoService.Request(report.TargetId, (userId, info) =>
            {
                if (info != null)
                {
                    TargetName = info.Name;
                }
            });
        }

        public string TargetId { get { return _report.TargetId; } }

        public string TargetName { get; private set; }

        public int PlayerLevel { get { return _report.TargetLevel; } }

        public bool Spotted { get { return _report.Spotted; } }

        /// <summary>
        /// Local time of the scout.
        /// </summary>
        public DateTime ScoutTime { get { return DateTimeUtils.ServerToLocalTime(_report.ScoutTimeServer); } }

        /// <summary>
        /// What the scout saw of the given district, or null when the report has nothing on it.
        /// </summary>
        public ScoutedDistrict GetDistrictScoutInfo(string districtId)
        {
            ScoutedDistrict district;
            _report.Districts.TryGetValue(districtId, out district);
            return district;
        }
    }
}
