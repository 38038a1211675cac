/*
 * Behaviour tree leaf that tells the tutorial manager to cancel all actions and always succeeds on
 * the same tick; it keeps no state, so reset does nothing.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class CancelAllActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;

        public CancelAllActionBehaviourTreeNode(TutorialManager manager) { _tutorialManager = manager; }

        public BehaviourState Update()
        {
            _tutorialManager.CancelAllAction();

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
