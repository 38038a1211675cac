/*
 * Behaviour tree leaf that pans the tutorial camera to a blackboard target. The first successful
 * tick looks up the entry by field name and extra info, starts the pan and latches _isRunning;
 * every tick after that only polls HasPanCompleted.
 */
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class PanActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _isRunning;
        private Vector2 _targetPos;
        private string _fieldName;
        private System.IComparable _additionalInfo;
        private bool _blockAllInput;
        private TutorialManager _manager;
        
        public PanActionBehaviourTreeNode(TutorialManager manager, string fieldName, System.IComparable addtionalInfo,
                                          bool blockAllInput)
        {
            _fieldName = fieldName;
            _additionalInfo = addtionalInfo;
            _blockAllInput = blockAllInput;
            _manager = manager;
        }

        public BehaviourState Update()
        {
            if (!_isRunning)
            {
                var clientBlackboard = _manager.GetBlackboardInfoFromValues(_fieldName, _additionalInfo);
                // A missing entry or target fails without latching, so a later tick retries the
                // lookup.
                if (clientBlackboard == null || clientBlackboard.TargetGO == null)
                {
                    return BehaviourState.BTN_FAILURE;
                }

                // Only the x and y of the target's world position are kept.
                _targetPos = clientBlackboard.TargetGO.transform.position;
                _manager.PanAction(_blockAllInput, _targetPos);
                _isRunning = true;
            }

            return _manager.HasPanCompleted() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        /// <summary>
        /// Clearing the latch lets the next tick look up the target and start a new pan.
        /// </summary>
        public void ResetState()
        {
            _isRunning = false;
        }
    }
}
