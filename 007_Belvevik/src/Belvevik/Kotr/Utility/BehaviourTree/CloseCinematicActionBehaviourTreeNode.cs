/*
 * Behaviour tree leaf that closes the tutorial cinematic and waits for it. The first tick requests
 * the close and reports running, and later ticks poll IsCinematicOpen until it reads false.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class CloseCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _manager;
        private bool            _hasStarted;

        public CloseCinematicActionBehaviourTreeNode(TutorialManager manager)
        {
            _manager = manager;
        }
        
        public BehaviourState Update()
        {
            if (!_hasStarted)
            {
                _hasStarted = true;
                _manager.CloseCinematic();
                return BehaviourState.BTN_RUNNING;
            }

            return _manager.IsCinematicOpen ? BehaviourState.BTN_RUNNING : BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// _hasStarted is not cleared here, so a reused node only polls.
        /// </summary>
        public void ResetState()
        {
        }
    }
}
