/*
 * Creates a new mobile account through the accounts service as a retryable network step.
 * MakeRequest clears stale login fields for sources other than google_plus and game_center, then
 * calls CreateNewAccount. HandleChildCallback records the outcome: a failure fills the blackboard
 * error fields, while a 200 stores any returned ad-hoc id and password as the default credentials
 * item, saves them to PlayerPrefs and sends an account_created funnel event.
 */
using System;

using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Events;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;
using static Belvevik.Kotr.Model.Platform.UserAccount;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateNewMobileAccountBehaviourTreeNode : RetryableNetworkNode
    {
        /// <summary>
        /// Fetched in the constructor, and fetched again in the callback if it was null then.
        /// </summary>
        private MetricsManager _metricsManager;

        public CreateNewMobileAccountBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
            : base(manager)
        {
            _metricsManager = ClientSingleton.Instance.MetricsManager;
        }

        protected override void HandleChildCallback(int code, string msg)
        {
            _state = code == 200 ? InnerState.completed_ok : InnerState.completed_failed;
            Code = code;
            Message = msg;
            // Every non-200 code ends as completed_failed; no code here blocks a retry.
            if (code != 200)
            {
                _manager.SetBlackboardValue("load_error_area", DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", DownloadIssueType.create_account_failed);
                _manager.SetBlackboardValue("load_error_subtype", Code);
                _manager.SetBlackboardValue("load_error_message", Message);
            }
            else
            {
                if(!String.IsNullOrEmpty(_manager.AccountInfo.AdHocId))
                {
                    // save the adhoc crededentials here for use if we need to log in with a credential that didnt work before
                    // ie. the account has been deleted since we last logged in.
					if(_manager.AccountInfo.LoginSource.Equals(LoginSources.google_plus.ToString()) 
                        || _manager.AccountInfo.IsLoginMethodCrossplatform())
                    {
                        string userName = string.Empty;
                        string extraUserName = string.Empty;
                        if(_manager.AccountInfo.IsLoginMethodCrossplatform())
                        {
                            userName = string.Empty;
                            extraUserName = _manager.AccountInfo.ExtraUserName;
                        }
                        else
                        {
                            userName = _manager.AccountInfo.ExtraUserName;
                            extraUserName = string.Empty;
                        }

						_manager.AddCredentialsItemAsDefault(extraUserName, userName, _manager.AccountInfo.AdHocId, _manager.AccountInfo.AdHocPassword);
					}
	                else
	                {
	                    // Other login sources get a default item with both names empty.
	                    _manager.AddCredentialsItemAsDefault(string.Empty, string.Empty, _manager.AccountInfo.AdHocId, _manager.AccountInfo.AdHocPassword);
	                }
                    // AuthDevice is cleared once the returned ad-hoc credentials are stored.
                    _manager.AccountInfo.AuthDevice = string.Empty;
	                _manager.SaveAdHocCredentialsToPlayerPrefs();
				}
                if(_metricsManager == null){
                    _metricsManager = ClientSingleton.Instance.MetricsManager;
                }

                // Sent for every successful creation, whether or not an ad-hoc id came back.
                _metricsManager.SendFunnelEvent("fte_p02", "account_created");
            }
            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            Accounts.OnCreateMobileAccountComplete -= HandleChildCallback;
            // Removing the handler before adding it keeps a single subscription.
            Accounts.OnCreateMobileAccountComplete += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnCreateMobileAccountComplete -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            // Only google_plus and game_center logins keep their user name, password, email and
            // extra user name for the request; every other source sends them empty.
            if(!_manager.AccountInfo.LoginSource.Equals(LoginSources.google_plus.ToString())
                && !_manager.AccountInfo.LoginSource.Equals(LoginSources.game_center.ToString()))
            {
                _manager.AccountInfo.UserName = String.Empty;
                _manager.AccountInfo.Password = String.Empty;
                _manager.AccountInfo.EMail = String.Empty;
                _manager.AccountInfo.ExtraUserName = String.Empty;
            }

            _manager.GetAccountsService().CreateNewAccount();
        }
    }   
}
