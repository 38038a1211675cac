/*
 * Tries children in order, returns the first success or running result and stops there; if all
 * fail, it fails. ResetState resets only the child that last won.
 */
using System.Collections.Generic;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class PriorityBehaviourTreeNode : IBehaviourTreeNode
	{
		private List<IBehaviourTreeNode> _childNodes;
		/// <summary>
		/// Index of the child that gave the previous success or running result; -1 means none,
		/// either at the start or after all children failed.
		/// </summary>
		private int _lastRunningIdx = -1;
		public PriorityBehaviourTreeNode(List<IBehaviourTreeNode> children)
		{
			_childNodes = new List<IBehaviourTreeNode>(children);
		}
		public BehaviourState Update()
		{
			for(int i = 0; i < _childNodes.Count; i++)
			{
				BehaviourState infiniteNodeState = _childNodes[i].Update();;
				if(infiniteNodeState == BehaviourState.BTN_SUCCESS || infiniteNodeState == BehaviourState.BTN_RUNNING)
				{
					if(_lastRunningIdx != i && _lastRunningIdx != -1)
					{
						// The reset applies to the child just updated, after its Update call, and
						// only when the winner changed from an earlier recorded one. For example,
						// if child 2 won last time and child 0 wins now, child 0 is reset.
						_childNodes[i].ResetState();
					}

					_lastRunningIdx = i;
					return infiniteNodeState;
				}
			}
			_lastRunningIdx = -1;
			return BehaviourState.BTN_FAILURE;
		}

		public void ResetState()
		{
			if(_lastRunningIdx != -1)
			{
				_childNodes[_lastRunningIdx].ResetState();
			}

			_lastRunningIdx = -1;
		}
	}
}
