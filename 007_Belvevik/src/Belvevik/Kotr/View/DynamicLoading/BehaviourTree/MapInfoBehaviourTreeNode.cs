using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Server.Events;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	internal class MapInfoBehaviourTreeNode : Kotr.View.Mediators.BaseMediator, IBehaviourTreeNode
	{
        protected enum InnerState
        {
            todo,
            waiting,
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        }

        protected InnerState _state;
        private DynamicLoadingNGUIMediator _manager;

        public MapInfoBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            RegisterEvents();
        }

        private void HandleMapInfoResponse()
        {
            clearEvents();
            _state = InnerState.completed_ok;
            Logger.LogUi(LogLevel.INFO, "Grid data loaded.");
            MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
            metricsManager.SendFunnelEvent("fte_p02", "get_grid_done");
        }

        private void HandleErrorResponse(GSError error)
        {
            clearEvents();
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            // Server errors are filed as sync failures under the login area, with the error code
            // as subtype and the error type as message.
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.sync_failed);
			_manager.SetBlackboardValue("load_error_subtype", null, error.Code);
            _manager.SetBlackboardValue("load_error_message", null, error.Type);
            _state = InnerState.completed_failed;
        }

        private void HandleNetworkError(GSError error)
        {
            clearEvents();
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            // Network errors are filed as offline, with subtype 0 and the error's message text.
            _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", null, 0);
            _manager.SetBlackboardValue("load_error_message", null, error.Message);
            _state = InnerState.completed_failed_dont_retry;
        }
        
        /// <summary>
        /// Called by whichever handler fires first, so a later event of another kind does not
        /// overwrite the recorded outcome.
        /// </summary>
        private void clearEvents()
        {
            this.UnRegisterEvents(null);
            MapEvents.OnMapInfoReceived -= HandleMapInfoResponse;
            MapEvents.OnMapInfoFailed -= HandleErrorResponse;
            CoreEvents.OnGSNetworkError -= HandleNetworkError;
        }

		public BehaviourState Update()
		{
            switch(_state)
            {
                case InnerState.todo:
                    MapEvents.OnMapInfoReceived += HandleMapInfoResponse;
                    MapEvents.OnMapInfoFailed += HandleErrorResponse;
                    CoreEvents.OnGSNetworkError += HandleNetworkError;
                    WorldMapService.RequestMapInfo();
                    RealmService.LoadStaticGrid(true);
                    _state = InnerState.waiting;
                    return BehaviourState.BTN_RUNNING;
                case InnerState.waiting:
                    return BehaviourState.BTN_RUNNING;
                case InnerState.completed_ok:
                    _manager.PercentageComplete = 0.85f;
                    return BehaviourState.BTN_SUCCESS;
                case InnerState.completed_failed:
                    return BehaviourState.BTN_FAILURE;
                case InnerState.completed_failed_dont_retry:
                    return BehaviourState.BTN_FAILURE_DONT_RETRY;
            }

            return BehaviourState.BTN_FAILURE;
        }

        public void ResetState()
        {
            _state = InnerState.todo;
        }		
	}
}
