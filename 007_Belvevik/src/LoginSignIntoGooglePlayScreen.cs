using UnityEngine;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Service;
using static Belvevik.Kotr.Events.Startup;

/// <summary>
/// Class LoginSignIntoGooglePlayScreen.
/// </summary>
public class LoginSignIntoGooglePlayScreen : MediatedUi, IUIManaged 
{
	/// <summary>
	/// The behaviour tree manager
	/// </summary>
	private DynamicLoadingNGUIMediator _behaviourTreeManager;

	/// <summary>
	/// The state manager
	/// </summary>
	private IUIStateManager _stateManager;
    
	/// <summary>
	/// Awokens this instance.
	/// </summary>
	protected override void Awoken()
	{
	}
	
	/// <summary>
	/// Closes this instance.
	/// </summary>
	public void Close()
	{
		(_mediator as LoginSignIntoGooglePlayScreenMediator).ResetDummyAccount();
		// The dummy account is reset before hiding, on every exit path including errors.
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Gets the credentials item from social identifier.
	/// </summary>
	/// <returns>The credentials item from social identifier.</returns>
	/// <param name="socialId">Social identifier.</param>
	public DynamicLoadingNGUIMediator.AdHocCredentialsItem GetCredentialsItemFromSocialId(string socialId)
	{
		// Passes straight through to the behaviour tree mediator.
		return _behaviourTreeManager.GetCredentialsItemFromSocialId(socialId);
	}
	
	/// <summary>
	/// Stores the ad hoc credentials as non default.
	/// </summary>
	/// <param name="socialId">Social identifier.</param>
	/// <param name="adHocId">Ad hoc identifier.</param>
	/// <param name="adHocPassword">Ad hoc password.</param>
	public void StoreAdHocCredentialsAsNonDefault(string socialId, string adHocId, string adHocPassword)
	{
		//Persist the Ad Hoc Credentials in PlayerPrefs
		_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
	}
	
 	/// <summary>
	/// Notifies the error.
	/// </summary>
	/// <param name="code">Code.</param>
	/// <param name="msg">Message.</param>
	/// <param name="errorType">Error type.</param>
	public void NotifyError(int code, string msg, DownloadIssueType errorType)
	{
		// The error details are written before load_error_occured so the tree sees the full error
		// once the flag is set.
		_behaviourTreeManager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
		_behaviourTreeManager.SetBlackboardValue("load_error_type", null, errorType);
		_behaviourTreeManager.SetBlackboardValue("load_error_subtype", null, code);
		_behaviourTreeManager.SetBlackboardValue("load_error_message", null, msg);
		_behaviourTreeManager.SetBlackboardValue("load_error_occured", null, true);

		Close();
	}

	/// <summary>
	/// Continues the existing account.
	/// </summary>
	public void ContinueExistingAccount()
	{
		(_mediator as LoginSignIntoGooglePlayScreenMediator).MoveDummyAccountToLiveAccount();
		// Account selection and both interactive phases are marked finished, and an existing
		// master session is expected because the Google account's game is kept.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, true);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		// When no stored credential matches the Google user id, the default stays as it was and
		// nothing is saved.
		DynamicLoadingNGUIMediator.AdHocCredentialsItem adHocCredential = _behaviourTreeManager.GetCredentialsItemFromSocialId(Social.localUser.id);
        
		if (adHocCredential != null)
		{
			_behaviourTreeManager.SetCredentialsItemAsDefault(adHocCredential);
		
			//Persist the Ad Hoc Credentials in PlayerPrefs
			_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
		}
        
       // Close runs whether or not a credential was found.
       Close();
	}
	
	/// <summary>
	/// Starts the new game.
	/// </summary>
	public void StartNewGame()
	{
		(_mediator as LoginSignIntoGooglePlayScreenMediator).MoveDummyAccountToLiveAccount();
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		// False because a new game has no master session to load.
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, false);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		Close();
	}

	/// <summary>
	/// Initializes from cache.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void InitUIFromCache(params object[] args)
	{
		// Fields are reassigned on each reuse; args[0] must be the DynamicLoadingNGUIMediator.
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_behaviourTreeManager = (DynamicLoadingNGUIMediator)args[0];
		
		if (_mediator == null)
		{
			// The mediator is created once and kept until ReturnUIToCache removes it.
			_mediator = new LoginSignIntoGooglePlayScreenMediator(this);
		}
	}

	/// <summary>
	/// Shows the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void ShowUI(OnAnimationCompleted callback)
	{

	}
	
	/// <summary>
	/// Hides the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void HideUI(OnAnimationCompleted callback)
	{

	}

	/// <summary>
	/// Returns the user interface to cache.
	/// </summary>
	public void ReturnUIToCache()
	{
		// Removing the mediator makes the next InitUIFromCache create a new one.
		RemoveMediator();
	}
}
