// Stand-in for NodeCanvas's CheckFunction task (not the real library): true when a public bool method, called by name on a script of
// the agent's GameObject or one of its parents, answers true.
using System.Collections.Generic;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{
    [Category("✫ Script Control/Common")]
    public class CheckFunction : ConditionTask
    {
        public string targetType;
        public string functionName;
        public List<string> parameters = new List<string>();

        protected override string info
        {
            get { return targetType + "." + functionName + "()"; }
        }

        protected override bool OnCheck()
        {
            MonoBehaviour target;
            return (bool)ExecuteFunction.Invoke(agent, targetType, functionName, parameters, out target);
        }
    }
}
