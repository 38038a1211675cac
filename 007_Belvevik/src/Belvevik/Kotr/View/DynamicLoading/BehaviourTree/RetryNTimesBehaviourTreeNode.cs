/*
 * Wraps a child behaviour tree node and reruns it after ordinary failures, pausing a fixed
 * real-time delay between attempts, until it succeeds or the retry budget runs out. Update first
 * checks an optional blackboard flag on the mediator that forces a full reset. It then returns any
 * latched result, and otherwise ticks the pause or the child. A success or final failure is
 * latched, so later Updates return it without touching the child until ResetState or the flag
 * clears it.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class RetryNTimesBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private int _numTimesToRetry;
        private float _delayBetweenAttempts;
        private IBehaviourTreeNode _childNode;
        private string _keyToForceReset;
        private System.IComparable _additonalInfo;
        
        /// <summary>
        /// Counts child results of BTN_FAILURE since the last reset; BTN_FAILURE_DONT_RETRY is
        /// never counted.
        /// </summary>
        private int _numTimesAttempted;
        private float _waitTimeStart;
        private bool _hasSucceeded, _hasFailed;
        private bool _waiting;

        public RetryNTimesBehaviourTreeNode(DynamicLoadingNGUIMediator manager, int timesToRetry, float delayBetweenAttempts, 
            IBehaviourTreeNode childNode, string keyToForceReset = "", System.IComparable extraInfo = null)
        {
            _manager = manager;
            _numTimesToRetry = timesToRetry;
            _delayBetweenAttempts = delayBetweenAttempts;
            _childNode = childNode;
            _keyToForceReset = keyToForceReset;
            _additonalInfo = extraInfo;
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            //are we forcing reset to see if new info is avail?
            if (!string.IsNullOrEmpty(_keyToForceReset) && (bool)_manager.GetValueFromBlackboard(_keyToForceReset, _additonalInfo))
            {
                // The reset runs before the latch checks, so a cached success or failure is
                // dropped and the child runs again. Writing false back means each raised flag
                // causes one reset. The stored value is unboxed as bool, so it must hold a bool.
                ResetState();
                _manager.SetBlackboardValue(_keyToForceReset, _additonalInfo, false);
            }
            if (_hasSucceeded)
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            if (_hasFailed)
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE;

            if (_waiting)
            {
                // realtimeSinceStartup is not scaled by Time.timeScale, so the delay counts real
                // seconds even while game time is paused.
                if (Time.realtimeSinceStartup - _waitTimeStart >= _delayBetweenAttempts)
                {
                    _waiting = false;
                    _waitTimeStart = 0.0f;
                    _childNode.ResetState();
                }
                // RUNNING is returned even on the tick the pause ends; the freshly reset child is
                // first updated on the next Update.
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
            }

            BehaviourState state = _childNode.Update();
            switch (state)
            {
                case  Utility.BehaviourTree.BehaviourState.BTN_SUCCESS:
                    _hasSucceeded = true;
                    return Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
                case  Utility.BehaviourTree.BehaviourState.BTN_RUNNING:
                    return Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
                case  Utility.BehaviourTree.BehaviourState.BTN_FAILURE:
                    _numTimesAttempted++;
                    // With timesToRetry 2, the first and second failures each start a pause and
                    // the third returns BTN_FAILURE, so the child runs at most three times. With
                    // 0, the first failure is final.
                    if (_numTimesAttempted <= _numTimesToRetry)
                    {
                        _waiting = true;
                        _waitTimeStart = Time.realtimeSinceStartup;
                        return Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
                    }
                    _hasFailed = true;
                    return  Utility.BehaviourTree.BehaviourState.BTN_FAILURE;
                // Skips the retry budget and reports plain BTN_FAILURE, so a parent cannot tell it
                // from an exhausted retry.
                case  Utility.BehaviourTree.BehaviourState.BTN_FAILURE_DONT_RETRY:
                    _hasFailed = true;
                    return  Utility.BehaviourTree.BehaviourState.BTN_FAILURE;
            }
            return  Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _numTimesAttempted = 0;
            _waitTimeStart = 0.0f;
            _hasSucceeded = false;
            _hasFailed = false;
            _waiting = false;
            _childNode.ResetState();
        }
    }
}
