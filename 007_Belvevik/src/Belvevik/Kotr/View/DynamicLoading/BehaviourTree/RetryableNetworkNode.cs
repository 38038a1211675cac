using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Server.Api;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public abstract class RetryableNetworkNode : IBehaviourTreeNode
    {
        protected DynamicLoadingNGUIMediator _manager;
        protected enum InnerState
        {
            todo = 0,
            waiting,
            completed_ok,
            completed_failed,
            completed_failed_dont_retry
        };
        /// <summary>
        /// In this class only the web-comm error handler moves it out of waiting; subclass
        /// callbacks must set a completed value, or Update keeps returning BTN_RUNNING.
        /// </summary>
        protected InnerState _state;

        protected abstract void RegisterChildEvents();
        protected abstract void UnregisterChildEvents();
        protected abstract void MakeRequest();
        protected abstract void HandleChildCallback(int code, string msg);

        
        public RetryableNetworkNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            _state = InnerState.todo;
        }

        public int Code { get; protected set; }
        public string Message { get; protected set;}

        ~RetryableNetworkNode()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// Exceptions go to the subclass with the error's code and message and leave the
        /// subscriptions in place; the subclass decides the resulting state.
        /// </summary>
        protected void HandleOnWebCommExceptionEventOccured(KOTRError error)
        {
            HandleChildCallback(error.Code, error.Message);
        }
        private void HandleOnWebCommErrorEventOccured(KOTRError error)
        {
            // An error event ends the request for good. The error is written to the mediator's
            // blackboard as an offline issue in the account-detection area with subtype 0, and the
            // state becomes completed_failed_dont_retry.
            UnregisterEvents();
            _manager.SetBlackboardValue( "load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
            _manager.SetBlackboardValue( "load_error_type", null, Kotr.Events.Startup.DownloadIssueType.offline);
            _manager.SetBlackboardValue( "load_error_subtype", null, 0);
            _manager.SetBlackboardValue( "load_error_message", null, error.Message);
            _state = InnerState.completed_failed_dont_retry;
        }

        public BehaviourState Update()
        {
            switch (_state)
            {
                case InnerState.todo:
                {
                    // register to event
                    RegisterEvents();
                    // send off request
                    MakeRequest();
                    _state = InnerState.waiting;
                    return BehaviourState.BTN_RUNNING;
                }
                case InnerState.waiting:
                {
                    return BehaviourState.BTN_RUNNING;
                }
                case InnerState.completed_ok:
                {
                    return BehaviourState.BTN_SUCCESS;
                }
                case InnerState.completed_failed:
                {
                    // Plain failure lets a RetryNTimesBehaviourTreeNode parent retry, while the
                    // dont-retry value below makes that parent fail at once.
                    return BehaviourState.BTN_FAILURE;
                }
                case InnerState.completed_failed_dont_retry:
                {
                    return BehaviourState.BTN_FAILURE_DONT_RETRY;
                }
            }
            return BehaviourState.BTN_FAILURE;
        }

        public void ResetState()
        {
            // Subscriptions are not removed here. RegisterEvents on the next Update removes each
            // handler before adding it, so handlers are not attached twice.
            _state = InnerState.todo;
        }

        protected void UnregisterEvents()
        {
            UnregisterChildEvents();
            Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured -= HandleOnWebCommExceptionEventOccured;
            Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured -= HandleOnWebCommErrorEventOccured;
        }
        protected void RegisterEvents()
        {
            // Removing a handler that is not attached does nothing, so each remove-then-add pair
            // leaves one subscription however often it runs.
            Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured -= HandleOnWebCommExceptionEventOccured;
            Belvevik.Kotr.Events.Accounts.OnWebCommExceptionEventOccured += HandleOnWebCommExceptionEventOccured;

            Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured -= HandleOnWebCommErrorEventOccured;
            Belvevik.Kotr.Events.Accounts.OnWebCommErrorEventOccured += HandleOnWebCommErrorEventOccured;
            RegisterChildEvents();
        }
    }
}
