/*
 * Removes the android authentication method from the account as a retryable network step; the
 * request and event wiring are driven by RetryableNetworkNode. The completion event decides the
 * outcome. Status 200 clears the old-device-id flag and saves the ad hoc credentials to player
 * prefs. Any other status records a load error.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class UnlinkDeviceIdBehaviourTreeNode : RetryableNetworkNode
	{
		public UnlinkDeviceIdBehaviourTreeNode( DynamicLoadingNGUIMediator manager ) : base ( manager )
		{
		}

		protected override void RegisterChildEvents()
		{
			// Removing before adding keeps exactly one handler attached even if registration runs
			// more than once. A new delegate on the same method and target compares equal to the
			// attached one.
			Events.Accounts.OnRemoveAuthenticationMethodCompleted -= new Events.Accounts.SimpleAuthEvent(HandleChildCallback);
			Events.Accounts.OnRemoveAuthenticationMethodCompleted += new Events.Accounts.SimpleAuthEvent(HandleChildCallback);
		}

		protected override void UnregisterChildEvents()
		{
			Events.Accounts.OnRemoveAuthenticationMethodCompleted -= new Events.Accounts.SimpleAuthEvent(HandleChildCallback);
		}

		protected override void MakeRequest()
		{
			string auth_type  = "android";
			_manager.GetAccountsService().RemoveAuthenticationMethod( auth_type );
		}

		protected override void HandleChildCallback( int code, string msg )
		{
			// Only status 200 counts as success; every other code starts as a retryable failure.
			_state = (code == 200) ? InnerState.completed_ok : InnerState.completed_failed;
			Code = code;
			Message = msg;

			if ( code != 200 )
			{
				_manager.SetBlackboardValue( "load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION );
				_manager.SetBlackboardValue( "load_error_type", null, Events.Startup.DownloadIssueType.unlink_device_id_failed ); 
				_manager.SetBlackboardValue( "load_error_subtype", null, Code ); 
				_manager.SetBlackboardValue( "load_error_message", null, Message ); 

				// Code 12 is made non-retryable, and every other failure code stays
				// completed_failed.
				if( Code == 12 )
				{
					_state = InnerState.completed_failed_dont_retry;
				}
			}
			else
			{
				_manager.SetBlackboardValue( "load_old_device_id_used", null, false );
				_manager.SaveAdHocCredentialsToPlayerPrefs();
			}

			// Detaches after either outcome, so a later event cannot overwrite the settled state.
			UnregisterEvents();
		}
	}
}
