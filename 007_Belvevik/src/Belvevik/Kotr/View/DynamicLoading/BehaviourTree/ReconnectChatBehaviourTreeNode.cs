/*
 * Forces a reconnect through the shared context the first time it is updated after construction or
 * a reset. It always succeeds, and later updates leave the connection alone.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class ReconnectChatBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _triggered;

        public ReconnectChatBehaviourTreeNode()
        {

        }

        public BehaviourState Update()
        {
            if (!_triggered)
            {
                KotrContext.Instance.ForceReconnect();
                _triggered = true;
            }

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            _triggered = false;
        }
    }
}
