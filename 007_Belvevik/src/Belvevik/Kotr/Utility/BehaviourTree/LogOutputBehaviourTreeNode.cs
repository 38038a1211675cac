/*
 * Writes a fixed message to the UI log at a fixed level on every update and always succeeds, so it
 * logs again each time a parent re-runs it.
 */
using Belvevik.Lumberjack;


namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class LogOutputBehaviourTreeNode : IBehaviourTreeNode
	{
		private LogLevel _level;
		private string _message;
		public LogOutputBehaviourTreeNode (LogLevel level, string message)
		{
			_level = level;
			_message = message;
		}

		public BehaviourState Update ()
		{
			Logger.LogUi(_level, _message);
			return BehaviourState.BTN_SUCCESS;

		}

		public void ResetState ()
		{
		}
	}
}
