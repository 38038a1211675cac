/*
 * Once the child has succeeded, returns success without updating the child again until ResetState,
 * which clears the flag and resets the child too.
 */
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SucceedOnceDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _child;
		private bool _hasSucceeded;
		public SucceedOnceDecoratorBehaviourTreeNode (IBehaviourTreeNode child)
		{
			_child = child;
		}

		public BehaviourState Update()
		{
			if(_hasSucceeded){
				return BehaviourState.BTN_SUCCESS;
			}

			BehaviourState state = _child.Update();
			if(state == BehaviourState.BTN_SUCCESS)
			{
				_hasSucceeded = true;
			}

			return state;
		}

		public void ResetState ()
		{
			_hasSucceeded = false;
			_child.ResetState();
		}
	}
}
