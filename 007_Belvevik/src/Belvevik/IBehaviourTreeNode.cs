/*
 * Behaviour tree node contract that pairs an Update reporting a BehaviourState with a ResetState
 * call.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace Utility
        {
            namespace BehaviourTree
            {
                public interface IBehaviourTreeNode
                {
                    BehaviourState Update();

                    void ResetState();
                }
            }
        }
    }
}
