/*
 * Behaviour tree leaf that calls the tutorial manager's blocker cancellation on each tick and
 * succeeds at once, without waiting for any effect; it holds no state to reset.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class CancelBlockersActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;

        public CancelBlockersActionBehaviourTreeNode(TutorialManager manager)
        {
            _tutorialManager = manager;
        }

        public BehaviourState Update()
        {
            _tutorialManager.CancelBlockerAction();

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
