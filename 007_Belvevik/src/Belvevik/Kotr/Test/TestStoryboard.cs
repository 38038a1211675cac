/*
 * Runs a fixed list of test steps in order. Each tick that passes the 0.25 s level-time gate
 * checks only the current step's conditions. When they hold, it runs the step's actions, advances
 * the index and reports the finished step to a remote logger. All steps share one blackboard of
 * named flags.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Test
{
    public class TestStoryboard
    {
        private TestRunnerRemoteLogger _remoteLogger;

        private TestBlackboard _blackboard = new TestBlackboard();
        private List<TestStoryAction> _testStoryItem = new List<TestStoryAction>();
        private int _currentStepIndex;
        private float _lastRunTimestamp;

        private bool _active = true;

        public TestStoryboard()
        {
            TimestampLastRun();
        }

        /// <summary>
        /// A step with an empty name is named by its position; for example, a step added while two
        /// are already present gets "2". The step is returned so the caller can chain its
        /// configuration.
        /// </summary>
        public TestStoryAction AddStoryStep(string name = "")
        {
            string storyName = name.Length == 0 ? _testStoryItem.Count.ToString() : name; 
            var tsi =  new TestStoryAction(_blackboard, storyName );
            _testStoryItem.Add(tsi);
            return tsi;
        }

        public void Tick()
        {
            if (CheckIfOkToRun())
            {
                TimestampLastRun();

                if (_remoteLogger == null)
                {
                    _remoteLogger = new TestRunnerRemoteLogger(_testStoryItem.Count);
                }

                if(CheckAndRun())
                {
                    // CheckAndRun has already advanced the index, so index minus one is the step
                    // that just ran.
                    _remoteLogger.SendStepCompletionLog(_currentStepIndex - 1, _testStoryItem[(_currentStepIndex - 1)].Name);
                }
            }
        }

        private bool CheckAndRun()
        {
            if(!_active)
            {
                return false;
            }

            // A step whose conditions never hold is never skipped, so the storyboard waits on it
            // on every later tick.
            if (_testStoryItem[_currentStepIndex].IsHavingMatchingConditions())
            {
                _testStoryItem[_currentStepIndex].ExecutionActions();
                _currentStepIndex++;
                if (_currentStepIndex >= _testStoryItem.Count)
                {
                    // Deactivating after the last step stops later ticks from indexing past the
                    // end of the list.
                    _active = false;
                }
                return true;
            }

            return false;
        }

        private void TimestampLastRun()
        {
            _lastRunTimestamp = Time.timeSinceLevelLoad;
        }

        const float SECONDS_BETWEEN_STORY_UPDATES = 0.25f;
        private bool CheckIfOkToRun()
        {            
            // The comparison is strictly greater: with the stamp at 10.0 s, a tick at 10.25 s is
            // refused and one at 10.26 s runs.
            return Time.timeSinceLevelLoad > (_lastRunTimestamp + SECONDS_BETWEEN_STORY_UPDATES);
        }
    }

    public class TestBlackboard
    {
        /// <summary>
        /// One instance is handed to every step created by AddStoryStep, so all steps see the same
        /// two dictionaries.
        /// </summary>
        public Dictionary<string, bool> BoolFlags = new Dictionary<string, bool>();
        public Dictionary<string, float> FloatFlags = new Dictionary<string, float>();
    }
}
