/*
 * Logs a blackboard key, its extra info and the value the manager returns for them at the given
 * level, then succeeds. A null value or null extra info prints as empty text.
 */
using System;
using Belvevik.Lumberjack;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class LogBlackboardValueBehaviourTreeNode : IBehaviourTreeNode
	{
		private LogLevel _level;
		private string _key;
		private IComparable _additionalInfo;
		private IBehaviourTreeManager _manager;
		public LogBlackboardValueBehaviourTreeNode (IBehaviourTreeManager manager, LogLevel level, string key, IComparable additionalInfo)
		{
			_manager = manager;
			_level = level;
			_key = key;
			_additionalInfo = additionalInfo;
		}

		public BehaviourState Update ()
		{
			Logger.LogUi(_level, string.Format("Value of Key({0},{1}) is:: '{2}'", _key, _additionalInfo, _manager.GetValueFromBlackboard(_key, _additionalInfo)));
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState ()
		{
		}
	}
}
