/*
 * Loads the static crafting data as a behaviour tree step driven by a small state machine. On the
 * first Update it puts the user's instance into the game, chat and events URLs, sets up the game
 * context and services, then requests the crafting model and waits. The request callback or a core
 * network error moves the state to a completed value. Later Updates turn that value into success,
 * a retryable failure or a failure that must not be retried. Error details go onto the manager's
 * blackboard.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.View.Mediators;
using Belvevik.RoboPuppy;
using Belvevik.Server.Api;
using Belvevik.Server.Events;
using Belvevik.Shared.Utility;
using System;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    class  CraftingSyncBehaviourTreeNode : BaseMediator, IBehaviourTreeNode
    {
        protected enum InnerState
        {
            todo,
            waiting,
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        }

        protected InnerState _state = InnerState.todo;
        private readonly DynamicLoadingNGUIMediator _manager;
        public CraftingSyncBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            RegisterEvents();
        }

        private void HandleCraftingSyncResponse()
        {
            clearEvents();
            _state = InnerState.completed_ok;
            Lumberjack.Logger.LogUi(Lumberjack.LogLevel.DEBUG, "Crafting data loaded.");

            MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
            metricsManager.SendFunnelEvent("fte_p02", "static_data_load_done");
        }

        /// <summary>
        /// A server error is reported as static_sync_failed and stays retryable, returning
        /// BTN_FAILURE.
        /// </summary>
        private void HandleErrorResponse(GSError error)
        {
            clearEvents();
            _manager.SetBlackboardValue("load_error_area", DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", Events.Startup.DownloadIssueType.static_sync_failed);
            _manager.SetBlackboardValue("load_error_subtype", error.Code);
            _manager.SetBlackboardValue("load_error_message", error.Type);
            _state = InnerState.completed_failed;
        }

        /// <summary>
        /// A network error is reported as offline and ends with BTN_FAILURE_DONT_RETRY.
        /// </summary>
        private void HandleNetworkError(GSError error)
        {
            clearEvents();
            _manager.SetBlackboardValue("load_error_area", DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN);
            _manager.SetBlackboardValue("load_error_type", Events.Startup.DownloadIssueType.offline);
            _manager.SetBlackboardValue("load_error_subtype", 0);
            _manager.SetBlackboardValue("load_error_message", error.Message);
            _state = InnerState.completed_failed_dont_retry;
        }
        /// <summary>
        /// Called first by every handler. It drops the base mediator events and the network-error
        /// handler, so a later network error cannot overwrite an outcome already recorded.
        /// </summary>
        private void clearEvents()
        {
            UnRegisterEvents(null);
            CoreEvents.OnGSNetworkError -= HandleNetworkError;
        }

        public BehaviourState Update()
        {
            switch (_state)
            {
                // Progress is 0.2 while the request is in flight and 0.4 on success.
                case InnerState.todo:
                    _manager.PercentageComplete = 0.2f;
                    Services.ClientConfig.GameConfig gameConfig = Services.ClientSingleton.Instance.GameConfig;

                    //Insert the instace number into the GSClient config URLS (only 1 game server at the moment)
                    if (gameConfig.GameServerUrl.Contains("{0}"))
                    {
                        // D3 pads the instance id to three digits, so instance 7 turns the {0} in
                        // each URL into 007. Only GameServerUrl is checked for the placeholder,
                        // but all three URLs are formatted.
                        gameConfig.GameServerUrl = String.Format(gameConfig.GameServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                        gameConfig.ChatServerUrl = String.Format(gameConfig.ChatServerUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                        gameConfig.BellmanEventsUrl = String.Format(gameConfig.BellmanEventsUrl, AccountsService.GetUserAccount().InstanceId.ToString("D3"));
                    }

                    Context.KotrContext.Instance.SetupGame(gameConfig.GameServerUrl, gameConfig.ChatServerUrl, gameConfig.BellmanEventsUrl, Utilities.UseAsyncJsonParsing());

                    SetupServices();
                    // Base events are dropped before the request, leaving the network-error
                    // handler and the request callback as the only ways this step finishes.
                    UnRegisterEvents(null);
                    CoreEvents.OnGSNetworkError += HandleNetworkError;
                    Context.KotrContext.Instance.ServerContext.Api.Services.GetService<Service.GameService>().LoadStaticCraftingModel(new Utility.CallbackContainer<int>(i => HandleCraftingSyncResponse(), error => HandleErrorResponse(error)));

                    _state = InnerState.waiting;

                    break;
                case InnerState.waiting:
                    break;
                case InnerState.completed_ok:
                    _manager.PercentageComplete = 0.4f;
                    return BehaviourState.BTN_SUCCESS;
                case InnerState.completed_failed:
                    return BehaviourState.BTN_FAILURE;
                case InnerState.completed_failed_dont_retry:
                    return BehaviourState.BTN_FAILURE_DONT_RETRY;
                default:
                    return BehaviourState.BTN_FAILURE;
            }

            return BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _state = InnerState.todo;
        }
    }
}
