/*
 * NodeCanvas action that wraps its viewMode value in a one-element UIScreenArgs, stores it under
 * the blackboard key UIScreenArgs and succeeds at once. OnInit only logs.
 */
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;

namespace Kotr.Notifications.Tasks.Actions
{
	[Description("Show a UI")]
	[Category("KOTR")]
	public class SetupGameNewsUIScreenArgsActionTask : ActionTask
	{
		public BBParameter<ReportsList.ViewMode> viewMode;

		protected override string OnInit()
		{
			Logger.LogUi(LogLevel.INFO, this.GetType().Name + "::Init");
			return null;
		}

		protected override void OnExecute()
		{
            // Data stays null here, so ShowUIActionTask takes its args-only path.
            UIScreenArgs UISA = new UIScreenArgs(new List<object>() { viewMode.value });
			blackboard.SetValue("UIScreenArgs", UISA);
			EndAction(true);
		}
	}
}
