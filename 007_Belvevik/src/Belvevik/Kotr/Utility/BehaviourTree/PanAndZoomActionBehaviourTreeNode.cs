/*
 * Behaviour tree leaf that pans to a blackboard target while zooming to the level fixed at
 * construction. The target is looked up on the first tick only. Once the action has started, later
 * ticks report running until the manager says the pan is complete.
 */
using Belvevik.Kotr.Services.Tutorial;
using UnityEngine;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class PanAndZoomActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _isRunning;
        private Vector2 _targetPos;
        private float _targetZoom;
        private string _fieldName;
        private System.IComparable _additionalInfo;
        private bool _blockAllInput;
        private TutorialManager _manager;

        public PanAndZoomActionBehaviourTreeNode(TutorialManager manager,
                                                 string fieldName,
                                                 System.IComparable addtionalInfo,
                                                 float targetZoom,
                                                 bool blockAllInput)
        {
            _fieldName = fieldName;
            _additionalInfo = addtionalInfo;
            _targetZoom = targetZoom;
            _blockAllInput = blockAllInput;
            _manager = manager;
        }

        public BehaviourState Update()
        {
            if (!_isRunning)
            {
                // The lookup uses the field name and extra info; on failure nothing is latched, so
                // the next tick tries again.
                var clientBlackboard = _manager.GetBlackboardInfoFromValues(_fieldName, _additionalInfo);
                if (clientBlackboard == null || clientBlackboard.TargetGO == null)
                {
                    return BehaviourState.BTN_FAILURE;
                }
                
                // Only x and y of the target's world position are kept.
                _targetPos = clientBlackboard.TargetGO.transform.position;
                _manager.PanAndZoomAction(_blockAllInput, _targetPos, _targetZoom);
                _isRunning = true;
            }

            // Completion is judged by HasPanCompleted alone; the zoom is not checked separately.
            return _manager.HasPanCompleted() ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        /// <summary>
        /// Lets the node start a fresh pan-and-zoom after a reset.
        /// </summary>
        public void ResetState()
        {
            _isRunning = false;
        }
    }
}
