// Stand-in for NodeCanvas's ExecuteFunction task (not the real library): calls a public method, by name, of a script on the agent's
// GameObject or one of its parents; a returned coroutine runs to its end first; a return value may be kept in a blackboard variable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Category("✫ Script Control/Common")]
    public class ExecuteFunction : ActionTask
    {
        /// <summary>The script's class name; the method's name; its arguments (converted to the parameters' types).</summary>
        public string targetType;
        public string functionName;
        public List<string> parameters = new List<string>();
        /// <summary>The blackboard variable that takes the return value (none: dropped).</summary>
        public string saveAs;

        private bool _coroutineDone;

        protected override string info
        {
            get { return targetType + "." + functionName + "()"; }
        }

        protected override void OnExecute()
        {
            MonoBehaviour target;
            object result = Invoke(agent, targetType, functionName, parameters, out target);
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                _coroutineDone = false;
                target.StartCoroutine(RunToEnd(routine));
                return;
            }
            if (!string.IsNullOrEmpty(saveAs))
            {
                blackboard.SetValue(saveAs, result);
            }
            EndAction(true);
        }

        protected override void OnUpdate()
        {
            if (_coroutineDone)
            {
                EndAction(true);
            }
        }

        private IEnumerator RunToEnd(IEnumerator routine)
        {
            yield return routine;
            _coroutineDone = true;
        }

        /// <summary>Calls the named method of the first script of that class on the agent's GameObject or its parents.</summary>
        internal static object Invoke(Component agent, string targetType, string functionName, List<string> parameters, out MonoBehaviour target)
        {
            target = null;
            for (Transform t = agent.transform; t != null && target == null; t = t.parent)
            {
                target = t.gameObject.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == targetType || c.GetType().FullName == targetType);
            }
            if (target == null)
            {
                throw new MissingComponentException("No " + targetType + " on " + agent.name + " or its parents");
            }
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .First(m => m.Name == functionName && m.GetParameters().Length == parameters.Count);
            ParameterInfo[] declared = method.GetParameters();
            object[] args = new object[declared.Length];
            for (int i = 0; i < declared.Length; i++)
            {
                Type type = declared[i].ParameterType;
                args[i] = type.IsEnum ? Enum.Parse(type, parameters[i]) : Convert.ChangeType(parameters[i], type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return method.Invoke(target, args);
        }
    }
}
