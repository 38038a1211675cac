/*
 * Spreads the remaining loading progress evenly across a fixed list of panels, instantiating one
 * panel per Update and handing it straight back to the UI state manager's cache. The first Update
 * captures the current progress and clears the cache. The node keeps running until every panel is
 * done, then pins progress at 1.
 */
using System.Collections.Generic;

using Belvevik.StateManager.API;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    /// <summary>
    /// Instantiates pre-loaded UI, and caches it away.
    /// This is done to warm up the cache in the UI manager for whatever panels we always have open on screen.
    /// </summary>
    public class InstantiateUICacheBehaviourTreeNode : IBehaviourTreeNode
    {
        /// <summary>
        /// Negative means the start point has not been captured yet; ResetState leaves it alone, so
        /// the increment computed on the first run is reused.
        /// </summary>
        private float _startPercentage = -1f;

        private DynamicLoadingNGUIMediator _manager;
        private float _incPercentage;
        private List<string> _panelsToCache = new List<string>() { "CommandersScreen", "MilitaryScreen", "QueueWindow", "PopupWindow", "PopupWindowSmall", "LoginDefenseReportScreen", "ReportsList", "SettlementPulloutPanel", "WorldMapPulloutPanel" };
        private int _currIndex;

        private IUIStateManager _stateManager;

        public InstantiateUICacheBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            _stateManager = ClientSingleton.Instance.UIStateManager;
        }

        public BehaviourState Update()
        {
            if (_startPercentage < 0f)
            {
                _startPercentage = _manager.PercentageComplete;
                // With progress at 0.95 and 9 panels, each panel adds (1 - 0.95) / 9, about
                // 0.0056.
                _incPercentage = (1f - _startPercentage) / _panelsToCache.Count;
                _stateManager.ClearCache();
                _currIndex = 0;
            }

            if (_currIndex >= _panelsToCache.Count)
            {
                // Set exactly rather than summed, so float rounding cannot leave the bar short of
                // full.
                _manager.PercentageComplete = 1f;
                return BehaviourState.BTN_SUCCESS;
            }

            var go = _stateManager.InstantiateUI(_panelsToCache[_currIndex]);
            _stateManager.ReturnUIToCache(go);

            _currIndex++;
            _manager.PercentageComplete += _incPercentage;

            return BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _stateManager.ClearCache();
            _currIndex = 0;
        }
    }
}
