/*
 * Passes the child's result through, but once the child has succeeded, later BTN_FAILURE results
 * become success until ResetState. The child is still updated on every tick and is not reset here.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _child;
		private bool _hasSucceeded;
		public IgnoreFailIfSucceededOnceDecoratorBehaviourTreeNode (IBehaviourTreeNode child)
		{
			_child = child;
		}

		public BehaviourState Update()
		{
			BehaviourState state = _child.Update();
			if(state == BehaviourState.BTN_FAILURE)
			{
				if(_hasSucceeded){
					return BehaviourState.BTN_SUCCESS;
				}
			}
			else if(state == BehaviourState.BTN_SUCCESS)
			{
				_hasSucceeded = true;
			}

			return state;
		}

		public void ResetState ()
		{
			_hasSucceeded = false;
		}
	}
}
