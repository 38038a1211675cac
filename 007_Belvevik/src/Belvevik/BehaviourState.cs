/*
 * Lists the five results IBehaviourTreeNode.Update can return; BTN_READY comes first (value 0), so
 * it is a BehaviourState field's default.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace Utility
        {
            namespace BehaviourTree
            {
                public enum BehaviourState
                {
                    BTN_READY,
                    BTN_SUCCESS,
                    BTN_RUNNING,
                    BTN_FAILURE,
                    BTN_FAILURE_DONT_RETRY
                }
            }
        }
    }
}
