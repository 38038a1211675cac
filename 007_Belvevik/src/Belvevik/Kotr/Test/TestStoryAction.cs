/*
 * A step of a scripted test story. Each builder method wraps its arguments in a closure, adds it
 * to the condition or action list, and returns this so that calls can be chained.
 * IsHavingMatchingConditions is polled repeatedly: it checks every condition and tracks how long
 * they have all held, and ExecutionActions then runs the collected actions. Lookups by path happen
 * only when a closure runs, not when the step is built.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Pve;
using UnityEngine;

namespace Belvevik.Kotr.Test
{
    /// <summary>
    /// One step of a test story, built fluently: its conditions must all hold, and keep holding
    /// for the action delay, before its actions run in the order they were added. Game objects
    /// are named by GameObject.Find paths; a click or press is sent to them as NGUI's OnClick and
    /// OnPress messages.
    /// </summary>
    public class TestStoryAction
    {
        private const string SETTLEMENT_FULLY_BUILT_FLAG = "SettlementFullyBuilt";

        private readonly TestBlackboard _blackboard;
        private readonly List<Func<bool>> _conditions = new List<Func<bool>>();
        private readonly List<Action> _actions = new List<Action>();
        private float _actionDelay;
        /// <summary>
        /// A value of -1 means the conditions did not all hold at the last check; any other value
        /// is the Time.time at which they started holding without a break.
        /// </summary>
        private float _conditionsMetTime = -1f;

        public TestStoryAction(TestBlackboard blackboard, string name)
        {
            _blackboard = blackboard;
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsHavingMatchingConditions()
        {
            foreach (Func<bool> condition in _conditions)
            {
                // The first failing condition resets the timer, so the delay starts again from
                // zero the next time every condition holds. The conditions after it are not
                // checked.
                if (!condition())
                {
                    _conditionsMetTime = -1f;
                    return false;
                }
            }

            // Example: with a delay of 2 and every condition first holding at time 10, checks at
            // 10 and 11 return false and a check at 12 returns true. With no conditions, the timer
            // starts at the first check.
            if (_conditionsMetTime < 0f)
            {
                _conditionsMetTime = Time.time;
            }

            // With the default delay of 0, the first check that finds every condition holding
            // returns true.
            return Time.time - _conditionsMetTime >= _actionDelay;
        }

        public void ExecutionActions()
        {
            foreach (Action action in _actions)
            {
                action();
            }
        }

        public TestStoryAction SetActionDelay(float seconds)
        {
            _actionDelay = seconds;
            return this;
        }

        public TestStoryAction IfSceneIs(string sceneName)
        {
            _conditions.Add(() => Application.loadedLevelName == sceneName);
            return this;
        }

        public TestStoryAction IfGoIsActive(string path)
        {
            _conditions.Add(() => IsActive(path));
            return this;
        }

        public TestStoryAction IfGoIsNotActive(string path)
        {
            _conditions.Add(() => !IsActive(path));
            return this;
        }

        public TestStoryAction SetClickedState(string path)
        {
            // GameObject.Find only returns active objects, and it runs here when the action runs,
            // so the object must be active at that moment, not when the step is built.
            _actions.Add(() => GameObject.Find(path).SendMessage("OnClick"));
            return this;
        }

        public TestStoryAction IfGOActiveSetClick(string path)
        {
            _actions.Add(() =>
            {
                // Unlike SetClickedState, this does nothing when the object is missing or
                // inactive.
                if (IsActive(path))
                {
                    GameObject.Find(path).SendMessage("OnClick");
                }
            });
            return this;
        }

        public TestStoryAction SetPressState(string path, bool pressed)
        {
            // DontRequireReceiver lets the press reach objects that have no OnPress method without
            // logging an error, which the click actions do not allow.
            _actions.Add(() => GameObject.Find(path).SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver));
            return this;
        }

        /// <summary>
        /// Clicks the first active child of the parent whose name is not in the comma-separated
        /// blacklist.
        /// </summary>
        public TestStoryAction SetClickedStateOfChildNotInBlacklist(string parentPath, string blacklist)
        {
            // The blacklist is split only once, when the step is built. Names must match exactly,
            // so "a, b" blocks "a" and " b".
            List<string> names = new List<string>(blacklist.Split(','));
            _actions.Add(() =>
            {
                Transform parent = GameObject.Find(parentPath).transform;
                for (int i = 0; i < parent.childCount; i++)
                {
                    GameObject child = parent.GetChild(i).gameObject;
                    // Children are checked in sibling order, and only the first match is clicked.
                    if (child.activeInHierarchy && !names.Contains(child.name))
                    {
                        child.SendMessage("OnClick");
                        return;
                    }
                }
            });
            return this;
        }

        /// <summary>
        /// Taps the tile of the first PvE camp of the given level on the world map.
        /// </summary>
        public TestStoryAction SetNearbyOrcCampClick(int level)
        {
            _actions.Add(() =>
            {
                Target camp = GameObject.FindGameObjectWithTag("MapManager").GetComponent<WorldMapManager>().GetFirstPVETargetOfLevel(level);
                // When there is no camp of that level, nothing is tapped.
                if (camp != null)
                {
                    MapControl.TriggerOnTileTapped(camp.Position);
                }
            });
            return this;
        }

        public TestStoryAction SetSettlementFullyBuiltFlag(bool built)
        {
            // Writes the flag into the blackboard passed to the constructor, adding the entry or
            // overwriting it.
            _actions.Add(() => _blackboard.BoolFlags[SETTLEMENT_FULLY_BUILT_FLAG] = built);
            return this;
        }

        private static bool IsActive(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.activeInHierarchy;
        }
    }
}
