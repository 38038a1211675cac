/*
 * Holds client settings that the server can supply, each starting at a default set in the
 * constructor. FromJson starts from those defaults and overrides only the fields whose keys are
 * present, so a missing key keeps its default. SetValues then copies a parsed instance onto an
 * existing one field by field. It does not copy RequestMakerSettings or the two button flags,
 * which are write-only and kept in private fields.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	public class GameSettings
	{
		private bool _shouldShowSaveButton;
		private bool _shouldShowSignoutButton;

		public GameSettings()
		{
			CrittercismEnabled = true;
			DebugLanguageSelect = false;
			ShowBuyGoldUi = true;
			ShowTournamentsUi = true;
			// Default levels; a JSON rate_me_popup_levels list replaces them wholesale rather than
			// merging.
			RateMePopupLevels = new List<int>{ 7, 14, 29 };
			RefreshInboxTime = 60;
			SwearFilter = false;
			// Default settings object, replaced in FromJson only when request_maker is present.
			RequestMakerSettings = new RequestMakerSettings();
			PaymentsFinishTransactionOnReceiptResponse = true;
			PaymentsRetryPendingPaymentsOnGotProducts = true;
			PaymentsRetryPendingPaymentsOnReceiptResponse = true;
			PaymentsProductsRequestInterval = 30;
			ChatUpdateInterval = 0.5f;
			DeferredAssetBundleRetryTime = 120f;
			DeferredAssetInitialDelay = 20f;
			MaxScreenHeightForExpandedChat = 1080;
			DisableLinksInChat = false;
			ShouldShowSaveButton = true;
			ShouldShowSignoutButton = true;
		}

		public bool PaymentsFinishTransactionOnReceiptResponse { get; set; }

		public bool PaymentsRetryPendingPaymentsOnGotProducts { get; set; }

		public bool PaymentsRetryPendingPaymentsOnReceiptResponse { get; set; }

		public int PaymentsProductsRequestInterval { get; set; }

		public bool CrittercismEnabled { get; set; }

		public bool DebugLanguageSelect { get; set; }

		public bool ShowBuyGoldUi { get; set; }

		public bool ShowTournamentsUi { get; set; }

		public List<int> RateMePopupLevels { get; set; }

		public int RefreshInboxTime { get; set; }

		public bool SwearFilter { get; set; }

		public RequestMakerSettings RequestMakerSettings { get; set; }

		public float ChatUpdateInterval { get; set; }

		public float DeferredAssetBundleRetryTime { get; set; }

		public float DeferredAssetInitialDelay { get; set; }

		public int MaxScreenHeightForExpandedChat { get; set; }

		public bool DisableLinksInChat { get; set; }

		public bool ShouldShowSaveButton { set { _shouldShowSaveButton = value; } }

		public bool ShouldShowSignoutButton { set { _shouldShowSignoutButton = value; } }

		public void SetValues(GameSettings newValues)
		{

			CrittercismEnabled = newValues.CrittercismEnabled;
			DebugLanguageSelect = newValues.DebugLanguageSelect;
			ShowBuyGoldUi = newValues.ShowBuyGoldUi;
			ShowTournamentsUi = newValues.ShowTournamentsUi;
			// Assigns the list reference rather than a copy, so later changes to either instance's
			// list show in both.
			RateMePopupLevels = newValues.RateMePopupLevels;
			RefreshInboxTime = newValues.RefreshInboxTime;
            SwearFilter = newValues.SwearFilter;
			PaymentsFinishTransactionOnReceiptResponse = newValues.PaymentsFinishTransactionOnReceiptResponse;
			PaymentsRetryPendingPaymentsOnGotProducts = newValues.PaymentsRetryPendingPaymentsOnGotProducts;
			PaymentsRetryPendingPaymentsOnReceiptResponse = newValues.PaymentsRetryPendingPaymentsOnReceiptResponse;
			PaymentsProductsRequestInterval = newValues.PaymentsProductsRequestInterval;
			ChatUpdateInterval = newValues.ChatUpdateInterval;
			DeferredAssetBundleRetryTime = newValues.DeferredAssetBundleRetryTime;
			DeferredAssetInitialDelay = newValues.DeferredAssetInitialDelay;
			MaxScreenHeightForExpandedChat = newValues.MaxScreenHeightForExpandedChat;
			DisableLinksInChat = newValues.DisableLinksInChat;
		}

		public static GameSettings FromJson(JsonNode json)
		{
			GameSettings gs = new GameSettings();
			// Every field follows this pattern: read only when HasField reports the key, otherwise
			// the default stands; e.g. JSON holding only swear_filter true yields all defaults
			// plus SwearFilter true.
			if(json.HasField("payments_finish_transaction_on_receipt_response"))
			{
				gs.PaymentsFinishTransactionOnReceiptResponse = json["payments_finish_transaction_on_receipt_response"].b;
			}
			if(json.HasField("payments_retry_pending_payments_on_got_products"))
			{
				gs.PaymentsRetryPendingPaymentsOnGotProducts = json["payments_retry_pending_payments_on_got_products"].b;
			}
			if(json.HasField("payments_retry_pending_payments_on_receipt_response"))
			{
				gs.PaymentsRetryPendingPaymentsOnReceiptResponse = json["payments_retry_pending_payments_on_receipt_response"].b;
			}
			if(json.HasField("payments_products_request_interval"))
			{
				gs.PaymentsProductsRequestInterval = json["payments_products_request_interval"].i;
			}
			if(json.HasField("crittercism_enabled"))
			{
				gs.CrittercismEnabled = json["crittercism_enabled"].b;
			}
			if(json.HasField("debug_language_select"))
			{
				gs.DebugLanguageSelect = json["debug_language_select"].b;
			}
			if(json.HasField("show_buy_gold_ui"))
			{
				gs.ShowBuyGoldUi = json["show_buy_gold_ui"].b;
			}
			if(json.HasField("show_tournaments_ui"))
			{
				gs.ShowTournamentsUi = json["show_tournaments_ui"].b;
			}
			if(json.HasField("rate_me_popup_levels"))
			{
				gs.RateMePopupLevels = new List<int>();
				// An empty JSON list gives an empty list, unlike a missing key, which keeps the
				// default 7, 14, 29.
				foreach(JsonNode node in json["rate_me_popup_levels"].list)
				{
					gs.RateMePopupLevels.Add(node.i);
				}
			}
			// The JSON key differs from the property name: info_board_request_delay feeds
			// RefreshInboxTime.
			if(json.HasField("info_board_request_delay"))
			{
				gs.RefreshInboxTime = json["info_board_request_delay"].i;
			}
			if(json.HasField("swear_filter"))
			{
				gs.SwearFilter = json["swear_filter"].b;
			}
			if(json.HasField("request_maker"))
			{
				gs.RequestMakerSettings = RequestMakerSettings.FromJson(json["request_maker"]);
			}
			if(json.HasField("chat_update_interval"))
			{
				gs.ChatUpdateInterval = json["chat_update_interval"].f;
			}
			if(json.HasField("deferred_asset_bundle_retry_time"))
			{
				gs.DeferredAssetBundleRetryTime = json ["deferred_asset_bundle_retry_time"].f;
			}
			// Key is deferred_asset_bundle_initial_delay, which does not match the property name.
			if(json.HasField("deferred_asset_bundle_initial_delay"))
			{
				gs.DeferredAssetInitialDelay = json ["deferred_asset_bundle_initial_delay"].f;
			}
			// Key max_screen_size_for_expanded_chat feeds the height property.
			if(json.HasField("max_screen_size_for_expanded_chat"))
			{
				gs.MaxScreenHeightForExpandedChat = json ["max_screen_size_for_expanded_chat"].i;
			}
			// Only the key's presence is checked and its value is never read, so even a false
			// value turns links off.
			if(json.HasField("disable_chat_url"))
			{
				gs.DisableLinksInChat = true;
			}
			gs.ShouldShowSaveButton = true;
			gs.ShouldShowSignoutButton = true;
			return gs;
		}

		/// <summary>
		/// Reports eight values: four UI and debug flags, RefreshInboxTime and the three payment
		/// booleans; the request interval, SwearFilter, lists, floats and nested settings are left
		/// out.
		/// </summary>
		public override string ToString()
		{
			return string.Format("GameSettings,CrittercismEnabled {0},DebugLanguageSelect {1},ShowBuyGoldUi {2},ShowTournamentsUi {3}, RefreshInboxTime {4}, PaymentsFinishTransactionOnReceiptResponse {5}, PaymentsRetryPendingPaymentsOnGotProducts {6}, PaymentsRetryPendingPaymentsOnReceiptResponse {7}",
			                     CrittercismEnabled, DebugLanguageSelect, ShowBuyGoldUi, ShowTournamentsUi, RefreshInboxTime,PaymentsFinishTransactionOnReceiptResponse, PaymentsRetryPendingPaymentsOnGotProducts, PaymentsRetryPendingPaymentsOnReceiptResponse);
		}
	}
}
