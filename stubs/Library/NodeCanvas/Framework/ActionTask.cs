// Stand-in for NodeCanvas's ActionTask (not the real library): OnExecute once, OnUpdate on later ticks until EndAction.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    /// <summary>
    /// The first ExecuteAction call runs OnExecute, each later call runs OnUpdate while the action
    /// is running. EndAction may be called from a callback between two calls: the next
    /// ExecuteAction then returns that result.
    /// </summary>
    [Serializable]
    public abstract class ActionTask : Task
    {
        private Status _status = Status.Resting;
        private bool _ended;
        private float _timeStarted;

        public bool isRunning { get; private set; }

        public float elapsedTime
        {
            get { return isRunning ? Time.time - _timeStarted : 0f; }
        }

        public Status ExecuteAction(Component agent, IBlackboard blackboard)
        {
            if (_ended)
            {
                _ended = false;
                return _status;
            }

            if (!isRunning)
            {
                if (!Set(agent, blackboard))
                {
                    return Status.Failure;
                }
                isRunning = true;
                _status = Status.Running;
                _timeStarted = Time.time;
                OnExecute();
            }
            else
            {
                OnUpdate();
            }

            _ended = false;
            return _status;
        }

        public void EndAction(bool success)
        {
            if (!isRunning)
            {
                return;
            }
            isRunning = false;
            _status = success ? Status.Success : Status.Failure;
            _ended = true;
            OnStop();
        }

        protected virtual void OnExecute()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnStop()
        {
        }
    }
}
