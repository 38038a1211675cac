/*
 * Copies the number of reports in the blackboard's LoginReportData into the blackboard's
 * "BattleReportInc" entry. IncrementBattleReportCountActionTask later adds that entry to the
 * unread total. A missing LoginReportData fails the action and leaves the entry unchanged.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
	[Category("KOTR")]
	[Description("Set the Blackboard BattleReport count from the LoginReportData model")]
    public class SetBattleReportCountActionTask : ActionTask
    {
        public SetBattleReportCountActionTask() : base() { }

        protected override void OnExecute()
        {
            var loginReportData = blackboard.GetValue<LoginReportData>("LoginReportData");
            if (loginReportData == null)
            {
                EndAction(false);
                return;
            }
            blackboard.SetValue("BattleReportInc", loginReportData.Reports.Count);

            EndAction(true);
        }

    }

}
