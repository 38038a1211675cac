/*
 * Hides a window, found by name on the client's UI state manager stack, and reports success on the
 * first update, whatever the lookup returns. The manager is fetched from ClientSingleton on each
 * update.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class CloseWindowBehaviourTreeNode : IBehaviourTreeNode
	{
		private string _windowToClose;
		private IUIStateManager _uiManager;
		public CloseWindowBehaviourTreeNode (string windowToClose)
		{
			_windowToClose = windowToClose;
		}

		public BehaviourState Update ()
		{
			IUIStateManager manager = ClientSingleton.Instance.UIStateManager;
			manager.HideUI(manager.GetFromStack(_windowToClose));
				
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{
		}
	}
}
