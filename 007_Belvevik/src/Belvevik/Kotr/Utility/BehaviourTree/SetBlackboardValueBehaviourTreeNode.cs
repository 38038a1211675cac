/*
 * Writes a fixed value through the manager under a key and extra info on each update, and always
 * succeeds. A conditional node reading the value back needs the same type.
 */
using System;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SetBlackboardValueBehaviourTreeNode : IBehaviourTreeNode
	{
		private IBehaviourTreeManager _manager;
		private string _key;
		private IComparable _extraInfo;
		private IComparable _value;
		public SetBlackboardValueBehaviourTreeNode (IBehaviourTreeManager manager, string key, IComparable extraInfo, IComparable value)
		{
			_manager = manager;
			_key = key;
			_extraInfo = extraInfo;
			_value = value;
		}

		public BehaviourState Update()
		{
			_manager.SetBlackboardValue(_key, _extraInfo, _value);
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{
		}
	}
}
