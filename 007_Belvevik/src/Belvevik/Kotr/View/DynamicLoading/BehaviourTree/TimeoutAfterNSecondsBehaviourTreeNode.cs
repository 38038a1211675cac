/*
 * Wraps a child node and turns a child that keeps reporting running for too long into a failure.
 * The timer starts on the child's first running tick and is measured in real seconds since
 * startup. It restarts whenever the child finishes. On timeout the node fills the load_error
 * blackboard entries with the given area and a timeout type, then keeps failing until ResetState.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class TimeoutAfterNSecondsBehaviourTreeNode : IBehaviourTreeNode
	{
		private bool _timerStarted = false;
		private bool _hasTimedOut = false;
		private float _timerStartTime = 0f;
		private float _timeoutTime;

		private IBehaviourTreeNode _childNode;
		private DynamicLoadingNGUIMediator _manager;
		
		private DynamicLoadingNGUIMediator.LoadLoginErrorArea _area;

		public TimeoutAfterNSecondsBehaviourTreeNode( DynamicLoadingNGUIMediator manager, float timeoutTime, DynamicLoadingNGUIMediator.LoadLoginErrorArea area, IBehaviourTreeNode childNode )
		{
			_manager = manager;
			_childNode = childNode;

			_timeoutTime = timeoutTime;

			_area = area;
		}

		public BehaviourState Update()
		{
			// Once timed out, the child is no longer updated; only ResetState clears this flag.
			if( _hasTimedOut )
			{
				return BehaviourState.BTN_FAILURE;
			}

			BehaviourState childState = _childNode.Update();

			switch( childState )
			{
				case BehaviourState.BTN_SUCCESS:
				case BehaviourState.BTN_FAILURE:
				case BehaviourState.BTN_FAILURE_DONT_RETRY:
					// A finished child clears the timer, so its next running phase gets the full
					// timeout. Its result is passed through unchanged.
					ResetTimer();
					break;
				case BehaviourState.BTN_RUNNING:
					if( !_timerStarted )
					{
						_timerStarted = true;
						_timerStartTime = Time.realtimeSinceStartup;
					}

					// Example: a timeout of 10 with a start of 3.0 fails on any tick after 13.0,
					// while a tick at exactly 13.0 still returns running.
					if( Time.realtimeSinceStartup > (_timerStartTime + _timeoutTime) )
					{
						_hasTimedOut = true;

						_manager.SetBlackboardValue( "load_error_area", null, _area );
						_manager.SetBlackboardValue( "load_error_type", null, Events.Startup.DownloadIssueType.timeout ); 
						_manager.SetBlackboardValue( "load_error_subtype", null, 0 ); 
						_manager.SetBlackboardValue( "load_error_message", null, string.Empty ); 

						return BehaviourState.BTN_FAILURE;
					}
					break;
			}

			return childState;
		}

		/// <summary>
		/// Also resets the child, so the whole subtree can run again.
		/// </summary>
		public void ResetState()
		{
			ResetTimer();
			_childNode.ResetState();
		}

		private void ResetTimer()
		{
			_timerStarted = false;
			_hasTimedOut = false;

			_timerStartTime = 0f;
		}
	}
}
