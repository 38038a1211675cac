/*
 * Drives the loading and login screen. A behaviour tree is built once in the constructor and
 * ticked from PeriodicUpdate. It reads and writes a string-keyed blackboard that this mediator
 * owns, and the mediator turns the tree's requested UI state and progress into calls on the
 * DynamicLoadingNGUI view. Ticking starts only after HandleAssetInitRequest has loaded the
 * endpoint config and started network services, so that call must come first. Error reports,
 * button flags and sign-out results reach the tree by writing blackboard keys. A list of ad hoc
 * credentials is loaded from user preferences at construction, edited through public helpers and
 * written back only by SaveAdHocCredentialsToPlayerPrefs.
 */
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Context;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.Mediators
{
	/// <summary>
	/// Implements IBehaviourTreeManager, and most nodes built in CreateTree receive this instance
	/// so they can call back into its blackboard, UI-state, progress and credential methods.
	/// </summary>
	public class DynamicLoadingNGUIMediator : BaseMediator, IBehaviourTreeManager
	{
		#region constants
		/// <summary>
		/// Blackboard key names shared with the tree nodes. All but ERROR_AREA_KEY, ERROR_TYPE_KEY,
		/// CLOUD_AVAILABLE_KEY and ACCOUNT_SECURED_CROSSPLATFORM_KEY get a default entry in the
		/// constructor. The error pair is created on first write by NotifyError or the unlink
		/// handler, and reading a key that was never written returns null.
		/// </summary>
		public const string ERROR_OCCURED_KEY = "load_error_occured";
		public const string ERROR_AREA_KEY = "load_error_area";
		public const string ERROR_TYPE_KEY = "load_error_type";
		public const string LANGUAGE_SELECTED_KEY = "load_language_selected";
		public const string SOCIAL_LOGIN_STARTED_KEY = "load_social_started";
		public const string SOCIAL_START_TIME_KEY = "load_social_start_time";
		public const string SOCIAL_LOGIN_COMPLETE_KEY = "load_social_completed";
		public const string SOCIAL_LOGIN_SUCCESSFUL_KEY = "load_social_successful";
		public const string ASSET_MANAGER_DONE_KEY = "load_asset_manager_done";
		public const string ACCOUNT_SELECTED_KEY = "load_account_selected";
		public const string CLOUD_HAS_ACCOUNT_DATA_KEY = "load_cloud_has_account_data";
		public const string CLOUD_AVAILABLE_KEY = "load_cloud_available";
		public const string CLOUD_FINISHED_KEY = "load_cloud_finished";
		public const string IS_EXISTING_ACCOUNT_KEY = "load_is_existing_account";
		public const string WEB_SESSION_ID_COMPLETED_KEY = "web_session_id_complete";
		public const string WEB_SESSION_ID_VALUE_KEY = "web_session_id_value";
		public const string ERROR_SUBTYPE_KEY = "load_error_subtype";
		public const string ERROR_MESSAGE_KEY = "load_error_message";
		public const string INTERACTIVE_STAGE_DONE_KEY = "load_interactive_done";
		public const string SKIP_INTERACTIVE_STAGE_KEY = "skip_interactive_stage";
		public const string HAS_MASTER_SESSION_KEY = "load_has_master_session";
		public const string PRE_INTERACTIVE_DONE_KEY = "load_pre_interactive_done";
		public const string READY_FOR_GAME_SERVER_LOGIN_KEY = "load_ready_for_game_server_login";
		public const string MANUAL_EMAIL_KEY = "load_manual_email_key";
		public const string MANUAL_PASSWORD_KEY = "load_manual_password_key";
		public const string MANUAL_USERNAME_KEY = "load_manual_username_key";
		public const string FORCE_RESET_MASTER_SESSION_CHECK = "load_force_reset_master_session_check";
		public const string FORCE_RESET_MASTER_ID_CHECK = "load_force_reset_master_id_check";
		public const string FORCE_RESET_INSTANCE_ACCOUNT_CHECK = "load_force_reset_instance_account_check";
		public const string TOS_ACCEPT_REQUIRED = "load_tos_accept_required";
		public const string FORCE_RESET_ACCOUNT_DETECTION = "load_force_reset_account_detection";
		public const string CLEAR_GOOGLE_TOKEN = "load_clear_google_token";
		public const string GOOGLE_TOKEN_CLEARED = "load_google_token_cleared";
		public const string OLD_DEVICE_ID_USED = "load_old_device_id_used";
		public const string ACCOUNT_SECURED_CROSSPLATFORM_KEY = "account_secured_crossplatform";
		public const string PROCESS_SOCIAL_AUTHENTICATION_UPDATED_KEY = "process_social_authentication_updated";
		public const string SIGNOUT_ON_SCENE_LOAD_KEY = "signout_on_scene_load";
		public const string CONTINUE_BUTTON_CLICKED_KEY = "load_continue_clicked";
		public const string NEW_BUTTON_CLICKED_KEY = "load_new_clicked";
		public const string SIGNIN_CLICKED_KEY = "load_signin_clicked";
		public const string SAVE_CLICKED_KEY = "load_save_clicked";
		public const string SIGN_OUT_CLICKED_KEY = "load_sign_out_clicked";
		#endregion constants
		#region types
		/// <summary>
		/// Signature for listeners told when a removal requested with signOutAtLogin set to true
		/// has finished and the credentials have been cleared.
		/// </summary>
		public delegate void NotifyAutoSignoutCompleted();

		#endregion types
		#region fields
		/// <summary>
		/// Passed to the Android account-details node in the account detection stage.
		/// </summary>
		private const float SOCIAL_LOGIN_TIMEOUT = 20.0F;
		private const float NAID_FETCH_TIMEOUT = 15.0F;
		private DynamicLoadingNGUI _ui;
		private AssetBundleManager.AssetBundleManager _assetManager;
		private MetricsManager _metricsManager;
		private EndpointManager _endpointsManager;
		/// <summary>
		/// _signOutAtLogin and _signOutAtLoginName carry the arguments of
		/// RemoveAdhocCredentialsFromAccount over to its asynchronous completion handler.
		/// </summary>
		private bool _signOutAtLogin = false;
		private string _signOutAtLoginName = string.Empty;
		private NotifyAutoSignoutCompleted _notifyAutoSignoutCompleted;
		/// <summary>
		/// Starts at 1.0, so PeriodicUpdate pushes a progress value only once PercentageComplete
		/// holds something other than 1.
		/// </summary>
		private float _currentPercentageComplete = 1.0F;
		private float _newPercentageComplete;
		/// <summary>
		/// _progressStart and _progressAmmountToFill map the tree's 0..1 progress onto a slice of
		/// the bar; see PeriodicUpdate for the formula.
		/// </summary>
		private float _progressStart;
		private float _progressAmmountToFill = 1.0F;
		/// <summary>
		/// Target UI state written by SetTargetUIState and applied on the next tick.
		/// _forceUIStateChange is a one-shot flag that is cleared right after that apply.
		/// </summary>
		private DynamicLoadingNGUI.DynamicLoadingUIState _stateToGoTo;
		private bool _forceUIStateChange;

		//behaviour tree
		private IBehaviourTreeNode _rootNode;
		/// <summary>
		/// Set only inside the endpoint-load callback of HandleAssetInitRequest. Until then
		/// PeriodicUpdate neither ticks the tree nor touches the UI.
		/// </summary>
		private bool _evaluateTree;
		/// <summary>
		/// Each key maps to the head of a chain of entries linked through Next and told apart by
		/// AdditionalInfo. The constructor only creates heads with null AdditionalInfo.
		/// </summary>
		private Dictionary<string, LoginBlackboardInfo> _blackboard;

		//errors
		public enum LoadLoginErrorArea : int
		{
			/// <summary>
			/// Load/Login didn't have an error
			/// </summary>
			LLEA_NONE = 0,
			/// <summary>
			/// error occured at the version endpoints retrieval stage
			/// </summary>
			LLEA_VERSION = 1,
			/// <summary>
			/// error occured while downloading asset bundles
			/// </summary>
			LLEA_BUNDLES = 2,
			/// <summary>
			/// error occured while setup account detection
			/// </summary>
			LLEA_ACCOUNT_DETECTION = 3,
			/// <summary>
			/// error occured while logging in
			/// </summary>
			LLEA_LOGIN = 4,
			/// <summary>
			/// error occured while linking accounts
			/// </summary>
			LLEA_ACCOUNT_LINKING = 5
		}

		/// <summary>
		/// Holds the first reported error area. While it is not LLEA_NONE, NotifyError ignores
		/// later reports, and nothing in this class sets it back.
		/// </summary>
		private LoadLoginErrorArea _errorArea;
		/// <summary>
		/// One blackboard value plus the qualifier used to find it in a chain. AdditionalInfo can
		/// be set only at construction or by a subclass, while Value is freely writable.
		/// </summary>
		public class LoginBlackboardInfo
		{
			public IComparable AdditionalInfo { get; protected set; }
			public IComparable Value { get; set; }
			public LoginBlackboardInfo Next = null;

			public LoginBlackboardInfo(IComparable additionalInfo, IComparable value)
			{
				this.AdditionalInfo = additionalInfo;
				this.Value = value;
				this.Next = null;
			}
		}
		private DownloadIssueType _errorType;

		#endregion fields
		#region properties
		/// <summary>
		/// Removing the handler before adding it keeps each handler registered at most once, so
		/// subscribing twice still yields one call per notification.
		/// </summary>
		public event NotifyAutoSignoutCompleted NotifyAutoSignoutCompletedDelegate
		{
			add
			{
				_notifyAutoSignoutCompleted -= value;
				_notifyAutoSignoutCompleted += value;
			}
			remove
			{
				_notifyAutoSignoutCompleted -= value;
			}
		}

		/// <summary>
		/// The state that the current ui is in.
		/// </summary>
		public DynamicLoadingNGUI.DynamicLoadingUIState CurrentUIState { get; private set; }

		/// <summary>
		/// Read from AccountsService on every access rather than cached in this mediator.
		/// </summary>
		public UserAccount AccountInfo
		{
			get { return this.AccountsService.GetUserAccount(); }
		}

		/// <summary>
		/// Both this property and GetAccountsService need the base mediator's AccountsService to be
		/// the concrete AccountsService class, otherwise the cast throws InvalidCastException.
		/// </summary>
		public UserAccount DummyAccountInfo
		{
			get { return ((AccountsService)AccountsService).GetDummyAccount(); }
		}

		public AccountsService GetAccountsService()
		{
			return ((AccountsService)AccountsService);
		}

		#endregion properties
		#region constructor


		/// <summary>
		/// One remembered login: an ad hoc id and password, optionally tied to a cross-platform id
		/// and a social id. It is persisted as four strings per item.
		/// </summary>
		public class AdHocCredentialsItem
		{
			/// <summary>
			/// Android or Apple user ID
			/// </summary>
			public string CrossPlatformID { get; set; }

			/// <summary>
			/// Social ID for FB, Google, Spil accounts
			/// </summary>
			public string SocialID { get; set; }

			/// <summary>
			/// Adhoc Name/ID for adhoc user
			/// </summary>
			public string AdHocID { get; set; }

			/// <summary>
			/// Adhoc Password for adhoc user
			/// </summary>
			public string AdHocPassword { get; set; }

			public AdHocCredentialsItem(string crossPlatformId, string socialId, string adHocId, string adHocPassword)
			{
				this.CrossPlatformID = crossPlatformId;
				this.SocialID = socialId;
				this.AdHocID = adHocId;
				this.AdHocPassword = adHocPassword;
			}
		}


		/// <summary>
		/// Ordered credential list. The default-setting helpers put the primary item at index 0.
		/// </summary>
		private List<AdHocCredentialsItem> _adHocCredentials;
		/// <summary>
		/// -1 means no primary; otherwise it is an index into _adHocCredentials.
		/// </summary>
		private int _primaryAdhocCredentialIndex;

		/// <summary>
		/// Captures managers from ClientSingleton, builds the tree, seeds the blackboard and loads
		/// stored credentials. The tree is not ticked until HandleAssetInitRequest completes.
		/// </summary>
		public DynamicLoadingNGUIMediator(DynamicLoadingNGUI ui) : base()
		{
			_ui = ui;
			_assetManager = ClientSingleton.Instance.AssetBundleManager;
			_metricsManager = ClientSingleton.Instance.MetricsManager;

			Services.ClientConfig.GameConfig config = ClientSingleton.Instance.GameConfig;
			// Built from the local config's endpoint URL and version; its LoadConfig later
			// supplies the real server URLs.
			_endpointsManager = new EndpointManager(config.EndpointUrl, config.Version);

			_rootNode = CreateTree();

			// Every seeded key uses null AdditionalInfo, so each becomes a chain head that the
			// two-argument SetBlackboardValue overwrites in place.
			_blackboard = new Dictionary<string, LoginBlackboardInfo>();
			_blackboard.Add(ERROR_OCCURED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(LANGUAGE_SELECTED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SOCIAL_LOGIN_STARTED_KEY, new LoginBlackboardInfo(null, false));
			// Seeded as a boxed float, while ERROR_SUBTYPE_KEY below is a boxed int. The type
			// matters because Equals between a boxed float and a boxed int returns false even for
			// equal numbers.
			_blackboard.Add(SOCIAL_START_TIME_KEY, new LoginBlackboardInfo(null, 0f));
			_blackboard.Add(SOCIAL_LOGIN_COMPLETE_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SOCIAL_LOGIN_SUCCESSFUL_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(WEB_SESSION_ID_COMPLETED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(WEB_SESSION_ID_VALUE_KEY, new LoginBlackboardInfo(null, null));
			_blackboard.Add(ASSET_MANAGER_DONE_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(ACCOUNT_SELECTED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(CLOUD_FINISHED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(CLOUD_HAS_ACCOUNT_DATA_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(IS_EXISTING_ACCOUNT_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SKIP_INTERACTIVE_STAGE_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(CONTINUE_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(NEW_BUTTON_CLICKED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SIGN_OUT_CLICKED_KEY, new LoginBlackboardInfo(null, false));
			// Seeded as an int, matching the int code written by the unlink handler and the int
			// conditional that compares it with 12 in CreateTree.
			_blackboard.Add(ERROR_SUBTYPE_KEY, new LoginBlackboardInfo(null, 0));
			_blackboard.Add(ERROR_MESSAGE_KEY, new LoginBlackboardInfo(null, string.Empty));
			_blackboard.Add(INTERACTIVE_STAGE_DONE_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(HAS_MASTER_SESSION_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(PRE_INTERACTIVE_DONE_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(READY_FOR_GAME_SERVER_LOGIN_KEY, new LoginBlackboardInfo(null, false));

			_blackboard.Add(MANUAL_EMAIL_KEY, new LoginBlackboardInfo(null, string.Empty));
			_blackboard.Add(MANUAL_PASSWORD_KEY, new LoginBlackboardInfo(null, string.Empty));
			_blackboard.Add(MANUAL_USERNAME_KEY, new LoginBlackboardInfo(null, string.Empty));

			_blackboard.Add(FORCE_RESET_MASTER_SESSION_CHECK, new LoginBlackboardInfo(null, false));
			_blackboard.Add(FORCE_RESET_MASTER_ID_CHECK, new LoginBlackboardInfo(null, false));
			_blackboard.Add(FORCE_RESET_INSTANCE_ACCOUNT_CHECK, new LoginBlackboardInfo(null, false));
			_blackboard.Add(TOS_ACCEPT_REQUIRED, new LoginBlackboardInfo(null, false));
			_blackboard.Add(CLEAR_GOOGLE_TOKEN, new LoginBlackboardInfo(null, false));
			_blackboard.Add(GOOGLE_TOKEN_CLEARED, new LoginBlackboardInfo(null, false));

			_blackboard.Add(FORCE_RESET_ACCOUNT_DETECTION, new LoginBlackboardInfo(null, false));
			_blackboard.Add(OLD_DEVICE_ID_USED, new LoginBlackboardInfo(null, false));

			_blackboard.Add(SAVE_CLICKED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SIGNIN_CLICKED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(PROCESS_SOCIAL_AUTHENTICATION_UPDATED_KEY, new LoginBlackboardInfo(null, false));
			_blackboard.Add(SIGNOUT_ON_SCENE_LOAD_KEY, new LoginBlackboardInfo(null, false));
			// The only key added by literal name rather than by a constant.
			_blackboard.Add("DevicePushNotificationToken", new LoginBlackboardInfo(null, string.Empty));
			_adHocCredentials = new List<AdHocCredentialsItem>();
			// Stays -1 unless GetAdHocCredentialsFromPlayerPrefs finds stored items.
			_primaryAdhocCredentialIndex = -1;
			GetAdHocCredentialsFromPlayerPrefs();
		}
		#endregion

		#region AdHoc Credential Management

		/// <summary>
		/// Reads the flat string list and decodes it by the stored format version, which defaults
		/// to 1 when no version is saved. Version 1 holds three strings per item (social id, ad hoc
		/// id, password) and no cross-platform id; version 2 holds four. A list whose length is not
		/// a multiple of the record size is ignored entirely, leaving the credentials empty.
		/// </summary>
		private void GetAdHocCredentialsFromPlayerPrefs()
		{
			List<string> srcArray = UserPrefs.GetStringList("login_adhoc_credentials_store",false);
			int currVerion = UserPrefs.GetInt("login_adhoc_credentials_store_version", 1, false);
			if (currVerion == 1)
			{
				if (srcArray != null && srcArray.Count > 0 && srcArray.Count % 3 == 0)
				{
					int elementCount = srcArray.Count / 3;
					for (int loop = 0; loop < elementCount; loop++)
					{
						int index = loop * 3;
						string id = srcArray[index];
						// "$$$$" is the placeholder SaveAdHocCredentialsToPlayerPrefs writes for
						// an empty field. Here only the id fields are mapped back to empty; the ad
						// hoc id and password are used as stored.
						if (id.Equals("$$$$"))
						{
							id = string.Empty;
						}
						AdHocCredentialsItem aci = new AdHocCredentialsItem(string.Empty,id, srcArray[index + 1], srcArray[index + 2]);
						_adHocCredentials.Add(aci);
					}
				}
				// Version 1 stored no primary index, so the first item becomes primary whenever
				// any item was read. For example, six stored strings give two items and index 0,
				// while an empty list gives -1.
				_primaryAdhocCredentialIndex = (_adHocCredentials.Count > 0) ? 0 : -1;

			}
			else
			{
				if (srcArray != null && srcArray.Count > 0 && srcArray.Count % 4 == 0)
				{
					// Example: eight strings give two items, the first from positions 0 to 3 and
					// the second from positions 4 to 7.
					int elementCount = srcArray.Count / 4;
					for (int loop = 0; loop < elementCount; loop++)
					{
						int index = loop * 4;
						string crossPlatformID = srcArray[index];
						if (crossPlatformID.Equals("$$$$"))
						{
							crossPlatformID = string.Empty;
						}
						string socialId = srcArray[index + 1];
						if (socialId.Equals("$$$$"))
						{
							socialId = string.Empty;
						}
						AdHocCredentialsItem aci = new AdHocCredentialsItem(crossPlatformID,socialId, srcArray[index + 2], srcArray[index + 3]);
						_adHocCredentials.Add(aci);
					}
					// The saved primary index is read only when the list decoded. An empty or
					// malformed list leaves the index at -1, even if an index was saved.
					_primaryAdhocCredentialIndex = UserPrefs.GetInt("login_adhoc_credentials_primary_index", -1, false);
				}
			}
		}

		/// <summary>
		/// Writes every non-null item as four strings in version-2 order, replacing empty or null
		/// fields with "$$$$" so each record keeps its length. It then saves the primary index and
		/// marks the store as version 2. Null items are skipped, so the stored list can be shorter
		/// than the one in memory.
		/// </summary>
		public void SaveAdHocCredentialsToPlayerPrefs()
		{
			List<string> cacheArray = new List<string>();
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				AdHocCredentialsItem credentials = _adHocCredentials[loop];
				if (credentials != null)
				{
					cacheArray.Add((string.IsNullOrEmpty(credentials.CrossPlatformID)) ? "$$$$" : credentials.CrossPlatformID);
					cacheArray.Add((string.IsNullOrEmpty(credentials.SocialID)) ? "$$$$" : credentials.SocialID);
					cacheArray.Add((string.IsNullOrEmpty(credentials.AdHocID)) ? "$$$$" : credentials.AdHocID);
					cacheArray.Add((string.IsNullOrEmpty(credentials.AdHocPassword)) ? "$$$$" : credentials.AdHocPassword);
				}
			}
			UserPrefs.SaveStringList("login_adhoc_credentials_store", cacheArray,false);
			UserPrefs.SetInt("login_adhoc_credentials_primary_index", _primaryAdhocCredentialIndex,false);
			UserPrefs.SetInt("login_adhoc_credentials_store_version", 2,false);
			UserPrefs.Save();
		}

		/// <summary>
		/// Linear search that returns the first match or null. The three lookups differ only in
		/// which field they compare with string.Equals, which is an ordinal, case-sensitive
		/// comparison.
		/// </summary>
		public AdHocCredentialsItem GetCredentialsItemFromCrossplatformId(string crossPlatformId)
		{
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				if (_adHocCredentials[loop] != null && _adHocCredentials[loop].CrossPlatformID.Equals(crossPlatformId))
				{
					return _adHocCredentials[loop];
				}
			}
			return null;
		}

		public AdHocCredentialsItem GetCredentialsItemFromSocialId(string socialId)
		{
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				if (_adHocCredentials[loop] != null && _adHocCredentials[loop].SocialID.Equals(socialId))
				{
					return _adHocCredentials[loop];
				}
			}
			return null;
		}

		public AdHocCredentialsItem GetCredentialsItemFromAdHocId(string adhocId)
		{
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				if (_adHocCredentials[loop] != null && _adHocCredentials[loop].AdHocID.Equals(adhocId))
				{
					return _adHocCredentials[loop];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when there is no primary (-1) or when the index points past the end, for
		/// example index 2 with two items.
		/// </summary>
		public AdHocCredentialsItem GetPrimaryCredentials()
		{
			if (_primaryAdhocCredentialIndex != -1 && _adHocCredentials.Count >= _primaryAdhocCredentialIndex + 1)
			{
				return _adHocCredentials[_primaryAdhocCredentialIndex];
			}
			return null;
		}

		/// <summary>
		/// Moves item to index 0 and makes it primary. If it is already in the list it swaps places
		/// with the old first item; if not, it takes slot 0 and the old first item moves to the
		/// end. On an empty list it is simply added. Example: [A,B,C] with item C becomes [C,B,A],
		/// and with a new item D becomes [D,B,C,A].
		/// </summary>
		public void SetCredentialsItemAsDefault(AdHocCredentialsItem item)
		{
			int index = _adHocCredentials.IndexOf(item);
			// When item is already first nothing moves, but the primary index is still set to 0.
			if (index != 0)
			{
				if (_adHocCredentials != null && _adHocCredentials.Count > 0)
				{
					AdHocCredentialsItem existingFirstElement = _adHocCredentials[0];
					if (index != -1)
					{
						_adHocCredentials[0] = _adHocCredentials[index];
						_adHocCredentials[index] = existingFirstElement;
					}
					else
					{
						_adHocCredentials[0] = item;
						_adHocCredentials.Add(existingFirstElement);
					}
				}
				else
				{
					_adHocCredentials.Add(item);
				}
			}
			_primaryAdhocCredentialIndex = 0;
		}

		/// <summary>
		/// Inserts at the front, shifting every other item back one place, and makes it primary.
		/// Unlike SetCredentialsItemAsDefault it does not check whether item is already present, so
		/// the same item can end up listed twice.
		/// </summary>
		public void AddCredentialsItemAsDefault(AdHocCredentialsItem item)
		{
			_adHocCredentials.Insert(0, item);
			_primaryAdhocCredentialIndex = 0;
		}

		public void AddCredentialsItemAsDefault(string crossPlatformId, string socialId, string adHocID, string adHocPassword)
		{
			AddCredentialsItemAsDefault(new AdHocCredentialsItem(crossPlatformId, socialId, adHocID, adHocPassword));
		}

		/// <summary>
		/// Appends without touching the primary index.
		/// </summary>
		public void AddCredentialsItemAsNonDefault(AdHocCredentialsItem item)
		{
			_adHocCredentials.Add(item);
		}

		public void AddCredentialsItemAsNonDefault(string crossPlatformID, string socialId, string adHocID, string adHocPassword)
		{
			AddCredentialsItemAsNonDefault(new AdHocCredentialsItem(crossPlatformID, socialId, adHocID, adHocPassword));
		}

		/// <summary>
		/// True when the first item has no social id. An empty list returns false.
		/// </summary>
		public bool WillOverwriteAdHocOnlyCredentials()
		{
			if (_adHocCredentials.Count >= 1 && string.IsNullOrEmpty(_adHocCredentials[0].SocialID))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// AdHocCredentialsItem does not override Equals, so Remove drops the first entry that is
		/// the same object; null is ignored and the primary index is not adjusted.
		/// </summary>
		public void DeleteCredentials(AdHocCredentialsItem item)
		{
			if (item != null)
			{
				_adHocCredentials.Remove(item);
			}
		}

		/// <summary>
		/// Collects the matches first and removes them afterwards, so the list is not changed while
		/// being indexed. Items with neither a cross-platform id nor a social id are removed; items
		/// with either one are kept.
		/// </summary>
		public void DeleteAllAdhocOnlyCredentials()
		{
			List<AdHocCredentialsItem> deleteList = new List<AdHocCredentialsItem>();
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				if (string.IsNullOrEmpty(_adHocCredentials[loop].CrossPlatformID) && string.IsNullOrEmpty(_adHocCredentials[loop].SocialID))
				{
					deleteList.Add(_adHocCredentials[loop]);
				}
			}
			for (int loop = 0; loop < deleteList.Count; loop++)
			{
				_adHocCredentials.Remove(deleteList[loop]);
			}
		}

		/// <summary>
		/// Only forgets which item is primary; the list itself is left unchanged.
		/// </summary>
		public void ClearDefaultCredentials()
		{
			_primaryAdhocCredentialIndex = -1;
		}

		/// <summary>
		/// Logs each item at WARN level with its password shown as asterisks, or as empty when it
		/// has none; null items print as "null".
		/// </summary>
		public void LogAdhocCredentials(string sourceIdentifier)
		{
			Lumberjack.Logger.LogUi(LogLevel.WARN, "********* " + sourceIdentifier + " -- Start AdhocCredentials - Count::" + _adHocCredentials.Count + " *******");
			for (int loop = 0; loop < _adHocCredentials.Count; loop++)
			{
				AdHocCredentialsItem item = _adHocCredentials[loop];
				Lumberjack.Logger.LogUi(LogLevel.WARN, string.Format("_adhocCredentials[{0}] '{1}' ('{2}','{3}','{4}','{5}'", loop, (item == null) ? "null" : item.ToString(),
					(item == null) ? "null" : item.CrossPlatformID,
					(item == null) ? "null" : item.SocialID,
					(item == null) ? "null" : item.AdHocID,
					(item == null) ? "null" : (string.IsNullOrEmpty(item.AdHocPassword) ? string.Empty : "********")));
			}
			Lumberjack.Logger.LogUi(LogLevel.WARN, "*********End AdhocCredentials - primaryAdhocCredentialIndex::" + _primaryAdhocCredentialIndex + " *******");
		}

		#endregion

		#region dictionary usage

		/// <summary>
		/// sets the value in the blackboard that will be checked by the behaviour tree
		/// </summary>
		public void SetBlackboardValue(string fieldName, IComparable additionalInfo, IComparable value)
		{
			// Updates the matching chain entry in place, and adds a new head when none matches.
			// Dictionary.Add throws ArgumentException if fieldName is already a key, so the add
			// path succeeds only for names not yet on the board, and this method never appends to
			// a Next chain.
			LoginBlackboardInfo info = GetBlackboardInfoFromValues(fieldName, additionalInfo);
			if (info != null)
			{
				info.Value = value;
			}
			else
			{
				_blackboard.Add(fieldName, new LoginBlackboardInfo(additionalInfo, value));
			}
		}

		/// <summary>
		/// Shorthand with null AdditionalInfo, which always resolves to the chain head of an
		/// existing key.
		/// </summary>
		public void SetBlackboardValue(string fieldName, IComparable value)
		{
			SetBlackboardValue(fieldName, null, value);
		}

		/// <summary>
		/// Returns null both for an unknown key and for a qualifier that matches no entry. Callers
		/// cannot tell either case from a stored null, which is the starting value of
		/// WEB_SESSION_ID_VALUE_KEY.
		/// </summary>
		public IComparable GetValueFromBlackboard(string fieldName, IComparable additionalInfo)
		{
			LoginBlackboardInfo info = GetBlackboardInfoFromValues(fieldName, additionalInfo);
			return (info == null) ? null : info.Value;
		}

		/// <summary>
		/// Null additionalInfo returns the head. Otherwise the head is checked first, then each
		/// Next entry in turn, until one's AdditionalInfo equals the qualifier.
		/// </summary>
		public LoginBlackboardInfo GetBlackboardInfoFromValues(string fieldName, IComparable additionalInfo)
		{
			if (_blackboard.ContainsKey(fieldName))
			{
				LoginBlackboardInfo entry = _blackboard[fieldName];

				//no additional info supplied so just return the first in the chain
				if (additionalInfo == null || additionalInfo.Equals(entry.AdditionalInfo))
				{
					return entry;
				}

				while (entry.Next != null)
				{
					entry = entry.Next;
					if (additionalInfo.Equals(entry.AdditionalInfo))
					{
						return entry;
					}
				}

				return null;
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Raw 0..1 progress set by tree nodes; PeriodicUpdate scales it into the range set by
		/// SetProgressBarTargetValues.
		/// </summary>
		public float PercentageComplete
		{
			get { return _newPercentageComplete; }
			set { _newPercentageComplete = value; }
		}

		/// <summary>
		/// Only records the state; PeriodicUpdate hands it to the view on the next tick.
		/// </summary>
		public void SetTargetUIState(DynamicLoadingNGUI.DynamicLoadingUIState state)
		{
			_stateToGoTo = state;
		}

		/// <summary>
		/// Records only the first error. The area and type go into fields and onto the blackboard,
		/// then ERROR_OCCURED_KEY is set to true, which satisfies the condition of the tree's error
		/// stage.
		/// </summary>
		public void NotifyError(LoadLoginErrorArea area, DownloadIssueType issue)
		{
			if (_errorArea == LoadLoginErrorArea.LLEA_NONE)
			{
				_errorArea = area;
				_errorType = issue;

				// ERROR_AREA_KEY and ERROR_TYPE_KEY are not seeded, so the first call creates them
				// through the add path of SetBlackboardValue.
				SetBlackboardValue(ERROR_AREA_KEY, null, _errorArea);
				SetBlackboardValue(ERROR_TYPE_KEY, null, _errorType);
				SetBlackboardValue(ERROR_OCCURED_KEY, null, true);
			}
		}

		/// <summary>
		/// passes the error values on to the ui so it can display the correct message.
		/// </summary>
		public void SetUIErrorValues(LoadLoginErrorArea area, DownloadIssueType type, int subType, string message)
		{
			_ui.SetErrorValues(area, type, subType, message);
		}
		/// <summary>
		/// instructs the ui to update the username on the load/login screen
		/// </summary>
		public void SetUsername(string newUsername)
		{
			_ui.SetUsername(newUsername);
		}

		/// <summary>
		/// sets where on the bar the loading should start (progress bar only updates when a threshold is met)
		/// </summary>
		public void SetProgressBarTargetValues(float startPoint, float ammountToFill)
		{
			// Example: a start of 0.05 and an amount of 0.95 make progress 0 show as 0.05 and
			// progress 1 show as 1.0.
			_progressStart = startPoint;
			_progressAmmountToFill = ammountToFill;
		}

		/// <summary>
		/// sets the progress bar state
		/// </summary>
		public void SetProgressBarState(DynamicLoadingNGUI.DynamicLoadingProgressBarState state)
		{
			_ui.SetProgressBarState(state);
		}
		#region tree creation

		/// <summary>
		/// Builds the root as a priority node over eight stage sequences, in this order: error
		/// display, social login start, asset loading, account detection, pre-interactive,
		/// interactive, sessions and terms of service, and game server login. Each stage begins
		/// with a conditional on a blackboard key, so whether it runs depends on flags written by
		/// other stages, by UI input or by the handlers in this class. The shared lists are cleared
		/// and refilled between stages.
		/// </summary>
		private IBehaviourTreeNode CreateTree()
		{
			List<IBehaviourTreeNode> rootChildren = new List<IBehaviourTreeNode>();
			List<IBehaviourTreeNode> stage = new List<IBehaviourTreeNode>();
			List<IBehaviourTreeNode> branches = new List<IBehaviourTreeNode>();
			List<IBehaviourTreeNode> steps = new List<IBehaviourTreeNode>();
			List<IBehaviourTreeNode> subSteps = new List<IBehaviourTreeNode>();

			//error display
			stage.Clear();
			// Listed first, with the condition that ERROR_OCCURED_KEY is true; NotifyError or a
			// failed unlink sets that key.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ERROR_OCCURED_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			stage.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ERROR));
			stage.Add(new ErrorDisplayBehaviourTreeNode(this));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//social login
			stage.Clear();
			// Runs while SOCIAL_LOGIN_STARTED_KEY is false.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SOCIAL_LOGIN_STARTED_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			stage.Add(new InitSocialLoginBehaviourTreeNode(this));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//asset loading
			stage.Clear();
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ASSET_MANAGER_DONE_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			stage.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ASSET_LOADING));
			// Fetching the localization file gets a 45-second timeout tagged LLEA_VERSION, and a
			// failure passes through the error-setting decorator.
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new TimeoutAfterNSecondsBehaviourTreeNode(this, 45f, LoadLoginErrorArea.LLEA_VERSION,
					new GetLatestLocalizationFileBehaviourTreeNode(this))));
			stage.Add(new LoadAssetVersionBehaviourTreeNode(this));
			// Passes progress 0.05 and then the settings pair 0.05 and 0.95. If these reach
			// SetProgressBarTargetValues, a later progress of 0.5 shows as 0.05 + 0.95 × 0.5 =
			// 0.525.
			stage.Add(new SetProgressBarProgressBehaviourTreeNode(this, 0.05f));
			stage.Add(new UpdateProgressBarSettingsBehaviourTreeNode(this, 0.05f, 0.95f, DynamicLoadingNGUI.DynamicLoadingProgressBarState.DLPBS_ORANGE));
			stage.Add(new DownloadAssetBundlesBehaviourTreeNode(this));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//account detection
			stage.Clear();
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ACCOUNT_SELECTED_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			stage.Add(new LoadSettlementAssetsBehaviourTreeNode(this));
			stage.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT)));
			stage.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetProgressBarProgressBehaviourTreeNode(this, 1f)));
			stage.Add(new SucceedOnceDecoratorBehaviourTreeNode(new WaitForXSecondsActionBehaviourTreeNode(0.25f)));
			// The Android account-details node is tied to FORCE_RESET_ACCOUNT_DETECTION, which the
			// successful unlink handler sets to true, and receives the 20-second
			// SOCIAL_LOGIN_TIMEOUT.
			stage.Add(new ResetChildNodeIfBlackboardKeyTrue(this, FORCE_RESET_ACCOUNT_DETECTION, null,
				new AndroidAccountDetailsBehaviourTreeNode(this, SOCIAL_LOGIN_TIMEOUT)));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//pre interactive stage
			stage.Clear();
			// Runs while PRE_INTERACTIVE_DONE_KEY is false. The unlink handler sets it back to
			// false to bring this stage back.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, PRE_INTERACTIVE_DONE_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));

			branches.Clear();
			// First branch group: when HAS_MASTER_SESSION_KEY is false, create a master session
			// under retry and a 60-second timeout. The node is wrapped in the Google-token
			// decorator, and the ignore-fail decorator is given a conditional on ERROR_SUBTYPE_KEY
			// equal to 12.
			branches.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			steps.Clear();
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new IgnoreFailIfConditionalNodeSatisfiedDecoratorBehaviourTreeNode(
					new RetryNTimesBehaviourTreeNode(this, 3, 2f,
						new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION,
							new SetStateToClearGoogleTokenBehaviourTreeNode(this, new CreateMasterSessionExBehaviourTreeNode(this))),
						FORCE_RESET_MASTER_SESSION_CHECK, null),
					new ConditionalBehaviourTreeNode<int, IComparable>(this, ERROR_SUBTYPE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 12, null))));
			branches.Add(new SequenceBehaviourTreeNode(steps));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));
			stage.Add(new IsMasterSessionAvailableBehaviourTreeNode(this));

			branches.Clear();
			// With a master session, the steps fetch the master id, the instance account name and
			// the authentication methods in that order. They then check cross-platform saving,
			// auto sign out when SIGNOUT_ON_SCENE_LOAD_KEY is true, and finally set
			// IS_EXISTING_ACCOUNT_KEY and PRE_INTERACTIVE_DONE_KEY.
			branches.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			steps.Clear();
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetMasterIdBehaviourTreeNode(this)),
					FORCE_RESET_MASTER_ID_CHECK, null)));
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetInstanceAccountNameBehaviourTreeNode(this)),
					FORCE_RESET_INSTANCE_ACCOUNT_CHECK, null)));
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetAuthenticationMethodsForAccountBehaviourTreeNode(this)),
					string.Empty, null)));
			steps.Add(new IsAccountSavedCrossPlatformBehaviourTreeNode(this));
			subSteps.Clear();
			subSteps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SIGNOUT_ON_SCENE_LOAD_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			subSteps.Add(new AutoSignOutBehaviourTreeNode(this));
			steps.Add(new ConcurrentBehaviourTreeNode(subSteps));
			steps.Add(new SetBlackboardValueBehaviourTreeNode(this, IS_EXISTING_ACCOUNT_KEY, null, true));
			steps.Add(new SetBlackboardValueBehaviourTreeNode(this, PRE_INTERACTIVE_DONE_KEY, null, true));
			branches.Add(new SequenceBehaviourTreeNode(steps));

			steps.Clear();
			// Further branches unlink the device id when OLD_DEVICE_ID_USED is true, remove Game
			// Center when ACCOUNT_SECURED_CROSSPLATFORM_KEY is true, and pick the
			// continue-and-sign-out or continue-and-save screen by that same key, unless
			// SKIP_INTERACTIVE_STAGE_KEY is true.
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, OLD_DEVICE_ID_USED, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new UnlinkDeviceIdBehaviourTreeNode(this)),
					string.Empty, null)));
			branches.Add(new ConcurrentBehaviourTreeNode(steps));

			steps.Clear();
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ACCOUNT_SECURED_CROSSPLATFORM_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			steps.Add(new RemoveGameCenterAsAuthMethodBehaviourTreeNode(this));
			branches.Add(new ConcurrentBehaviourTreeNode(steps));

			steps.Clear();
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true, null));
			subSteps.Clear();
			subSteps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ACCOUNT_SECURED_CROSSPLATFORM_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			subSteps.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT));
			steps.Add(new ConcurrentBehaviourTreeNode(subSteps));
			branches.Add(new ConcurrentBehaviourTreeNode(steps));

			steps.Clear();
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true, null));
			subSteps.Clear();
			subSteps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, ACCOUNT_SECURED_CROSSPLATFORM_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			subSteps.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_CONTINUE_SAVE));
			steps.Add(new ConcurrentBehaviourTreeNode(subSteps));
			branches.Add(new ConcurrentBehaviourTreeNode(steps));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));

			branches.Clear();
			steps.Clear();
			// New-account path: when the interactive stage is not skipped and there is no master
			// session, show the new-account screen and set PRE_INTERACTIVE_DONE_KEY.
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true, null));
			steps.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			branches.Add(new SequenceBehaviourTreeNode(steps));
			steps.Clear();
			steps.Add(new IgnoreGameCenterForNewAccountsBehaviourTreeNode(this));
			steps.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_NEW_ACCOUNT));
			steps.Add(new SetBlackboardValueBehaviourTreeNode(this, PRE_INTERACTIVE_DONE_KEY, null, true));
			branches.Add(new SequenceBehaviourTreeNode(steps));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//interactive stage
			stage.Clear();
			// Runs until INTERACTIVE_STAGE_DONE_KEY is true. After the interactive node, the bar
			// settings are reset to a blue 0-to-1 range at progress 0.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, INTERACTIVE_STAGE_DONE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true, null));
			stage.Add(new InteractiveLoginBehaviourTreeNode(this));
			stage.Add(new UpdateProgressBarSettingsBehaviourTreeNode(this, 0f, 1f, DynamicLoadingNGUI.DynamicLoadingProgressBarState.DLPBS_BLUE));
			stage.Add(new SetProgressBarProgressBehaviourTreeNode(this, 0f));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//sessions and terms of service
			stage.Clear();
			// Creates a mobile account and a master session when none exists, then an instance
			// session whose retry node gets 4 instead of 3. It shows terms of service when
			// TOS_ACCEPT_REQUIRED is true, and finally sets READY_FOR_GAME_SERVER_LOGIN_KEY, which
			// closes this stage's condition and opens the last stage.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, READY_FOR_GAME_SERVER_LOGIN_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, true, null));
			stage.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN));
			branches.Clear();
			branches.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, HAS_MASTER_SESSION_KEY, ConditionalTreeNodeComparisonType.EQUAL, false, null));
			steps.Clear();
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateNewMobileAccountBehaviourTreeNode(this)),
					string.Empty, null)));
			steps.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateMasterSessionExBehaviourTreeNode(this)),
					string.Empty, null)));
			branches.Add(new SequenceBehaviourTreeNode(steps));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 4, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CreateInstanceSessionBehaviourTreeNode(this)),
					string.Empty, null)));
			branches.Clear();
			branches.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, TOS_ACCEPT_REQUIRED, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			steps.Clear();
			steps.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_TERMS_OF_SERVICE));
			steps.Add(new AcceptTermsOfServiceBehaviourTreeNode(this));
			branches.Add(new SequenceBehaviourTreeNode(steps));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));
			stage.Add(new SetBlackboardValueBehaviourTreeNode(this, READY_FOR_GAME_SERVER_LOGIN_KEY, null, true));
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			//game server login and sync
			stage.Clear();
			// Final stage, entered once READY_FOR_GAME_SERVER_LOGIN_KEY is true. A branch pairs
			// SKIP_INTERACTIVE_STAGE_KEY with saving email and password, then options, static,
			// crafting, main sync and map info are fetched in order under retry and timeout,
			// assets and the UI cache are prepared, and the game is started.
			stage.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, READY_FOR_GAME_SERVER_LOGIN_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			branches.Clear();
			branches.Add(new ConditionalBehaviourTreeNode<bool, IComparable>(this, SKIP_INTERACTIVE_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, true, null));
			branches.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SaveEmailAndPasswordToPlayerPrefsBehaviourTreeNode(this)));
			stage.Add(new ConcurrentBehaviourTreeNode(branches));
			stage.Add(new SetupUserPreferencesTreeNode(this));
			stage.Add(new SetUIStateBehaviourTreeNode(this, DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_LOGGING_IN));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new GetLatestOptionsModelBehaviourTreeNode(this)),
					string.Empty, null)));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new StaticSyncBehaviourTreeNode(this)),
					string.Empty, null)));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new CraftingSyncBehaviourTreeNode(this)),
					string.Empty, null)));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new SyncBehaviourTreeNode(this)),
					string.Empty, null)));
			stage.Add(new SetErrorStateOnFailBehaviourTreeNode(this,
				new RetryNTimesBehaviourTreeNode(this, 3, 2f,
					new TimeoutAfterNSecondsBehaviourTreeNode(this, 60f, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION, new MapInfoBehaviourTreeNode(this)),
					string.Empty, null)));
			stage.Add(new LoadAssetsBehaviourTreeNode(this));
			stage.Add(new ResetTutorialStateBehaviourTreeNode());
			stage.Add(new InstantiateUICacheBehaviourTreeNode(this));
			stage.Add(new SendHWStatsTreeNode(this));
			stage.Add(new ReconnectChatBehaviourTreeNode());
			stage.Add(new AreSettlementAssetsLoadedBehaviourTreeNode(this));
			stage.Add(new StartGameBehaviourTreeNode());
			rootChildren.Add(new SequenceBehaviourTreeNode(stage));

			// PeriodicUpdate calls this root's Update once per tick.
			return new PriorityBehaviourTreeNode(rootChildren);
		}

		/// <summary>
		/// Also unsubscribes the unlink handler in case the mediator is destroyed before the
		/// removal result arrives; removing a handler that is not subscribed has no effect.
		/// </summary>
		public override void OnDestroy()
		{
			Accounts.OnRemoveAuthenticationMethodCompleted -= HandleOnRemoveAuthenticationMethodCompleted;
			base.OnDestroy ();
			GameEvents.OnOutdatedClient -= HandleOutdatedClient;
			GameEvents.OnMaintenanceModeEntered -= HandleOnMaintenanceModeEntered;
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents ();
			// The outdated-client and maintenance events switch scenes; OnDestroy unsubscribes
			// both.
			GameEvents.OnOutdatedClient += HandleOutdatedClient;
			GameEvents.OnMaintenanceModeEntered += HandleOnMaintenanceModeEntered;
		}

		private void HandleOnMaintenanceModeEntered()
		{
			ClientSingleton.Instance.TransitionManager.LoadScene ("maintenance", false);
		}

		public void ReInitialiseGameService()
		{
			// Re-initialises the game service with the current account's game session id and an
			// empty string as the second argument.
			KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().Initialise(GetAccountsService().GetUserAccount().GameSessionId ,string.Empty, false);
        }

		/// <summary>
		/// Each tick after the endpoints have loaded: update the tree, push the requested UI state
		/// (forced once if ForceUIStateUpdate was called), then push progress only when it changed.
		/// Example: start 0.05, amount 0.95 and progress 0.5 show 0.525; Mathf.Clamp01 keeps any
		/// result within 0 to 1.
		/// </summary>
		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			if (_evaluateTree)
			{
				UpdateBlackboard();
				_rootNode.Update();

				//update the UI
				_ui.SetUIState(_stateToGoTo, _forceUIStateChange);
				// The force flag covers a single SetUIState call.
				_forceUIStateChange = false;
				CurrentUIState = _stateToGoTo;
				if (_newPercentageComplete != _currentPercentageComplete)
				{
					float percentageComplete = Mathf.Clamp01(_progressStart + (_progressAmmountToFill * _newPercentageComplete));
					_ui.ProgressUpdate(percentageComplete);
					_currentPercentageComplete = _newPercentageComplete;
				}
			}
		}

		private void UpdateBlackboard()
		{
		}
		#endregion

		/// <summary>
		/// Loads the version endpoints from the remote URL, updates the game config with them
		/// and starts the network and platform services.
		/// </summary>
		public void HandleAssetInitRequest()
		{
			Lumberjack.Logger.LogUi(LogLevel.INFO, "Loading version endpoints from remote URL.");

			// Shows the asset-loading screen at once with an orange 0-to-1 bar at 0.025. The value
			// is set both in PercentageComplete and directly on the view, so it appears before the
			// tree starts ticking.
			_ui.SetUIState(DynamicLoadingNGUI.DynamicLoadingUIState.DLUIS_ASSET_LOADING, true);
			_ui.SetProgressBarState(DynamicLoadingNGUI.DynamicLoadingProgressBarState.DLPBS_ORANGE);
			SetProgressBarTargetValues(0, 1);
			PercentageComplete = 0.025f;
			_ui.ProgressUpdate(0.025f);
			// Runs when LoadConfig finishes. A null container leaves the existing config URLs
			// unchanged, and startup continues with them.
			_endpointsManager.LoadConfig(delegate(EndpointContainer endpoints)
				{
					Services.ClientConfig.GameConfig config = ClientSingleton.Instance.GameConfig;
					if (endpoints != null)
					{
						Lumberjack.Logger.LogUi(LogLevel.INFO, "Endpoints loaded, updating game config.");
						config.GameServerUrl = endpoints.GameServer;
						config.AuthServerUrl = endpoints.AccountsUrl;
						config.PlatformServicesServerUrl = endpoints.PlatformServicesUrl;
						config.AssetBundleUrl = endpoints.AssetsUrl;
						config.LocalizationFilesUrl = endpoints.LocalizationFilesUrl;
						config.ChatServerUrl = endpoints.ChatUrl;
						config.PaymentsServerUrl = endpoints.PaymentsUrl;
						config.BellmanEventsUrl = endpoints.EventsUrl;
                        config.CheckoutURL = endpoints.CheckoutUrl;
                        config.CommunityURL = endpoints.CommunityUrl;
					}

                    // The network is initialised on the first pass; once it is initialised, later
                    // passes only override the platform URLs.
                    if (!ContextHandler.Instance.NetworkInitialised)
					{
						ContextHandler.Instance.InitialiseNetwork(
							config.AuthServerUrl,
							config.PaymentsServerUrl,
							config.PlatformServicesServerUrl);
					}
					else
					{
						ContextHandler.Instance.OverridePlatformUrls(
							config.AuthServerUrl,
							config.PaymentsServerUrl,
							config.PlatformServicesServerUrl);
					}
					ClientSingleton.Instance.AppVersionManager.Start (config.PlatformServicesServerUrl);
					ClientSingleton.Instance.CraftingManifestManager.Start (config.AssetBundleUrl);
					ClientSingleton.Instance.MaintenanceManager.Start (config.PlatformServicesServerUrl);
					ClientSingleton.Instance.PopupPanelsManager.ReleaseNotesURL = config.ReleaseNotesUrl;
                    Mediator.TriggerOnServicesNeedRefresh();
					// Metrics is set up after the services, and _metricsManager is read again so
					// it refers to the manager the singleton holds now.
					ClientSingleton.Instance.SetupMetricsManager();
					_metricsManager = ClientSingleton.Instance.MetricsManager;
					_metricsManager.SendFunnelEvent("fte_p01", "client_network_started");
					RegisterThirdPartyIds();
					// Set last, so the tree starts only after the endpoints and services are in
					// place.
					_evaluateTree = true;
				});
		}

		private void RegisterThirdPartyIds()
		{
		}

		/// <summary>
		/// The model will never be updated so this does nothing, its here because its the
		/// correct way for base mediator to work.
		/// </summary>
		protected override void ModelUpdated()
		{
		}

		public void ResetSceneCalled() { }

		/// <summary>
		/// Called when we get a message back that the client is out of date in sync.
		/// We need to load the update to client screen now.
		/// </summary>
		protected virtual void HandleOutdatedClient()
		{
			// Leaves the loading flow for the update prompt scene, with the same false second
			// argument as the maintenance handler.
			ClientSingleton.Instance.TransitionManager.LoadScene("pleaseupdate", false);
		}

		/// <summary>
		///  Opening the Link account Panel
		/// </summary>
		public void OpenLinkAccountPanel()
		{
			// Both panels are created with this mediator as an argument and shown immediately.
			GameObject panel = ClientSingleton.Instance.UIStateManager.InstantiateUI("LoginLinkAccountWithSocialScreen", this);
			ClientSingleton.Instance.UIStateManager.ShowUI(panel);
		}

        public void OpenSigninScreen()
        {
            GameObject panel = ClientSingleton.Instance.UIStateManager.InstantiateUI("LoginSignIntoGooglePlayScreen", this);
            ClientSingleton.Instance.UIStateManager.ShowUI(panel);
        }

        #region update ui
        public void ForceUIStateUpdate()
		{
			// Makes the next PeriodicUpdate pass force to the view's SetUIState; the flag then
			// clears.
			_forceUIStateChange = true;
		}
		#endregion

		/// <summary>
		/// Returns to loadin state.
		/// 
		/// </summary>
		public void RemoveAdhocCredentialsFromAccount(string name, bool signOutAtLogin =false)
		{
			// Stores the arguments for the completion handler, subscribes, then asks the accounts
			// service to remove the "android" authentication method for name. The handler
			// unsubscribes itself on the first completion.
			_signOutAtLogin = signOutAtLogin;
			string authProvider = "android";
			Accounts.OnRemoveAuthenticationMethodCompleted += HandleOnRemoveAuthenticationMethodCompleted;
			_signOutAtLoginName = name;
			((AccountsService)AccountsService).RemoveAuthenticationMethod(authProvider, name);
		}

		/// <summary>
		/// On code 200 it deletes the matching item and every item with neither a cross-platform
		/// nor a social id, clears the primary, saves and resets the account data. It then sets
		/// ACCOUNT_SELECTED_KEY and PRE_INTERACTIVE_DONE_KEY to false and
		/// FORCE_RESET_ACCOUNT_DETECTION to true so the tree repeats account detection. Listeners
		/// are notified only when signOutAtLogin was true. Any other code writes the error keys
		/// directly, without the first-error guard of NotifyError.
		/// </summary>
		private void HandleOnRemoveAuthenticationMethodCompleted(int code, string msg)
		{
			Accounts.OnRemoveAuthenticationMethodCompleted -= HandleOnRemoveAuthenticationMethodCompleted;
			if (code == 200)
			{
				// If no item has that ad hoc id, the lookup yields null and DeleteCredentials
				// ignores it.
				AdHocCredentialsItem removeItem = GetCredentialsItemFromAdHocId(_signOutAtLoginName);
				DeleteCredentials(removeItem);
				DeleteAllAdhocOnlyCredentials();
				ClearDefaultCredentials();
				SaveAdHocCredentialsToPlayerPrefs();
				AccountInfo.ResetAccountData(); // Clear AccountsService data
				//go back to selection screen
				SetBlackboardValue(ACCOUNT_SELECTED_KEY, null, false);
				SetBlackboardValue(PRE_INTERACTIVE_DONE_KEY, null, false);
				SetBlackboardValue(FORCE_RESET_ACCOUNT_DETECTION, null, true);
				if (_signOutAtLogin)
				{
					if (_notifyAutoSignoutCompleted != null)
					{
						_notifyAutoSignoutCompleted();
					}
				}
			}
			else
			{
				// ERROR_OCCURED_KEY is set last, after the area, type, subtype and message.
				SetBlackboardValue(ERROR_AREA_KEY, null, LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
				SetBlackboardValue(ERROR_TYPE_KEY, null, DownloadIssueType.unlink_adhoc_id_failed);
				SetBlackboardValue(ERROR_SUBTYPE_KEY, null, code);
				SetBlackboardValue(ERROR_MESSAGE_KEY, null, msg);
				SetBlackboardValue(ERROR_OCCURED_KEY, null, true);
			}
		}
	}
}
