/*
 * Handles the result of the accounts service's CreateMasterSessionEx request as a retryable
 * network step and keeps the manager's stored ad-hoc credentials in line with it. Failures are
 * written to the blackboard. A few codes stop retries, and code 12 also detaches or deletes the
 * credentials item that was used. On success, a returned ad-hoc id and password become the default
 * credentials item. When none came back, an existing matching item is made the default instead.
 * Changes are saved to PlayerPrefs.
 */
using System;

using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateMasterSessionExBehaviourTreeNode : RetryableNetworkNode
    {
        public CreateMasterSessionExBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
            : base(manager)
        {
        }

        protected override void HandleChildCallback(int code, string msg)
        {
            _state = code == 200 ? InnerState.completed_ok : InnerState.completed_failed;
            Code = code;
            Message = msg;
            if (code != 200)
            {
                _manager.SetBlackboardValue("load_error_area", DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", DownloadIssueType.master_session_failed);
                _manager.SetBlackboardValue("load_error_subtype", Code);
                _manager.SetBlackboardValue("load_error_message", Message);
                // Codes 11, 12, 14, 20 and 22 end without retry. Every other non-200 code leaves
                // completed_failed, so the base node may retry.
                switch (Code)
                {
                // For google_plus or game_center logins, the item matched by social id only loses
                // its SocialID. For any other source, the item matched by ad-hoc id is deleted.
                case 12:
                    if (_manager.AccountInfo.LoginSource.Equals(Model.Platform.UserAccount.LoginSources.google_plus.ToString())
                        || _manager.AccountInfo.LoginSource.Equals(Model.Platform.UserAccount.LoginSources.game_center.ToString()))
                    {
                        DynamicLoadingNGUIMediator.AdHocCredentialsItem item = _manager.GetCredentialsItemFromSocialId(_manager.AccountInfo.ExtraUserName);
                        if (item != null)
                        {
                            item.SocialID = System.String.Empty;
                        }
                    }
                    else
                    {
                        DynamicLoadingNGUIMediator.AdHocCredentialsItem item = _manager.GetCredentialsItemFromAdHocId(_manager.AccountInfo.ExtraUserName);
                        if(item != null) {
                            _manager.DeleteCredentials(item);
                        }
                    }
                    _state = InnerState.completed_failed_dont_retry;
                    break;
                case 11:
                case 14:
                case 20:
                case 22:
                    _state = InnerState.completed_failed_dont_retry;
                    break;
                }
            }
			else if(!String.IsNullOrEmpty(_manager.AccountInfo.AdHocId))
            {
                // save the adhoc crededentials here for use if we need to log in with a credential that didnt work before
                // ie. the account has been deleted since we last logged in.
                if(_manager.AccountInfo.LoginSource.Equals(Model.Platform.UserAccount.LoginSources.google_plus.ToString()) 
                    || _manager.AccountInfo.IsLoginMethodCrossplatform())
                {
					// Looks up by social id, then by cross-platform id for cross-platform logins
					// only. A found item takes the new id and password and becomes the default.
					DynamicLoadingNGUIMediator.AdHocCredentialsItem item = _manager.GetCredentialsItemFromSocialId(_manager.AccountInfo.ExtraUserName);
                    if(item == null && _manager.AccountInfo.IsLoginMethodCrossplatform())
                    {
                        item = _manager.GetCredentialsItemFromCrossplatformId(_manager.AccountInfo.ExtraUserName);
                    }
					if(item != null)
					{
						item.AdHocID = _manager.AccountInfo.AdHocId;
						item.AdHocPassword = _manager.AccountInfo.AdHocPassword;
						_manager.SetCredentialsItemAsDefault(item);
					}
					else
					{
                        string userName = string.Empty;
                        string extraUserName = string.Empty;
                        // A cross-platform login stores ExtraUserName as the new item's extra user
                        // name; a google_plus login stores it as the user name.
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
						//Add the credentials as the default credentials item
                        _manager.AddCredentialsItemAsDefault(extraUserName, userName, _manager.AccountInfo.AdHocId, _manager.AccountInfo.AdHocPassword);
					}
				}
				else
				{
					// Other login sources get a default item with both names empty.
					_manager.AddCredentialsItemAsDefault(string.Empty, string.Empty, _manager.AccountInfo.AdHocId, _manager.AccountInfo.AdHocPassword);
				}
				// Saves once for every branch that received an ad-hoc id.
				_manager.SaveAdHocCredentialsToPlayerPrefs();
			}
			else
            {
                // if no aid/pwd has been passed back then use the first matching credentials if it is different to that currently cached
                DynamicLoadingNGUIMediator.AdHocCredentialsItem matchingItem = null;
                // Without a returned ad-hoc id, google_plus and cross-platform logins look up by
                // social id and then by cross-platform id; other sources look up by ad-hoc id.
                if(_manager.AccountInfo.LoginSource.Equals(Model.Platform.UserAccount.LoginSources.google_plus.ToString()) 
                    || _manager.AccountInfo.IsLoginMethodCrossplatform())
                {
                    matchingItem = _manager.GetCredentialsItemFromSocialId(_manager.AccountInfo.ExtraUserName);
                    if(matchingItem == null)
                    {
                        matchingItem = _manager.GetCredentialsItemFromCrossplatformId(_manager.AccountInfo.ExtraUserName);
                    }
                }
                else
                {
                    matchingItem = _manager.GetCredentialsItemFromAdHocId(_manager.AccountInfo.ExtraUserName);
                }
                // Only a match that differs from the current primary is promoted and saved, so an
                // unchanged default writes nothing.
                if(matchingItem != null && matchingItem != _manager.GetPrimaryCredentials())
                {
                    _manager.SetCredentialsItemAsDefault(matchingItem);
                    _manager.SaveAdHocCredentialsToPlayerPrefs();
                }
            }
            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removing the handler before adding it keeps a single subscription.
            Accounts.OnMasterSessionExRequestCompleted -= HandleChildCallback;
            Accounts.OnMasterSessionExRequestCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnMasterSessionExRequestCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().CreateMasterSessionEx();
        }
    }
}
