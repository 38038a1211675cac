/*
 * Behaviour tree leaf that asks the tutorial manager to activate the skip button and succeeds on
 * the same tick; there is no state to reset.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class SetSkipButtonActiveBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;

        public SetSkipButtonActiveBehaviourTreeNode(TutorialManager manager) { _tutorialManager = manager; }

        public BehaviourState Update()
        {
            _tutorialManager.SetSkipButtonActive();

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
