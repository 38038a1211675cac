/*
 * NodeCanvas action that instantiates the UI named by resourceId through the blackboard's
 * UIStateManager and then shows it. It succeeds only when instantiation returned an object. Screen
 * args that earlier tasks stored under UIScreenArgs decide which InstantiateUI overload is used.
 */
using Belvevik.Kotr.View;
using Belvevik.StateManager.API;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Kotr.Notifications.Tasks.Actions
{
	[Description("Show a UI")]
	[Category("KOTR")]
	public class ShowUIActionTask : ActionTask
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
				return blackboard.GetValue<IUIStateManager>("UIStateManager");
			}
		}

		protected override void OnExecute()
		{
			if (UIStateManager == null)
			{
				EndAction(false);
				return;
			}

            UIScreenArgs args = blackboard.GetValue<UIScreenArgs>("UIScreenArgs");

            GameObject newUI = null;
            // Data takes priority over Args, so args with both use the three-argument overload.
            // With no Data but one or more Args, such as a single view mode, the args-only
            // overload is used. Missing args or an empty list fall back to an empty array.
            if (args == null)
            {
                newUI = UIStateManager.InstantiateUI(resourceId, new System.Object[] { });
            }
            else if (args.Data != null)
            {
                newUI = UIStateManager.InstantiateUI(resourceId, args.Data, args.Args);
            }
            else if (args.Args != null && args.Args.Count > 0)
            {
                newUI = UIStateManager.InstantiateUI(resourceId, args.Args);
            }
            else
            {
                newUI = UIStateManager.InstantiateUI(resourceId, new System.Object[] { });
            }

            if (newUI != null)
            {
                UIStateManager.ShowUI(newUI);
            }
			// If instantiation returns null, the action fails without calling ShowUI.
			EndAction(newUI != null);
		}
	}
}
