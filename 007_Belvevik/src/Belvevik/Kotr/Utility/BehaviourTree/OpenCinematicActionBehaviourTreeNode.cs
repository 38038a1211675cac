/*
 * Behaviour tree leaf that shows the tutorial cinematic in the window state chosen at construction
 * and succeeds at once, without waiting for the cinematic to open or close.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class OpenCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialWindow.TutorialWindowState _state;
        private TutorialManager                    _manager;

        public OpenCinematicActionBehaviourTreeNode(TutorialManager manager, TutorialWindow.TutorialWindowState state)
        {
            _manager = manager;
            _state = state;
        }
        
        public BehaviourState Update()
        {
            _manager.ShowCinematic(_state);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
