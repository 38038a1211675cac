/*
 * Holds the string identifiers that tag each platform request and response event; the constructors
 * of the event classes pass these to their base. Most pairs are a _REQUEST and a _RESPONSE whose
 * text equals the field name. Every value differs from every other. The fields are static readonly
 * strings, so their values are read at run time rather than copied in at compile time as a const
 * would be.
 */
namespace Belvevik.Kotr.Context.Platform.Events
{
	public class EventTypes
	{
		/// <summary>
		/// The leaderboard pair; the tournament, store and receipt groups below follow the same
		/// request and response pattern.
		/// </summary>
		internal static readonly string USER_RANKING_REQUEST = "USER_RANKING_REQUEST";
		internal static readonly string USER_RANKING_RESPONSE = "USER_RANKING_RESPONSE";
		internal static readonly string LEADERBOARD_REQUEST = "LEADERBOARD_REQUEST";
		internal static readonly string LEADERBOARD_RESPONSE = "LEADERBOARD_RESPONSE";

		internal static readonly string GET_TOURNAMENTS_REQUEST = "GET_TOURNAMENTS_REQUEST";
		internal static readonly string GET_TOURNAMENTS_RESPONSE = "GET_TOURNAMENTS_RESPONSE";
		internal static readonly string GET_TOURNAMENT_RESULTS_REQUEST = "GET_TOURNAMENT_RESULTS_REQUEST";
		internal static readonly string GET_TOURNAMENT_RESULTS_RESPONSE = "GET_TOURNAMENT_RESULTS_RESPONSE";
		internal static readonly string GET_TOURNAMENT_USER_RANKINGS_REQUEST = "GET_TOURNAMENT_USER_RANKINGS_REQUEST";
		internal static readonly string GET_TOURNAMENT_USER_RANKINGS_RESPONSE = "GET_TOURNAMENT_USER_RANKINGS_RESPONSE";

		internal static readonly string GET_STORE_ITEMS_REQUEST = "GET_STORE_ITEMS_REQUEST";
		internal static readonly string GET_STORE_ITEMS_RESPONSE = "GET_STORE_ITEMS_RESPONSE";
		
		internal static readonly string SEND_PURCHASE_RECEIPT_REQUEST = "SEND_PURCHASE_RECEIPT_REQUEST";
		internal static readonly string SEND_PURCHASE_RECEIPT_RESPONSE = "SEND_PURCHASE_RECEIPT_RESPONSE";
		
		internal static readonly string CREATE_MOBILE_ACCOUNTS_REQUEST = "CREATE_MOBILE_ACCOUNTS_REQUEST";
        /// <summary>
        /// The text is singular, CREATE_MOBILE_ACCOUNT_RESPONSE, unlike the field name, so logs or
        /// raw strings show that form.
        /// </summary>
        internal static readonly string CREATE_MOBILE_ACCOUNTS_RESPONSE = "CREATE_MOBILE_ACCOUNT_RESPONSE";

		internal static readonly string CREATE_MOBILE_MASTER_SESSION_REQUEST = "CREATE_MOBILE_MASTER_SESSION_REQUEST";
		internal static readonly string CREATE_MOBILE_MASTER_SESSION_RESPONSE = "CREATE_MOBILE_MASTER_SESSION_RESPONSE";
		
		internal static readonly string TRACK_SESSION_REQUEST = "TRACK_SESSION_REQUEST";
		internal static readonly string TRACK_SESSION_RESPONSE = "TRACK_SESSION_RESPONSE";

		internal static readonly string CREATE_MASTER_ACCOUNT_REQUEST = "CREATE_MASTER_ACCOUNT_REQUEST";
		internal static readonly string CREATE_MASTER_ACCOUNT_RESPONSE = "CREATE_MASTER_ACCOUNT_RESPONSE";
		
		internal static readonly string CREATE_NEW_MASTER_SESSION_REQUEST = "CREATE_NEW_MASTER_SESSION_REQUEST";
		internal static readonly string CREATE_NEW_MASTER_SESSION_RESPONSE = "CREATE_NEW_MASTER_SESSION_RESPONSE";

		internal static readonly string GET_MASTER_ID_REQUEST = "GET_MASTER_ID_REQUEST";
		internal static readonly string GET_MASTER_ID_RESPONSE = "GET_MASTER_ID_RESPONSE";
		
