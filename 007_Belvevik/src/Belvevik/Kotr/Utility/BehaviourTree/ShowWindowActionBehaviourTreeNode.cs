/*
 * Behaviour tree leaf that asks the tutorial manager to open the window named at construction with
 * the stored argument. It succeeds immediately, without waiting for the window to appear or close.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class ShowWindowActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private string _windowToOpen;
        private TutorialManager _tutorialManager;
        private object _argument;

        public ShowWindowActionBehaviourTreeNode(TutorialManager manager, string windowToOpen,object argument)
        {
            _windowToOpen = windowToOpen;
            _tutorialManager = manager;
            _argument = argument;
        }

        public BehaviourState Update()
        {
            _tutorialManager.OpenWindowAction(_windowToOpen, _argument);

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
