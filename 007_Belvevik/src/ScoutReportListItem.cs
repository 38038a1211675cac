/*
 * A scout report row. It maps a ScoutReportData onto the base row's Setup and keeps the report
 * available through ScoutReportData.
 */
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ScoutReportListItem : ReportListItem
{
    public ScoutReportData ScoutReportData
    {
        get
        {
            return _report;
        }
        protected set
        {
            _report = value;
        }
    }

    [SerializeField]
    private UILabel _attackTypeOutcome;
    [SerializeField]
    private UILabel _scoutLevel;

    private string _userID;
    private ScoutReportData _report;

    public void SetData(ScoutReportData report)
    {
        // Every scout row shares this fixed id. The report itself is kept in ScoutReportData.
        string reportId = "scoutreport";

        _attackTypeOutcome.text = report.Spotted ? L10NUtils.Localize("scout_report_list_detected") : L10NUtils.Localize("scout_report_list_undetected");

        // The report counts as unread when PlayerPrefs holds no non-empty string under "SR_"
        // followed by the scout time as text.
        bool unread = string.IsNullOrEmpty(PlayerPrefs.GetString(("SR_" + report.ScoutTime.ToString())));

        Setup(reportId, ReportType.ScoutListItem, false, report.TargetId, report.TargetName, report.PlayerLevel, report.ScoutTime, unread);
        ScoutReportData = report;
    }
}
