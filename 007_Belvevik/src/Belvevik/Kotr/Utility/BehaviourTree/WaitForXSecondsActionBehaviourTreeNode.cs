/*
 * Starts a timer on the first update and returns running until Time.time has advanced by the wait
 * time, then success. Without ResetState, the node keeps reporting success; ResetState makes the
 * next update start a new timer. A zero or negative wait succeeds on the first update.
 */
using UnityEngine;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class WaitForXSecondsActionBehaviourTreeNode : IBehaviourTreeNode
	{
		private float _timeToWait;
		private bool _isRunning;
		private float _timeStarted;
		public WaitForXSecondsActionBehaviourTreeNode (float timeToWait)
		{
			_timeToWait = timeToWait;
		}

		public BehaviourState Update ()
		{
			if(!_isRunning)
			{
				_timeStarted = Time.time;
				_isRunning = true;
			}

			return Time.time - _timeStarted >= _timeToWait ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
		}

		public void ResetState ()
		{
			_isRunning = false;
		}
	}
}
