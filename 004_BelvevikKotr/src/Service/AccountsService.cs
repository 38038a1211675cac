/*
 * Drives account and session requests against the accounts server and keeps the resulting ids on a
 * user account. Each request is dispatched as an event on a private EventBus, whose commands are
 * bound to one server URL by OverrideUrl. Responses come back through handlers mapped on
 * KotrContext.Instance. Those handlers copy the returned fields into whichever account, live or
 * dummy, the update behaviour selects. They then raise an Events.Accounts trigger, with 200 and an
 * empty message on success or with the first error's code and message. Later requests read ids
 * that earlier responses wrote, so callers must order the steps: master session, then master id,
 * then instance accounts, then instance session.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Service
{
	public class AccountsService : BaseService, IAccountsService
	{
		private AccountsResponseHandler _onLogin;
		private AccountsResponseHandler _onRegister;

		/// <summary>
		/// Replaced on every OverrideUrl call, so commands bound to a previous URL go away along
		/// with the old bus.
		/// </summary>
		private EventBus _eventBus;
		private RequestDetails _requestParams;
		/// <summary>
		/// Defaults to the live account, so responses update UserAccount until SetUpdateBehaviour
		/// picks the dummy account.
		/// </summary>
		private AccountsServiceUpdateBehaviour _updateBehaviour = AccountsServiceUpdateBehaviour.LocalAccount;

		/// <summary>
		/// Both accounts exist before OverrideUrl maps the response handlers, so a handler never
		/// finds a null account to update.
		/// </summary>
		public AccountsService (Context.KotrContext context) : base (context)
		{
			ClearHandlers ();
			UserAccount = new UserAccount ();
			DummyUserAccount = new UserAccount ();
			_requestParams = new RequestDetails ();
			OverrideUrl (context.AccountsServerAddress);
		}
		private UserAccount UserAccount { get; set; }
		private UserAccount DummyUserAccount { get; set; }

		/// <summary>
		/// Each response handler is unmapped and then mapped again, so this method can run from the
		/// constructor and again later without depending on whether the handler was already mapped.
		/// Then every request type gets a command on a fresh bus that targets the given URL.
		/// </summary>
		public void OverrideUrl (string url)
		{
			_eventBus = new EventBus ();
			KotrContext.Instance.UnmapHandler (EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, OnCreateMasterSessionExResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_MASTER_ID_RESPONSE, OnGetMasterIDResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, OnGetInstanceAccounts);
			KotrContext.Instance.UnmapHandler (EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, OnCreateInstanceSessionResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, OnCreateMobileAccountResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.TRACK_SESSION_RESPONSE, OnTrackSessionResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, OnAddAuthenticationToMasterEventResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.REMOVE_AUTHENTICATION_METHOD_RESPONSE, OnRemoveAuthenticationMethodResponse);
			KotrContext.Instance.UnmapHandler (EventTypes.GET_AUTHENTICATION_METHODS_RESPONSE, OnGetAuthenticationMethodsResponse);
			
			KotrContext.Instance.MapHandler (EventTypes.CREATE_MOBILE_MASTER_SESSION_RESPONSE, OnCreateMasterSessionExResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_MASTER_ID_RESPONSE, OnGetMasterIDResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_INSTANCE_ACCOUNT_RESPONSE, OnGetInstanceAccounts);
			KotrContext.Instance.MapHandler (EventTypes.CREATE_INSTANCE_SESSION_RESPONSE, OnCreateInstanceSessionResponse);
			KotrContext.Instance.MapHandler (EventTypes.CREATE_MOBILE_ACCOUNTS_RESPONSE, OnCreateMobileAccountResponse);
			KotrContext.Instance.MapHandler (EventTypes.TRACK_SESSION_RESPONSE, OnTrackSessionResponse);
			KotrContext.Instance.MapHandler (EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE, OnAddAuthenticationToMasterEventResponse);
			KotrContext.Instance.MapHandler (EventTypes.REMOVE_AUTHENTICATION_METHOD_RESPONSE, OnRemoveAuthenticationMethodResponse);
			KotrContext.Instance.MapHandler (EventTypes.GET_AUTHENTICATION_METHODS_RESPONSE, OnGetAuthenticationMethodsResponse);

			// Each command gets its own BaseNetContext, built from the shared request maker, the
			// given URL and the client version, plus the platform API key.
			_eventBus.MapCommand (
				EventTypes.CREATE_INSTANCE_SESSION_REQUEST,
				new CreateInstanceSessionCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.GET_MASTER_ID_REQUEST,
				new GetMasterIDCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.GET_INSTANCE_ACCOUNT_REQUEST, 
				new GetInstanceAccountsCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));

			_eventBus.MapCommand (
				EventTypes.CHANGE_NAME_REQUEST,
				new ChangeNameCommand (
					new BaseCommand.BaseNetContext (
						KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));

			_eventBus.MapCommand (
				EventTypes.TOS_ACCEPT_REQUEST,
				new TOSAcceptCommand (
					new BaseCommand.BaseNetContext (
						KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));

			_eventBus.MapCommand (
				EventTypes.CREATE_MOBILE_ACCOUNTS_REQUEST,
				new CreateMobileAccountsCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.CREATE_MOBILE_MASTER_SESSION_REQUEST,
				new CreateMasterSessionExCommand (
					new BaseCommand.BaseNetContext (
						KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
						KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.TRACK_SESSION_REQUEST,
				new SessionTrackerCommand (
					new BaseCommand.BaseNetContext (
						KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
						KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST,
				new AddAuthenticationMethodToMasterAccountCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.REMOVE_AUTHENTICATION_METHOD_REQUEST,
				new RemoveAuthenticationMethodCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
    					KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
			
			_eventBus.MapCommand (
				EventTypes.GET_AUTHENTICATION_METHODS_REQUEST,
				new GetAuthenticationMethodsCommand (
					new BaseCommand.BaseNetContext (
					    KotrContext.Instance.RequestMaker,
						url,
						KotrContext.Instance.ClientVersion),
					KotrContext.Instance.PlatformApiKey));
		}

		public void ClearHandlers ()
		{
			_onLogin = null;
			_onRegister = null;
		}

		public UserAccount GetUserAccount()
		{
			return UserAccount;
		}

		public UserAccount GetDummyAccount()
		{
			return DummyUserAccount;
		}

		public void SetUpdateBehaviour(AccountsServiceUpdateBehaviour newBehaviour)
		{
			_updateBehaviour = newBehaviour;
		}

		/// <summary>
		/// Every request builder that sends account state, and every response handler that stores
		/// state, goes through here. Switching the behaviour therefore redirects a whole login or
		/// registration flow to the dummy account.
		/// </summary>
		private UserAccount GetAccountToUpdate()
		{
			return _updateBehaviour == AccountsServiceUpdateBehaviour.LocalAccount ? UserAccount : DummyUserAccount;
		}

		/// <summary>
		/// Reads the live UserAccount whatever the update behaviour is. It sends nothing unless
		/// both the master and game session ids are non-empty.
		/// </summary>
		public void TrackSession() {
			if (!string.IsNullOrEmpty (UserAccount.MasterSessionId) && !string.IsNullOrEmpty (UserAccount.GameSessionId)) {
				_eventBus.Dispatch (
					new TrackSessionEvent (UserAccount.MasterSessionId, UserAccount.GameSessionId));
			}
		}

		public void CreateMasterSessionEx () {
			UserAccount account = GetAccountToUpdate ();
			
			_requestParams.handlerToTriggerOnCompletionOrError = _onLogin;
			
			_eventBus.Dispatch (
				new CreateMasterSessionExEvent (account));
		}
		
		/// <summary>
		/// Needs a MasterSessionId already on the selected account, which the master session
		/// response fills in.
		/// </summary>
		public void GetMasterIdFromMasterSession () {
			UserAccount account = GetAccountToUpdate ();
			
			_eventBus.Dispatch (
				new GetMasterIDEvent (
					account.MasterSessionId));
		}
		
		/// <summary>
		/// Sends MasterId and MasterSessionId, so both earlier steps must have completed for the
		/// selected account.
		/// </summary>
		public void GetInstanceAccountsFromMasterId () {
			UserAccount account = GetAccountToUpdate ();
			
			_eventBus.Dispatch (
				new GetInstanceAccountsEvent (
					account.MasterId,
					account.MasterSessionId));
		}
		
		/// <summary>
		/// InstanceAccountId comes from the instance accounts response or the mobile account
		/// creation response. The push device token is passed along as stored.
		/// </summary>
		public void CreateInstanceSession () {
			UserAccount account = GetAccountToUpdate ();
			
			_eventBus.Dispatch (
				new CreateInstanceSessionEvent (
					account.InstanceAccountId,
					account.MasterSessionId,
					account.PushDeviceToken));
		}
		
		public void CreateNewAccount () {
			UserAccount account = GetAccountToUpdate ();
			
			_eventBus.Dispatch (
				new CreateMobileAccountsEvent (account));
		}

		public void GetAuthenticationMethodsForAccount()
		{
			UserAccount account = GetAccountToUpdate ();

			_eventBus.Dispatch(
				new GetAuthenticationMethodsEvent(account));
		}

		/// <summary>
		/// Resets only the live account; the dummy account is untouched.
		/// </summary>
		public void ResetAccountDetails()
		{
			UserAccount.ResetAccountData();
		}

		public void ChangeName(string newName)
		{
			_eventBus.Dispatch (
				new ChangeNameRequest (newName));
		}
		
		public void AcceptTOS()
		{
			_eventBus.Dispatch (
				new TOSAcceptRequest ());
		}

		/// <summary>
		/// Uses the live account's session and master ids directly, not GetAccountToUpdate, and
		/// sends null as the third argument.
		/// </summary>
		public void LinkAccount (string username, string password, string source, string clientLanguage)
		{
			_eventBus.Dispatch (new AddAuthenticationMethodToMasterAccountEvent (
				UserAccount.MasterSessionId,
				UserAccount.MasterId,
				null,
				username,
				password,
				source,
				clientLanguage));
		}
		
		private void OnTrackSessionResponse(Event evt) {
		}

		/// <summary>
		/// The live account becomes the same object the dummy held, and the dummy starts over as a
		/// new empty account.
		/// </summary>
		public void MoveDummyAccountToLiveAccount()
		{
			UserAccount = null;
			UserAccount = DummyUserAccount;
			DummyUserAccount = new UserAccount ();
		}

		/// <summary>
		/// The reverse swap: the dummy now refers to the former live account, and live starts over
		/// empty.
		/// </summary>
		public void MoveLiveAccountToDummyAccount()
		{
			DummyUserAccount = null;
			DummyUserAccount = UserAccount;
			UserAccount = new UserAccount ();
		}

		/// <summary>
		/// When no username is given, ExtraUserName is used with every colon removed, e.g. "ab:cd"
		/// becomes "abcd". If that comes out empty, the account's EMail is used instead, stripped
		/// the same way.
		/// </summary>
		public void RemoveAuthenticationMethod(string methodToRemove, string username = null)
		{
			UserAccount account = GetAccountToUpdate ();
			if (string.IsNullOrEmpty (username)) {
				username = account.ExtraUserName.Replace(":", "");
				if (string.IsNullOrEmpty(username)) {
					username = account.EMail.Replace(":", "");
				}
			}
			
			_eventBus.Dispatch (new RemoveAuthenticationMethodEvent (
				account.MasterId,
				methodToRemove,
				username,
				account.MasterSessionId));
		}

		/// <summary>
		/// On success this writes the ids and user name to the selected account. Ad hoc credentials
		/// become ExtraUserName and Password only if no extra user name is set yet and the response
		/// carries an AdHocId, so an existing login is not overwritten. AdHocId and AdHocPassword
		/// are always copied.
		/// </summary>
		private void OnCreateMobileAccountResponse (Event evt)
		{
			CreateMobileAccountsResponseEvent response = (CreateMobileAccountsResponseEvent)evt;
			if (!response.Error) {

				UserAccount account = GetAccountToUpdate ();

				account.MasterId = response.ResponseDetails.MasterId;
				account.InstanceAccountId = response.ResponseDetails.InstanceAccountId;
				account.InstanceId = response.ResponseDetails.InstanceId;
				account.UserName = response.ResponseDetails.UserName;

				if (string.IsNullOrEmpty (account.ExtraUserName) && !string.IsNullOrEmpty (response.ResponseDetails.AdHocId)) {
					account.ExtraUserName = response.ResponseDetails.AdHocId;
					account.Password = response.ResponseDetails.AdHocPassword;
				}

				account.AdHocId = response.ResponseDetails.AdHocId;
				account.AdHocPassword = response.ResponseDetails.AdHocPassword;

				Events.Accounts.TriggerOnCreateMobileAccountComplete(200, string.Empty);
			} else {
				Events.Accounts.TriggerOnCreateMobileAccountComplete(response.FirstError.Code, response.FirstError.Message);
			}
		}

		/// <summary>
		/// Stores the master session id, master id, user name, tracking id and ad hoc credentials.
		/// GetMasterIdFromMasterSession and GetInstanceAccountsFromMasterId read some of these
		/// later.
		/// </summary>
		private void OnCreateMasterSessionExResponse (Event evt)
		{
			CreateMasterSessionExResponseEvent response = (CreateMasterSessionExResponseEvent)evt;
			if (!response.Error) {
				
				UserAccount account = GetAccountToUpdate ();

				account.MasterSessionId = response.AccountInfo.MasterSessionId;
				account.MasterId = response.AccountInfo.MasterId;
				account.UserName = response.AccountInfo.UserName;
				account.AquisitionPartnerTrackingID = response.AccountInfo.AquisitionPartnerTrackingID;
				account.AdHocId = response.AccountInfo.AdHocId;
				account.AdHocPassword = response.AccountInfo.AdHocPassword;

				Events.Accounts.TriggerOnCreateMasterSessionExRequestCompleted(200, string.Empty);
			} else {
				Events.Accounts.TriggerOnCreateMasterSessionExRequestCompleted(response.FirstError.Code, response.FirstError.Message);
			}
		}

		/// <summary>
		/// Only MasterId changes here; the session id stays as the master session step left it.
		/// </summary>
		private void OnGetMasterIDResponse (Event evt)
		{
			GetMasterIDResponseEvent response = (GetMasterIDResponseEvent)evt;
			if (!response.Error) {
				
				UserAccount account = GetAccountToUpdate ();

				account.MasterId = response.MasterID;

				Events.Accounts.TriggerOnGetMasterIdRequestCompleted(200, string.Empty);
			} else {
				Events.Accounts.TriggerOnGetMasterIdRequestCompleted(response.FirstError.Code, response.FirstError.Message);
			}
		}

		/// <summary>
		/// Fills in the user name, instance id and instance account id that CreateInstanceSession
		/// sends next.
		/// </summary>
		private void OnGetInstanceAccounts (Event evt)
		{
			GetInstanceAccountsResponseEvent response = (GetInstanceAccountsResponseEvent)evt;
			if (!response.Error) {
				
				UserAccount account = GetAccountToUpdate ();

				account.UserName = response.AccountName;
				account.InstanceId = response.InstanceId;
				account.InstanceAccountId = response.InstanceAccountId;

				Events.Accounts.TriggerOnGetInstanceAccountsRequestCompleted(200, string.Empty);
			} else {
				Events.Accounts.TriggerOnGetInstanceAccountsRequestCompleted(response.FirstError.Code, response.FirstError.Message);
			}
		}
		
		/// <summary>
		/// Stores the game session id, which TrackSession needs together with the master session
		/// id, and the terms-of-service URLs.
		/// </summary>
		private void OnCreateInstanceSessionResponse (Event evt)
		{
			CreateInstanceSessionResponseEvent response = (CreateInstanceSessionResponseEvent)evt;
			if (!response.Error) {
				
				UserAccount account = GetAccountToUpdate ();

				account.GameSessionId = response.GameSessionId;
				account.TOSUrls = response.TOSUrls;

				Events.Accounts.TriggerOnCreateInstanceSessionCompleted(200, string.Empty);
			} else {
				Events.Accounts.TriggerOnCreateInstanceSessionCompleted(response.FirstError.Code, response.FirstError.Message);
			}
		}
		
		/// <summary>
		/// Only reports the outcome; no account field changes here.
		/// </summary>
		private void OnAddAuthenticationToMasterEventResponse (Event evt)
		{
			AddAuthenticationMethodToMasterAccountResponseEvent response = (AddAuthenticationMethodToMasterAccountResponseEvent)evt;
			if (response.Error) {
				Events.Accounts.TriggerOnAddAuthenticationToMasterIdCompleted(
					response.FirstError.Code,
					response.FirstError.Message);
			} else {
				Events.Accounts.TriggerOnAddAuthenticationToMasterIdCompleted(200, string.Empty);
			}
		}

		/// <summary>
		/// Only reports the outcome; the account's stored authentication methods are not updated.
		/// </summary>
		private void OnRemoveAuthenticationMethodResponse (Event evt)
		{
			RemoveAuthenticationMethodResponseEvent response = (RemoveAuthenticationMethodResponseEvent)evt;
			if (response.Error) {
				Events.Accounts.TriggerOnRemoveAuthenticationMethodCompleted(
					response.FirstError.Code,
					response.FirstError.Message);
			} else {
				Events.Accounts.TriggerOnRemoveAuthenticationMethodCompleted(200, string.Empty);
			}
		}
		
		/// <summary>
		/// On success the returned methods are stored on the selected account before listeners are
		/// told, so they can read them at once.
		/// </summary>
		private void OnGetAuthenticationMethodsResponse (Event evt)
		{
			GetAuthenticationMethodsResponseEvent response = (GetAuthenticationMethodsResponseEvent)evt;
			if (response.Error) {
				Events.Accounts.TriggerOnGetAuthenticationMethodsCompleted(
					response.FirstError.Code,
					response.FirstError.Message);
			} else {
				UserAccount account = GetAccountToUpdate ();
				account.SetAuthenticationMethods(response.AuthenticationMethods);
				Events.Accounts.TriggerOnGetAuthenticationMethodsCompleted(200, string.Empty);
			}
		}
		
		/// <summary>
		/// Chooses which account GetAccountToUpdate returns: LocalAccount selects UserAccount, and
		/// DummyAccount selects DummyUserAccount.
		/// </summary>
		public enum AccountsServiceUpdateBehaviour
		{
			LocalAccount,
			DummyAccount
		}
		
		private class RequestDetails
		{
			public AccountsResponseHandler handlerToTriggerOnCompletionOrError = null;
		}
	}
}
