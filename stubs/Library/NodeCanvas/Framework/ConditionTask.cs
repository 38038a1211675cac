// Stand-in for NodeCanvas's ConditionTask (not the real library): OnCheck on a bound agent and blackboard, optionally inverted.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class ConditionTask : Task
    {
        public bool invert;

        /// <summary>
        /// False when the task cannot be bound (OnInit reported an error).
        /// </summary>
        public bool CheckCondition(Component agent, IBlackboard blackboard)
        {
            if (!Set(agent, blackboard))
            {
                return false;
            }
            return invert ? !OnCheck() : OnCheck();
        }

        protected virtual bool OnCheck()
        {
            return true;
        }
    }
}
