/*
 * Drives the account choice screen. Each Update mirrors the current UI state back as the target
 * state, fills in the username on the continue screens, and turns a continue or new-account click
 * into the logging-in state. Click flags are cleared on every Update, so each click is acted on
 * once. When the social callback has flagged a new authentication, the node instead targets
 * account finding and reloads the current scene.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class InteractiveLoginBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _returnSuccess;

        public InteractiveLoginBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            // Blackboard values read here are unboxed straight to bool, so each key must already
            // hold a bool.
            if ((bool)_manager.GetValueFromBlackboard("process_social_authentication_updated", null))
            {
                _manager.SetTargetUIState(DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT);
                _manager.ResetSceneCalled();
                ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
                return BehaviourState.BTN_RUNNING;
            }

            var uiState = _manager.CurrentUIState;
            bool flag = true;
            // While the UI is finding the account or loading assets, the target state is left
            // alone, even if a click below switches uiState to logging in. For example, a continue
            // click during asset loading still makes the node succeed without changing the target.
            if (uiState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT || uiState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ASSET_LOADING)
            {
                flag = false;
            }

            if (uiState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_CONTINUE_SAVE || uiState == DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT)
            {
                _manager.SetUsername(_manager.AccountInfo.UserName);
            }

            if ((bool)_manager.GetValueFromBlackboard("load_continue_clicked", null))
            {
                uiState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN;
                _returnSuccess = true;
            }

            else if ((bool)_manager.GetValueFromBlackboard("load_new_clicked", null))
            {
                uiState = DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN;
                _returnSuccess = true;
            }

            if (flag)
            {
                _manager.SetTargetUIState(uiState);
            }

            _manager.SetBlackboardValue("load_continue_clicked", null, false);
            _manager.SetBlackboardValue("load_new_clicked", null, false);

            // _returnSuccess is cleared only by ResetState, so once done the node
            // succeeds on every later run until the tree is reset.
            if (_returnSuccess)
            {
                _manager.SetBlackboardValue("load_interactive_done", null, true);
                return BehaviourState.BTN_SUCCESS;
            }

            return BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {
            _returnSuccess = false;
        }
    }
}
