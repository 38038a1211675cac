/*
 * Sets the blackboard flags that say whether social sign-in with Google Play Games was tried and
 * whether it worked. Update clears the account-detection flags, then takes one of three paths.
 * With no stored primary credentials, sign-in is marked done and unsuccessful. With an already
 * authenticated user, it is marked done and successful. Otherwise it either skips sign-in because
 * the DontTryGoogleAuth preference is set, or asks the platform to authenticate and leaves
 * completion to the callback. Update always succeeds and marks sign-in started, so later nodes
 * must poll load_social_completed rather than rely on this node's result.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

using UnityEngine;
using GooglePlayGames;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class InitSocialLoginBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        /// <summary>
        /// Turns true on the first successful callback and is never cleared, so
        /// process_social_authentication_updated is raised at most once per node instance.
        /// </summary>
        private bool _previousSocialInteractionResult;

        public InitSocialLoginBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            Logger.LogUi(LogLevel.INFO, "Doing Cloud Account Detection");
            _manager.SetBlackboardValue("load_is_existing_account", null, false);
            _manager.SetBlackboardValue("load_cloud_has_account_data", null, false);

            // See if there is an entry with the social account
            // This is for restoring social login
            DynamicLoadingNGUIMediator.AdHocCredentialsItem socialPrimaryCredentials = _manager.GetPrimaryCredentials();
            if (socialPrimaryCredentials == null)
            {
                _manager.SetBlackboardValue("load_social_successful", null, false);
                _manager.SetBlackboardValue("load_social_completed", null, true);

                // Recorded so that a later run which does find credentials skips the
                // authentication prompt instead of showing it.
                PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
                PlayerPrefs.Save();

                _manager.SetBlackboardValue("load_social_started", null, true);

                return BehaviourState.BTN_SUCCESS;
            }
            else
            {
                // Activation happens once per client, guarded by a flag on the shared client
                // object rather than on this node.
                if (!ClientSingleton.Instance.GooglePlayActivated)
                {
                    PlayGamesPlatform.Activate();
                    ClientSingleton.Instance.GooglePlayActivated = true;
                }

                if (!Social.localUser.authenticated)
                {
                    if (PlayerPrefs.GetInt("DontTryGoogleAuth", 0) == 1)
                    {
                        _manager.SetBlackboardValue("load_social_successful", null, false);
                        _manager.SetBlackboardValue("load_social_completed", null, true);
                    }
                    else
                    {
                        // Asynchronous: load_social_completed is not set here but by
                        // ProcessSocialAuthentication when the platform answers.
                        Social.localUser.Authenticate(ProcessSocialAuthentication);
                    }
                }
                else
                {
                    _manager.SetBlackboardValue("load_social_successful", null, true);
                    _manager.SetBlackboardValue("load_social_completed", null, true);
                }

                _manager.SetBlackboardValue("load_social_started", null, true);

                return BehaviourState.BTN_SUCCESS;
            }
        }

        public void ResetState()
        {
            _manager.SetBlackboardValue("load_social_started", null, false);
        }

        public void ProcessSocialAuthentication(bool success)
        {
            // Social.Active must be the Play Games platform activated in Update for this cast to
            // succeed. A cancelled prompt sets the preference so that future runs do not ask
            // again.
            if (((PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt())
            {
                PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
                PlayerPrefs.Save();
            }

            if (success && Social.localUser.authenticated)
            {
                if (!_previousSocialInteractionResult)
                {
                    _previousSocialInteractionResult = true;
                    _manager.SetBlackboardValue("process_social_authentication_updated", null, true);
                }

                // A success clears the preference, which re-enables the prompt on later runs.
                PlayerPrefs.SetInt("DontTryGoogleAuth", 0);
                PlayerPrefs.Save();

                _manager.SetBlackboardValue("load_social_successful", null, success);
                _manager.SetBlackboardValue("load_social_completed", null, true);
            }
            else
            {
                _manager.SetBlackboardValue("load_social_successful", null, false);
                _manager.SetBlackboardValue("load_social_completed", null, true);
            }
        }
    }
}
