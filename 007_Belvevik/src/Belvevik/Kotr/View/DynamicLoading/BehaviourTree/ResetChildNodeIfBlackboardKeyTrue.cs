/*
 * Wraps a child node and resets it whenever a blackboard flag, looked up by key and extra info, is
 * true. The flag is cleared after the reset, and the child is then updated in the same call. A
 * true flag therefore makes the child start over once, and the child's result is returned
 * directly.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class ResetChildNodeIfBlackboardKeyTrue : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private IBehaviourTreeNode _childNode;
        private string _keyToForceReset;
        private System.IComparable _additonalInfo;

        public ResetChildNodeIfBlackboardKeyTrue(DynamicLoadingNGUIMediator manager, string keyToForceReset, System.IComparable additionalInfo, IBehaviourTreeNode childNode)
        {
            _manager = manager;
            _keyToForceReset = keyToForceReset;
            _childNode = childNode;
            _additonalInfo = additionalInfo;
        }

        public BehaviourState Update()
        {
            // The flag is unboxed to bool, so the key must hold a bool.
            if ((bool)_manager.GetValueFromBlackboard(_keyToForceReset, _additonalInfo))
            {
                this.ResetState();
                _manager.SetBlackboardValue(_keyToForceReset, _additonalInfo, false);
            }

            return _childNode.Update();
        }

        public void ResetState()
        {
            _childNode.ResetState();
        }
    }
}
