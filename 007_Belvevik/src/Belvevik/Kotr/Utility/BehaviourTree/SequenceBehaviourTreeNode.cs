/*
 * Runs children in order, stopping at the first child that is running or fails, and succeeds once
 * all children have succeeded.
 */
using System.Collections.Generic;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SequenceBehaviourTreeNode : IBehaviourTreeNode
	{
		private List<IBehaviourTreeNode> _childNodes;
		private int _nextToUpdateIdx;

		public SequenceBehaviourTreeNode(List<IBehaviourTreeNode> children)
		{
			_childNodes = new List<IBehaviourTreeNode>(children);
			_nextToUpdateIdx = 0;
		}

		public BehaviourState Update()
		{
			// The start index is only ever set to 0, so each update begins at the first child and
			// updates again the children that already succeeded. BTN_FAILURE_DONT_RETRY is treated
			// like success and the loop moves on.
			for(int i = _nextToUpdateIdx; i < _childNodes.Count; i ++)
			{
				BehaviourState state = _childNodes[i].Update();
				if(state == BehaviourState.BTN_RUNNING)
				{
					return state;
				}
				else if(state == BehaviourState.BTN_FAILURE)
				{
					return state;
				}
			}
			
			_nextToUpdateIdx = 0;
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState()
		{
			// Every child is reset.
			for(int i = 0; i < _childNodes.Count; i ++)
			{
				_childNodes[i].ResetState();
			}
			_nextToUpdateIdx = 0;
		}
	}
}
