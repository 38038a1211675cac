/*
 * Behaviour tree leaf that hides the tutorial click marker, passing the input-blocking flag fixed
 * at construction, and succeeds on the same tick.
 */
using Belvevik.Kotr.Services.Tutorial;

namespace Belvevik.Kotr.Utility.BehaviourTree
{
    public class HideClickMarkerActionBehaviourTreeNode : IBehaviourTreeNode
    {
        private TutorialManager _tutorialManager;
        /// <summary>
        /// Forwarded unchanged to HideClickMarkerAction on every tick.
        /// </summary>
        private bool _blockAllInput;

        public HideClickMarkerActionBehaviourTreeNode(TutorialManager manager, bool blockAllInput)
        {
            _tutorialManager = manager;
            _blockAllInput = blockAllInput;
        }

        public BehaviourState Update()
        {
            _tutorialManager.HideClickMarkerAction(_blockAllInput);

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
        }
    }
}
