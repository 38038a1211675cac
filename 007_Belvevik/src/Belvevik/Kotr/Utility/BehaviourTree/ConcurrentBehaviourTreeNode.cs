/*
 * Updates the children in order on each tick and merges their results: running if any child is
 * running, success if all succeed. ResetState resets every child.
 */
using System.Collections.Generic;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class ConcurrentBehaviourTreeNode : IBehaviourTreeNode
	{
		private List<IBehaviourTreeNode> _childNodes;

		public ConcurrentBehaviourTreeNode(List<IBehaviourTreeNode> children)
		{
			_childNodes = new List<IBehaviourTreeNode>(children);
		}

		public BehaviourState Update()
		{
			BehaviourState returnState = BehaviourState.BTN_SUCCESS;
			bool firstNode = true;
			BehaviourState runningState = returnState;
			foreach(IBehaviourTreeNode node in _childNodes)
			{
				returnState = node.Update();
				// If the first child fails, the node succeeds at once without updating the rest; a
				// later failure stops the loop and is returned. So success, running, failure gives
				// failure, while failure first gives success. Any other state, such as
				// BTN_FAILURE_DONT_RETRY, counts as success here.
				if(returnState == BehaviourState.BTN_FAILURE) {
					if (firstNode) {
						return BehaviourState.BTN_SUCCESS;
					}
					runningState = returnState;
					break;
				}
				else if(returnState == BehaviourState.BTN_RUNNING)
				{
					runningState = BehaviourState.BTN_RUNNING;
				}

				firstNode = false;
			}

			return runningState;
		}

		public void ResetState()
		{
			foreach(IBehaviourTreeNode node in _childNodes)
			{
				node.ResetState();
			}
		}
	}
}
