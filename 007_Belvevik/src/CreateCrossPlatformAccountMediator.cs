/*
 * Adds an email-and-password login to the current master account through
 * AccountsService.LinkAccount and turns the completion code into feedback on the create-account
 * screen. AddCrossPlatformAuthMethod subscribes the handlers right before sending the request, the
 * add-authentication handler unsubscribes itself after one response, and OnDestroy removes all
 * three subscriptions.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;
using UnityEngine;
using static Belvevik.Kotr.Events.Startup;

public class CreateCrossPlatformAccountMediator : BaseMediator
{
	#region Constants
	/// <summary>
	/// Login source given to LinkAccount as its third argument.
	/// </summary>
	private const string EMAIL_LOGIN_AUTHENTICATION_STRING = "login";
	#endregion
	
    #region Member Fields
    private CreateCrossPlatformAccount _ui;
    
    private bool _createAccount;
    #endregion
    #region Constructor
    public CreateCrossPlatformAccountMediator(CreateCrossPlatformAccount ui, bool createAccount)
    {
        _ui = ui;
        _createAccount = createAccount;
    }
    #endregion
    #region Override BaseMediator
    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleAddAuthenticationToMasterIdCompleted;
        Belvevik.Kotr.Events.Accounts.OnCreateMobileAccountComplete -= HandleEditorAccountCreated;
        Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted -= HandleMasterSessionCreated;
    }

    public void AddCrossPlatformAuthMethod(string username, string password, string languageCode)
    {
        // Unsubscribing first keeps one add-authentication handler attached however often this is
        // called.
        Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleAddAuthenticationToMasterIdCompleted;
        Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted += HandleAddAuthenticationToMasterIdCompleted;
        Belvevik.Kotr.Events.Accounts.OnCreateMobileAccountComplete += HandleEditorAccountCreated;
        Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted += HandleMasterSessionCreated;
        var aservice = (AccountsService) AccountsService;
        aservice.LinkAccount(username, password, EMAIL_LOGIN_AUTHENTICATION_STRING, languageCode);
    }

    private void HandleEditorAccountCreated(int code, string msg)
    {
    }

    private void HandleMasterSessionCreated(int code, string msg)
    {
    }

    private void HandleAddAuthenticationToMasterIdCompleted(int code, string msg)
    {
        // Detached on the first response, so each request produces one result on the screen.
        Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleAddAuthenticationToMasterIdCompleted;
        if (code != 200)
        {
            // Codes 13 and 17 map to the username-in-use and invalid-email conditions, which the
            // screen treats as recoverable; any other non-200 code is fatal.
            if (code == 13)
            {
                _ui.NotifyRecoverableError(CreateCrossPlatformAccount.RecoverableErrorConditions.USERNAME_IN_USE);
            }
            else if (code == 17)
            {
                _ui.NotifyRecoverableError(CreateCrossPlatformAccount.RecoverableErrorConditions.INVALID_EMAIL);
            }
            else
            {
                _ui.NotifyFatalError(code, msg, DownloadIssueType.link_account_failed);
            }
        }
        else
        {
            _ui.NotifySuccess();
        }
    }
    #endregion
}
