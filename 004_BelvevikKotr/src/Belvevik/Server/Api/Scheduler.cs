/*
 * Runs deferred work from a Tick driven by the caller, using the injected clock so that time can
 * be supplied from outside. Periodic tasks repeat once their interval in milliseconds has strictly
 * passed since their last run. One-shot scheduled tasks sit in a list kept sorted by execution
 * time and are removed once due. Each delegate gets a completion action: a task's ID enters the
 * running set when it starts and leaves when that action is called, and a due scheduled task whose
 * ID is still running is dropped, not deferred.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;

namespace Belvevik.Server.Api
{
    internal class Scheduler
    {
        /// <summary>
        /// The delegate must call onComplete when its work ends. Until then its ID stays in the
        /// running set.
        /// </summary>
        internal delegate void ScheduledTaskDelegate(Action onComplete);

        private IDateTimeFactory _dateTimeFactory;
        private List<ScheduledTask> _scheduledTasks;
        private List<PeriodicTask> _periodicTasks;
        /// <summary>
        /// Shared by both task kinds and keyed only by ID, so a running periodic task also makes a
        /// due scheduled task with the same ID be skipped.
        /// </summary>
        private HashSet<string> _runningTasks;

        internal Scheduler(IDateTimeFactory dateTimeFactory)
        {
            _dateTimeFactory = dateTimeFactory;
            _scheduledTasks = new List<ScheduledTask>();
            _periodicTasks = new List<PeriodicTask>();
            _runningTasks = new HashSet<string>();
        }

        internal void Tick () 
        {
            // One clock reading is used for the whole tick, so every comparison in this call sees
            // the same time.
            DateTime currentTime = _dateTimeFactory.UtcNow;
            List<Task> runQueue = new List<Task>();

            //Periodic tasks
            foreach (PeriodicTask pTask in _periodicTasks) 
            {
                TimeSpan timePassed = currentTime - pTask.LastExection;
                // Example: with an interval of 30000 ms and a last run at 12:00:00, a tick at
                // exactly 12:00:30 does not run the task and the first tick after it does.
                // LastExection then becomes that tick's time, so lateness is not carried over.
                if (timePassed.TotalMilliseconds > pTask.ExecutionInterval) 
                {
                    runQueue.Add (pTask);
                    pTask.LastExection = currentTime;
                }
            }
		
            //Scheduled tasks
            while (_scheduledTasks.Count > 0) 
            {
                // Because the list is sorted, the loop stops at the first task not yet due. A task
                // whose time equals now waits for a later tick.
                if (currentTime > _scheduledTasks[0].ExecutionTime) 
                {
                    ScheduledTask st = _scheduledTasks[0];

                    // Each due task leaves the list whether it runs or not. A task skipped because
                    // its ID is running, or because an equal-ID scheduled task is already queued
                    // this tick, is discarded.
                    if (!_runningTasks.Contains(st.ID) && !runQueue.Contains(st))
                    {
                        runQueue.Add (st);
                    }
                    _scheduledTasks.RemoveAt (0);
                } 
                else 
                {
                    break;
                }
            }
		
            foreach (Task t in runQueue) 
            {
                LogUtils.LogDebug ("Running task: {0}", t.ToString());
                // The ID is marked running before the delegate is called, so a delegate that
                // completes synchronously clears it again at once.
                _runningTasks.Add (t.ID);
                string taskId = t.ID;
                t.Action (() =>
                {
                    _runningTasks.Remove (taskId);
                });
            }
        }

        internal void AddPeriodicTask(string id, int frequencyInSeconds, ScheduledTaskDelegate action)
        {
            // Seconds become milliseconds, and the first run comes one full interval after adding,
            // not at once.
            PeriodicTask newTask = new PeriodicTask(id, frequencyInSeconds * 1000, action);
            newTask.LastExection = _dateTimeFactory.UtcNow;

            // Equality is by ID, so adding an existing ID replaces the old task, which also resets
            // its timer.
            if (_periodicTasks.Contains(newTask))
            {
                RemovePeriodicTask(id);
            }

            LogUtils.LogDebug ("Adding periodic task: {0}", newTask.ToString());
            _periodicTasks.Add(newTask);
        }

        public void RemovePeriodicTask(string id)
        {
            // Only the last task with a matching ID is removed, and a missing ID leaves the list
            // unchanged.
            for (int i = _periodicTasks.Count - 1; i >= 0; i--)
            {
                PeriodicTask task = _periodicTasks [i];
                if (task.ID == id)
                {
                    _periodicTasks.RemoveAt (i);
                    break;
                }
            }
        }

        internal void ScheduleTask(string id, DateTime executionTime, ScheduledTaskDelegate action)
        {
            ScheduledTask newTask = new ScheduledTask(id, executionTime, action);
            LogUtils.LogDebug("Adding new scheduled task: {0}", newTask.ToString());
            _scheduledTasks.Add(newTask);
            LogUtils.LogDebug ("{0} tasks scheduled for execution.", _scheduledTasks.Count);
            // Sorting after every add keeps the earliest task at index 0, which Tick relies on.
            // Tasks with equal times may end up in either order.
            _scheduledTasks.Sort();
        }
    }

    //   Main class used in the Scheduler
    abstract class Task
    {
        internal Task(string id, Scheduler.ScheduledTaskDelegate action)
        {
            ID = id;
            Action = action;
        }

        internal string ID { get; private set; }

        internal Scheduler.ScheduledTaskDelegate Action { get; private set; }
    }

    class ScheduledTask : Task, IComparable<ScheduledTask>
    {
        internal ScheduledTask(string id, DateTime executionTime, Scheduler.ScheduledTaskDelegate action) : base (id, action)
        {
            ExecutionTime = executionTime;
        }

        internal DateTime ExecutionTime { get; private set; }

        /// <summary>
        /// A null other sorts before this task, and equal times compare as equal.
        /// </summary>
        public int CompareTo(ScheduledTask other)
        {
            if (other == null) return 1;
            return ExecutionTime.CompareTo(other.ExecutionTime);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(ScheduledTask))
            {
                return false;
            }

            ScheduledTask other = (ScheduledTask)obj;
            return ID == other.ID;
        }

        public override int GetHashCode()
        {
            return (ID != null ? ID.GetHashCode() : 0)
                 ^ (ExecutionTime != DateTime.MinValue ? ExecutionTime.GetHashCode() : 0)
                 ^ (Action != null ? Action.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return "[ScheduledTask: ID=" + ID + ", ExecutionTime=" + ExecutionTime + 
                ", Action=" + Action + "]";
        }
    }

    class PeriodicTask : Task
    {
        internal PeriodicTask(string id, int executionInterval, Scheduler.ScheduledTaskDelegate action) : base (id, action)
        {
            ExecutionInterval = executionInterval;
            LastExection = DateTime.MinValue;
        }

        internal int ExecutionInterval { get; private set; }

        internal DateTime LastExection { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(PeriodicTask))
            {
                return false;
            }

            PeriodicTask other = (PeriodicTask)obj;
            return ID == other.ID;
        }

        public override int GetHashCode()
        {
            return (ID != null ? ID.GetHashCode() : 0)
                 ^ ExecutionInterval.GetHashCode()
                 ^ (Action != null ? Action.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return "[PeriodicTask: ID=" + ID + ", ExecutionInterval=" + ExecutionInterval + 
                ", Action=" + Action + "]";
        }
    }
}
