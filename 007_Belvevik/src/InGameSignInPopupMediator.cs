/*
 * Connects InGameSignInPopup to the accounts service. Each request removes and re-adds a handler
 * on an Accounts event, then calls the service. The handler removes itself before turning the
 * result code into a call on the popup. Code 200 is success; other codes become failures or
 * recoverable errors.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Events;

public class InGameSignInPopupMediator : BaseMediator
{
	protected InGameSignInPopup _ui;

	public InGameSignInPopupMediator(InGameSignInPopup ui)
	{
		_ui = ui;
		RegisterEvents();
	}

	public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

	public override void OnDestroy()
    {
		base.OnDestroy();
    }

	/// <summary>
	/// In the getter, the first AccountsService is the inherited member and the second is the type.
	/// The as-cast yields null if the member holds another type.
	/// </summary>
	private AccountsService AccService
    {
        get
        {
            return AccountsService as AccountsService;
        }
    }

	public void RequestLatestAuthMethods()
	{
		Accounts.OnGetAuthenticationMethodsCompleted -= HandleGetAuthenticationMethodsCompleted;
		Accounts.OnGetAuthenticationMethodsCompleted += HandleGetAuthenticationMethodsCompleted;
		// The result arrives at HandleGetAuthenticationMethodsCompleted.
		AccService.GetAuthenticationMethodsForAccount();
	}

	private void HandleGetAuthenticationMethodsCompleted (int code, string msg)
	{
		Accounts.OnGetAuthenticationMethodsCompleted -= HandleGetAuthenticationMethodsCompleted;
		
		if (code != 200)
		{
			_ui.NotifyGetAuthMethodsFailure(code, msg);
			return;
		}
		
		_ui.NotifyGetAuthMethodsSuccess(AccService.GetUserAccount().IsSecuredCrossPlatform);
	}
	
	public void AddCrossPlatformAuthMethod(string username, string password, string languageCode)
	{
		Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleAddAuthenticationToMasterIdCompleted;
		Accounts.OnAddAuthenticationToMasterIdCompleted += HandleAddAuthenticationToMasterIdCompleted;
		// Passes "login" as the source, unlike the Google flow, which passes its own source name.
		AccService.LinkAccount(username, password, "login", languageCode);
	}
	
	private void HandleAddAuthenticationToMasterIdCompleted (int code, string msg)
	{
		Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleAddAuthenticationToMasterIdCompleted;
		
		// Failure codes are matched against four platform errors the popup shows in place; any
		// other code closes it through NotifyFatalError.
		if (code != 200)
		{
			if(code == (int)ServerErrorEnums.Platform.DUPLICATE_ACCOUNT)
			{
				_ui.NotifyRecoverableError(InGameSignInPopup.RecoverableErrorConditions.USERNAME_IN_USE);
			}
			else if(code == (int)ServerErrorEnums.Platform.USER_INACTIVE)
			{
				_ui.NotifyRecoverableError(InGameSignInPopup.RecoverableErrorConditions.ACCOUNT_BANNED);
			}
			else if(code == (int)ServerErrorEnums.Platform.VALUE_ERROR)
			{
				_ui.NotifyRecoverableError(InGameSignInPopup.RecoverableErrorConditions.INVALID_DATA);
			}
			else if(code == (int)ServerErrorEnums.Platform.INVALID_EMAIL)
			{
				_ui.NotifyRecoverableError(InGameSignInPopup.RecoverableErrorConditions.INVALID_EMAIL);
			}
			else
			{
				_ui.NotifyFatalError(code, msg);
			}
			return;
		}

		_ui.NotifySuccess();
	}
}
