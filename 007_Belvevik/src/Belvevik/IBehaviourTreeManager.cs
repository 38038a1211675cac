/*
 * Reads and writes behaviour tree blackboard values by a field name plus an IComparable qualifier.
 * Values are IComparable so that they can be ordered against each other.
 */
using System;

namespace Belvevik
{
    namespace Kotr
    {
        namespace Utility
        {
            namespace BehaviourTree
            {
                public interface IBehaviourTreeManager
                {
                    IComparable GetValueFromBlackboard(string fieldName, IComparable additionalInfo);

                    void SetBlackboardValue(string fieldName, IComparable additionalInfo, IComparable value);
                }
            }
        }
    }
}
