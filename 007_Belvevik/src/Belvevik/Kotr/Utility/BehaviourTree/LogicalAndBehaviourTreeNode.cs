/*
 * Updates both children every time, without short-circuiting, and succeeds only when both succeed;
 * a running child counts as failure. Children are not reset.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class LogicalAndBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNodeA;
		private IBehaviourTreeNode _childNodeB;
		public LogicalAndBehaviourTreeNode (IBehaviourTreeNode child1, IBehaviourTreeNode child2)
		{
			_childNodeA = child1;
			_childNodeB = child2;
		}

		public BehaviourState Update ()
		{
			BehaviourState stateA = _childNodeA.Update();
			BehaviourState stateB = _childNodeB.Update();
			return (stateA == BehaviourState.BTN_SUCCESS && stateB == BehaviourState.BTN_SUCCESS) ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_FAILURE;
		}

		public void ResetState ()
		{
		}
	}
}
