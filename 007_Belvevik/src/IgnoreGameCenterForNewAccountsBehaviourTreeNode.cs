/*
 * Swaps Game Center login credentials for device-level ones the first time the node runs. The
 * first Update sets done and checks whether the account's login source is the game_center name. If
 * it is, the node resets the account data, installs primary ad-hoc or device-id credentials,
 * copies the push token and asks for a forced master-session check. That first call returns
 * failure either way.
 */
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;
using UnityEngine;
using Belvevik.Shared.Utility;

public class IgnoreGameCenterForNewAccountsBehaviourTreeNode : IBehaviourTreeNode {
	private DynamicLoadingNGUIMediator _manager;
	private bool done;
	
    public IgnoreGameCenterForNewAccountsBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
    {
        _manager = manager;
    }

    public BehaviourState Update()
    {
    	if(!done) {
    		done  = true;
    		// if the loginsource is game center then replace it with the device credentials.
    		if(_manager.AccountInfo.LoginSource == UserAccount.LoginSources.game_center.ToString()) {
				_manager.AccountInfo.ResetAccountData();
                // Stored primary credentials are preferred; the device identifier, with a password
                // derived from it, is used only when none exist.
                var cred = _manager.GetPrimaryCredentials();
                if (cred != null) {
                    _manager.AccountInfo.SetGenericCredentialsForMobile(cred.AdHocID, 0, string.Empty,
                  		Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
                  		cred.AdHocPassword, Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                  		UserAccount.LoginSources.unknown, false);
                } else {
			 		_manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier, 0, string.Empty,
			     					             			Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
			     											Utilities.CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier), Utilities.GetClientPlatformIDForDigitPlatformAPI(),
			     					             			UserAccount.LoginSources.unknown, true);
                }
		 		_manager.AccountInfo.PushDeviceToken = (string)_manager.GetBlackboardInfoFromValues("DevicePushNotificationToken", null).Value;
    			_manager.SetBlackboardValue("load_force_reset_master_session_check", null, true);
    		}
            // ResetState leaves done set, so every later Update in this node's life returns
            // success.
            return BehaviourState.BTN_FAILURE;
    	}
        return BehaviourState.BTN_SUCCESS;
    }

    public void ResetState() {
    }
}
