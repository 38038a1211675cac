/*
 * Turns the child's BTN_FAILURE into success and passes running and success through;
 * BTN_FAILURE_DONT_RETRY is not converted. ResetState does not reach the child.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class IgnoreFailDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _childNode;
		public IgnoreFailDecoratorBehaviourTreeNode (IBehaviourTreeNode childNode)
		{
			_childNode = childNode;
		}

		public BehaviourState Update()
		{
			BehaviourState state = _childNode.Update();
			if(state == BehaviourState.BTN_FAILURE)
			{
				return BehaviourState.BTN_SUCCESS;
			}

			return state;
		}

		public void ResetState ()
		{
		}
	}
}
