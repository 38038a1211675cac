/*
 * Adds the blackboard's "BattleReportInc" value to the client UI model's unread battle report
 * total and ends successfully. SetBattleReportCountActionTask writes that value from login report
 * data.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
	[Description("Increment the Client model BattleReport count for the HUD UI")]
    [Category("KOTR")]
    public class IncrementBattleReportCountActionTask : ActionTask
    {
        public IncrementBattleReportCountActionTask() : base() { }

        protected override void OnExecute()
        {
            int increment = blackboard.GetValue<int>("BattleReportInc");
            // A negative increment lowers the total.
            ClientSingleton.Instance.UiModel.NumUnreadBattleReports += increment;
            EndAction(true);
        }

    }

}
