/*
 * Publishes whether the account is secured cross-platform and always succeeds. When it is secured
 * and the stored primary credentials have no cross-platform ID yet, the account's first
 * cross-platform username is written into them. Those credentials then become the default item,
 * and the credential list is saved to player prefs so the next login can use it.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

using System;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class IsAccountSavedCrossPlatformBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;

        public IsAccountSavedCrossPlatformBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            var result = _manager.AccountInfo.IsSecuredCrossPlatform;
            _manager.SetBlackboardValue("account_secured_crossplatform", null, result);

            var socialPrimaryCredentials = _manager.GetPrimaryCredentials();

            if (result && socialPrimaryCredentials != null && String.IsNullOrEmpty(socialPrimaryCredentials.CrossPlatformID))
            {
                // Save for next login
                socialPrimaryCredentials.CrossPlatformID = _manager.AccountInfo.FirstCrossPlatformUsername;
                _manager.SetCredentialsItemAsDefault(socialPrimaryCredentials);
                _manager.SaveAdHocCredentialsToPlayerPrefs();
            }

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {

        }
    }
}
