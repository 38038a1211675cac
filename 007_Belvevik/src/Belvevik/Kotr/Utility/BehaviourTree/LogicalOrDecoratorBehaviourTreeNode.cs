/*
 * Updates both children every time, even when the first succeeds, and succeeds if either one
 * succeeds; running counts as not succeeding. Children are not reset.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class LogicalOrDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNodeA;
		private IBehaviourTreeNode _childNodeB;
		public LogicalOrDecoratorBehaviourTreeNode (IBehaviourTreeNode child1, IBehaviourTreeNode child2)
		{
			_childNodeA = child1;
			_childNodeB = child2;
		}

		public BehaviourState Update ()
		{
			BehaviourState stateA = _childNodeA.Update();
			BehaviourState stateB = _childNodeB.Update();
			return (stateA == BehaviourState.BTN_SUCCESS || stateB == BehaviourState.BTN_SUCCESS) ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_FAILURE;
		}

		public void ResetState ()
		{
		}
	}
}
