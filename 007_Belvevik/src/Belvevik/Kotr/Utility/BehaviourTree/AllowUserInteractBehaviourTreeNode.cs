/*
 * A one-step action node: it freezes map interaction when built with false and unfreezes it when
 * built with true, succeeding at once.
 */
using Belvevik.Kotr.Events;


namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class AllowUserInteractBehaviourTreeNode : IBehaviourTreeNode
	{
		private bool _allow;

		public AllowUserInteractBehaviourTreeNode (bool allow)
		{
			_allow = allow;
		}

		public BehaviourState Update()
		{
			MapControl.TriggerFreezeUserMapInteraction(!_allow);
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{
		}
	}
}
