using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;

/// <summary>
/// Class PostSigninWarningPopupMediator.
/// </summary>
public class PostSigninWarningPopupMediator : BaseMediator 
{
    /// <summary>
    /// Called when [destroy].
    /// </summary>
    public override void OnDestroy()
	{
		// The handler is unsubscribed before base teardown so the accounts event holds no
		// reference to this mediator after it is destroyed.
		Accounts.OnRemoveAuthenticationMethodCompleted -= HandleOnRemoveAuthenticationMethodCompleted;
        base.OnDestroy();
    }
	
    /// <summary>
    /// Uses the new account.
    /// </summary>
    public void UseNewAccount()
	{
		(AccountsService as AccountsService).MoveDummyAccountToLiveAccount();
	}
	
	/// <summary>
	/// Handles the on remove authentication method completed.
	/// </summary>
	/// <param name="code"></param>
	/// <param name="msg"></param>
	private void HandleOnRemoveAuthenticationMethodCompleted(int code, string msg)
	{
	}

	/// <summary>
	/// Clears the new account.
	/// </summary>
	public void ClearNewAccount()
	{
		(AccountsService as AccountsService).GetDummyAccount().ResetAccountData();
		
		//Sign out of Google which was signed in whilst creating the dummy account
		if (Social.localUser.authenticated == true)
		{
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
		}
	}
}
