/*
 * Behaviour tree leaf that marks the tutorial done for this session and then notifies completion.
 * The flag is set first, so it already reads true when NotifyComplete runs. Always succeeds.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class NotifyTutorialFinishedBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;

        public NotifyTutorialFinishedBehaviourTreeNode(TutorialManager manager)
        {
            _tutorialManager = manager;
        }

        public BehaviourState Update()
        {
            _tutorialManager.TutorialDoneInThisSession = true;
            _tutorialManager.NotifyComplete();

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
