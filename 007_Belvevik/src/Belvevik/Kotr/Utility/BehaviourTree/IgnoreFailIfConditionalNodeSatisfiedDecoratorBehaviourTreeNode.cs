/*
 * Runs the child and, only when it fails in either failure state, updates the condition node. If
 * the condition succeeds or is running, that result replaces the child's. If the condition fails,
 * the child's own failure kind is kept. Neither node is reset here.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNode;
		private IBehaviourTreeNode _conditionNode;
		public IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode (IBehaviourTreeNode childNode, IBehaviourTreeNode conditionNode)
		{
			_childNode = childNode;
			_conditionNode = conditionNode;
		}

		public BehaviourState Update()
		{
			BehaviourState state = _childNode.Update();
			if(state == BehaviourState.BTN_FAILURE || state == BehaviourState.BTN_FAILURE_DONT_RETRY)
			{
				BehaviourState conditionState = _conditionNode.Update();
				switch(conditionState)
				{
					case BehaviourState.BTN_FAILURE:
					case BehaviourState.BTN_FAILURE_DONT_RETRY:
						break;
						
					case BehaviourState.BTN_RUNNING:
						state = BehaviourState.BTN_RUNNING;
						break;

					case BehaviourState.BTN_SUCCESS:
						state = BehaviourState.BTN_SUCCESS;
						break;
				}
			}

			return state;
		}

		public void ResetState ()
		{
		}
	}
}
