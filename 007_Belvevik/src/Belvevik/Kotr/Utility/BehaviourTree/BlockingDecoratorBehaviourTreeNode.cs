/*
 * Wraps a child and turns any result other than success, failure included, into running, so a
 * parent keeps waiting until the child succeeds. ResetState is passed straight to the child.
 */
using Belvevik.Kotr.Events;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class BlockingDecoratorBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeNode _child;
		public BlockingDecoratorBehaviourTreeNode (IBehaviourTreeNode child)
		{
			_child = child;
		}

		public BehaviourState Update ()
		{
			return _child.Update () == BehaviourState.BTN_SUCCESS ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
		}

		public void ResetState ()
		{
			_child.ResetState ();
		}
	}
}
