/*
 * Sets the mediator's progress percentage to a fixed value and succeeds at once, on every Update
 * it receives.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetProgressBarProgressBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private float _progressToSet;
        public SetProgressBarProgressBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float progressToSet)
        {
            _manager = manager;
            _progressToSet = progressToSet;
        }
        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            _manager.PercentageComplete = _progressToSet;
            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// Holds no state, so there is nothing to reset; the value is simply written again on each
        /// tick.
        /// </summary>
        public void ResetState()
        {}
    }
}
