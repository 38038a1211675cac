/*
 * NodeCanvas action that is polled every update. It fails when no UIStateManager is on the
 * blackboard, succeeds once resourceId is no longer showing, and otherwise keeps running.
 */
using Belvevik.StateManager.API;
using Belvevik.StateManager.Manager;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Kotr.Notifications.Tasks.Actions
{
	[Category("KOTR")]
	[Description("Wait for a UI to hide")]
	public class WaitForUIActionTask : ActionTask
	{
		public BBParameter<string> resourceId;

		private IUIStateManager UIStateManager
		{
			get
			{
				if (blackboard == null)
				{
					return null;
				}
				return blackboard.GetValue<UIStateManager>("UIStateManager");
			}
		}

		protected override string OnInit()
		{
			return null;
		}

		protected override void OnUpdate()
		{
			if (UIStateManager == null)
			{
				EndAction(false);
				return;
			}

			// While the UI is still showing, the action stays running with no time limit.
			if (!UIStateManager.IsShowing(resourceId))
			{
				EndAction(true);
				return;
			}
		}
	}
}
