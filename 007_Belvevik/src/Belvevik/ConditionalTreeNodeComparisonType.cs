/*
 * Enumerates six relational comparisons for conditional behaviour tree nodes, in the order EQUAL
 * through NOT_EQUAL; EQUAL is value 0 and the default.
 */
namespace Belvevik
{
    namespace Kotr
    {
        namespace Utility
        {
            namespace BehaviourTree
            {
                public enum ConditionalTreeNodeComparisonType
                {
                    EQUAL,
                    LESS_THAN,
                    LESS_THAN_OR_EQUAL,
                    GREATER_THAN,
                    GREATER_THAN_OR_EQUAL,
                    NOT_EQUAL
                }
            }
        }
    }
}
