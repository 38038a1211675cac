/*
 * Behaviour tree leaf that passes the window state chosen at construction to the manager's
 * UpdateCinematic and succeeds at once; it keeps no progress, so reset does nothing.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class UpdateCinematicActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialWindow.TutorialWindowState _state;
        private TutorialManager _manager;

        public UpdateCinematicActionBehaviourTreeNode(TutorialManager manager, TutorialWindow.TutorialWindowState state)
        {
            _manager = manager;
            _state = state;
        }
        
        public BehaviourState Update()
        {
            _manager.UpdateCinematic(_state);
            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
