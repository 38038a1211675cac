/*
 * Behaviour tree leaf that starts a tutorial zoom to the level given at construction and succeeds
 * on the same tick, without waiting for the zoom to finish.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class ZoomActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _isRunning;
        private float _targetZoom;
        private System.IComparable _additionalInfo;
        private bool _blockAllInput;
        private TutorialManager _manager;

        public ZoomActionBehaviourTreeNode(TutorialManager manager, bool blockAllInput, float zoomLevel)
        {
            _blockAllInput = blockAllInput;
            _targetZoom = zoomLevel;
            _manager = manager;
        }

        public BehaviourState Update()
        {
            // The latch keeps repeated ticks from restarting the zoom until ResetState clears it.
            if (!_isRunning)
            {
                _manager.ZoomAction(_blockAllInput, _targetZoom);
                _isRunning = true;
            }

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            _isRunning = false;
        }
    }
}