		internal static readonly string GET_MASTER_ACCOUNT_REQUEST = "GET_MASTER_ACCOUNT_REQUEST";
		internal static readonly string GET_MASTER_ACCOUNT_RESPONSE = "GET_MASTER_ACCOUNT_RESPONSE";

		internal static readonly string GET_INSTANCE_ACCOUNT_REQUEST = "GET_INSTANCE_ACCOUNT_REQUEST";
		internal static readonly string GET_INSTANCE_ACCOUNT_RESPONSE = "GET_INSTANCE_ACCOUNT_RESPONSE";

		internal static readonly string CREATE_INSTANCE_ACCOUNT_REQUEST = "CREATE_INSTANCE_ACCOUNT_REQUEST";
		internal static readonly string CREATE_INSTANCE_ACCOUNT_RESPONSE = "CREATE_INSTANCE_ACCOUNT_RESPONSE";
		
		internal static readonly string CREATE_INSTANCE_SESSION_REQUEST = "CREATE_INSTANCE_SESSION_REQUEST";
		internal static readonly string CREATE_INSTANCE_SESSION_RESPONSE = "CREATE_INSTANCE_SESSION_RESPONSE";

		internal static readonly string ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST = "ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_REQUEST";
		internal static readonly string ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE = "ADD_AUTHENTICATION_TO_MASTER_ACCOUNT_RESPONSE";

		internal static readonly string CHANGE_NAME_REQUEST = "CHANGE_NAME_REQUEST";
		internal static readonly string CHANGE_NAME_RESPONSE = "CHANGE_NAME_RESPONSE";

		internal static readonly string TOS_ACCEPT_REQUEST = "TOS_ACCEPT_REQUEST";
		internal static readonly string TOS_ACCEPT_RESPONSE = "TOS_ACCEPT_RESPONSE";
		
		internal static readonly string REMOVE_AUTHENTICATION_METHOD_REQUEST = "REMOVE_AUTHENTICATION_METHOD_REQUEST";
		internal static readonly string REMOVE_AUTHENTICATION_METHOD_RESPONSE = "REMOVE_AUTHENTICATION_METHOD_RESPONSE";
		
		internal static readonly string GET_AUTHENTICATION_METHODS_REQUEST = "GET_AUTHENTICATION_METHODS_REQUEST";
		internal static readonly string GET_AUTHENTICATION_METHODS_RESPONSE = "GET_AUTHENTICATION_METHODS_RESPONSE";

		/// <summary>
		/// Unlike the other groups, the two requests come first and then their two responses.
		/// </summary>
		internal static readonly string GET_LIVEOPS_MESSAGES_REQUEST = "GET_LIVEOPS_MESSAGES_REQUEST";
		internal static readonly string GET_SINGLE_LIVEOPS_MESSAGE_REQUEST = "GET_SINGLE_LIVEOPS_MESSAGE_REQUEST";
		internal static readonly string GET_LIVEOPS_MESSAGES_RESPONSE = "GET_LIVEOPS_MESSAGES_RESPONSE";
		internal static readonly string GET_SINGLE_LIVEOPS_MESSAGE_RESPONSE = "GET_SINGLE_LIVEOPS_MESSAGE_RESPONSE";

		/// <summary>
		/// These four are public, so code outside this assembly can read them; the other fields are
		/// internal.
		/// </summary>
		public static readonly string SET_SUBSCRIBED_TOPICS_REQUEST = "SET_SUBSCRIBED_TOPICS_REQUEST";
		public static readonly string GET_SUBSCRIBED_TOPICS_REQUEST = "GET_SUBSCRIBED_TOPICS_REQUEST";
		public static readonly string SET_SUBSCRIBED_TOPICS_RESPONSE = "SET_SUBSCRIBED_TOPICS_RESPONSE";
		public static readonly string GET_SUBSCRIBED_TOPICS_RESPONSE = "GET_SUBSCRIBED_TOPICS_RESPONSE";

		/// <summary>
		/// The chest identifiers use short texts, GET_CHESTS and BUY_CHESTS with a _RESP suffix,
		/// which do not match their field names.
		/// </summary>
		internal static readonly string GET_CHESTS_REQUEST = "GET_CHESTS";
		internal static readonly string GET_CHESTS_RESPONSE = "GET_CHESTS_RESP";

		internal static readonly string BUY_CHESTS_REQUEST = "BUY_CHESTS";
		internal static readonly string BUY_CHESTS_RESPONSE = "BUY_CHESTS_RESP";
	}
}
