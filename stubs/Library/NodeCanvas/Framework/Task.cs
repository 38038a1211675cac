// Stand-in for NodeCanvas's Task (not the real library): agent and blackboard binding, BBParameter linking and one-time OnInit.
using System;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    /// <summary>
    /// Base of action and condition tasks. Set binds the task to an agent and a blackboard, links
    /// every BBParameter field to that blackboard and runs OnInit once; a non-null OnInit result is
    /// an error and the task does not run.
    /// </summary>
    [Serializable]
    public abstract class Task
    {
        private bool _isInitialized;

        public Component agent { get; private set; }

        public IBlackboard blackboard { get; private set; }

        public string name
        {
            get { return GetType().Name; }
        }

        protected virtual string info
        {
            get { return name; }
        }

        public string summaryInfo
        {
            get { return info; }
        }

        protected virtual string OnInit()
        {
            return null;
        }

        protected bool Set(Component newAgent, IBlackboard newBlackboard)
        {
            agent = newAgent;
            blackboard = newBlackboard;
            // Done on every call, so parameters assigned since the last run are linked too.
            BBParameter.SetBBFields(this, newBlackboard);

            if (!_isInitialized)
            {
                string error = OnInit();
                if (error != null)
                {
                    Debug.LogError(string.Format("<b>Task Init Error:</b> {0} ({1})", error, name));
                    return false;
                }
                _isInitialized = true;
            }
            return true;
        }

        public override string ToString()
        {
            return summaryInfo;
        }
    }
}
