using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Server.Events;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    class StaticSyncBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        protected enum InnerState
        {
            todo = 0,
            waiting,
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        };
        protected InnerState _state;
        DynamicLoadingNGUIMediator _manager;
        public StaticSyncBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            RegisterEvents();
        }
        private void HandleStaticSyncResponse()
        {
            // Unsubscribes before setting completed_ok, so a later network error cannot overwrite
            // the result.
            clearEvents();
            _state = InnerState.completed_ok;
            Logger.LogUi(LogLevel.INFO, "Static data loaded.");
            MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
            metricsManager.SendFunnelEvent("fte_p02", "static_data_load_done");
        }
        private void HandleErrorResponse(GSError error)
        {
            clearEvents();
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Kotr.Events.Startup.DownloadIssueType.static_sync_failed);
            // The server error's code is stored as the subtype and its Type as the message, and
            // completed_failed lets a retry wrapper try again.
            _manager.SetBlackboardValue("load_error_subtype", null, error.Code);
            _manager.SetBlackboardValue("load_error_message", null, error.Type);
            _state = InnerState.completed_failed;
        }
        private void HandleNetworkError(GSError error)
        {
            // A network failure is recorded as offline with subtype 0 and is not retried.
            UnRegisterEvents(null);
            _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", null, Kotr.Events.Startup.DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", null, 0);
            _manager.SetBlackboardValue("load_error_message", null, error.Message);
            _state = InnerState.completed_failed_dont_retry;
        }
        private void clearEvents()
        {
            UnRegisterEvents(null);
            CoreEvents.OnGSNetworkError -= HandleNetworkError;
        }
        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                {
                    _manager.PercentageComplete = 0.2f;
                    GameConfig config = ClientSingleton.Instance.GameConfig;
                    // Only GameServerUrl is tested for the placeholder. All three URLs are
                    // formatted with the account's instance id padded to three digits by the D3
                    // format (7 becomes 007), and the results are written back to config.
                    if (config.GameServerUrl.Contains("{0}"))
                    {
                        config.GameServerUrl = string.Format(config.GameServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                        config.ChatServerUrl = string.Format(config.ChatServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                        config.BellmanEventsUrl = string.Format(config.BellmanEventsUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                    }
                    KotrContext.Instance.SetupGame(config.GameServerUrl, config.ChatServerUrl, config.BellmanEventsUrl, Utilities.UseAsyncJsonParsing());
                    _manager.ReInitialiseGameService();

                    SetupServices();
                    UnRegisterEvents(null);
                    // Subscribed just before the request, so a network failure during the static
                    // load is routed to HandleNetworkError.
                    CoreEvents.OnGSNetworkError += HandleNetworkError;
                    // The callback's int value is ignored; whichever callback fires decides the
                    // state that the next Update reports.
                    KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().LoadStaticModel
                        (new CallbackContainer<int>(item => HandleStaticSyncResponse(), error => HandleErrorResponse(error)));
                    _state = InnerState.waiting;
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
                }
                case InnerState.waiting:
                {
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
                }
                case InnerState.completed_ok:
                {
                    // Progress moves from 0.2 at the start to 0.4 once the static data has loaded.
                    _manager.PercentageComplete = 0.4f;
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
                }
                case InnerState.completed_failed:
                {
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE;
                }
                case InnerState.completed_failed_dont_retry:
                {
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE_DONT_RETRY;
                }
            }
            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE;
        }

        public void ResetState()
        {
            // A reset reruns the whole setup on the next Update, including SetupGame,
            // ReInitialiseGameService and the static load.
            _state = InnerState.todo;
        }
    }
}
