namespace Cymetec
{
	/// <summary>
	/// Names of supported event types that should be on titan dashboard.
	/// If you would like to define custom event types and view on dashboard, 
	/// you may do so by defining 'sys.custom.event1' or 'com.cymetec.mygame.event2' 
	/// in your source code, CreateEvent(eventName, eventvalues). For custom events 
	/// and events being added from Titan SDK, few values we support are :
	/// transaction events, appopen, fte, level up etc : as below 
	/// Eg : 
	/// var eventValues = new System.Collections.Generic.Dictionary();
	/// eventValues.Add("k1", "v1");
	/// eventValues.Add("k2", "v2");
	/// var gameTransactionEvent = new TitanGameTransactionEvent();
	/// gameTransactionEvent.itemId = "coins";
	/// gameTransactionEvent.ledgerId = 100.5m;
	/// gameTransactionEvent.quantity = 10.0m;
	/// gameTransactionEvent.itemBalance = 10000;
	/// gameTransactionEvent.context = "super happy fun level";
	/// gameTransactionEvent.transactionId = "123456";
	/// CreateEvent("sys.custom.event2");
	/// CreateEvent("com.cymetec.mygame.event2", eventValues);
	/// CreateEvent(gameTransactionEvent);
	/// </summary>
	public static class AnalyticsSystemNames
	{
		/// <summary>
		/// These are const, so their values are copied into the calling assemblies. A changed value
		/// only takes effect once those assemblies are rebuilt.
		/// </summary>
		public const string DeviceInfoAdvertisingIdentifierKey = "sys.advertising_id";
		
		public const string DeviceInfoIdentifierForVendorKey = "sys.vendor_id";
		
		public const string DeviceInfoImei = "sys.imei";
		public const string DeviceInfoMacAddress = "sys.mac_address";
		public const string DeviceInfoSerial = "sys.serial";
		public const string DeviceInfoAndroidId = "sys.android_id";
		
		public const string DeviceInfoPlatformKey = "sys.platform";
		public const string DeviceInfoVersionKey = "sys.version";
		/// <summary>
		/// Same string as DeviceInfoSDKVersion, so both names address one key and a dictionary
		/// keeps only one entry.
		/// </summary>
		public const string DeviceInfoSDKVersionKey = "sys.sdk_version";
		public const string DeviceInfoOSVersionKey = "sys.os_version";
		public const string DeviceInfoDeviceKey = "sys.device";
		public const string DeviceInfoModelKey = "sys.model";
		public const string DeviceInfoLocaleKey = "sys.locale";
		public const string DeviceInfoLatKey = "sys.lat";
		public const string DeviceInfoLngKey = "sys.lng";
		public const string DeviceInfoAgeKey = "sys.age";
		public const string DeviceInfoGenderKey = "sys.gender";
		public const string DeviceInfoUserIDKey = "sys.user_id";
		public const string DeviceInfoFacebookIDKey = "sys.facebook_id";
		public const string DeviceInfoStore = "sys.store";
		public const string DeviceInfoPushEnabled = "sys.push_enabled";
		public const string DeviceInfoPushToken = "sys.push_token";
		public const string DeviceInfoBundle = "sys.bundle";
		public const string DeviceInfoAppVersion = "sys.app_version";
		public const string DeviceInfoBuildType = "sys.build";
		public const string DeviceInfoSDKVersion = "sys.sdk_version";
		public const string DeviceInfoVersionCodeKey = "sys.android_version_code";
		public const string DeviceInfoClientGeneratedIdentifierKey = "sys.client_generated_id";
		public const string DeviceInfoNetworkStateKey = "sys.network_state";
		/// <summary>
		/// Separate from DeviceInfoAdvertisingIdentifierKey, so both can be sent side by side.
		/// </summary>
		public const string DeviceInfoGooglePlayAdIdKey = "sys.google_advertising_id";
        public const string DeviceInfoSystemMemory = "sys.system_memory";
		public const string DeviceInfoGraphicsMemory = "sys.graphics_memory";

		// App Events
		public const string Install = "sys.install";
		public const string AppOpen = "sys.app_open";
		public const string FTEFlow = "sys.fte_flow";
		public const string LevelUp = "sys.level_up";
		
		public const string Payment = "sys.payment";
		public const string Registration = "sys.registration";
		public const string GameTransaction = "sys.game_transaction";
		public const string Viral = "sys.viral";
		public const string Promo = "sys.promo";
		public const string Achievement = "sys.achievement";
		public const string Connect = "sys.connect";
		public const string Ad = "sys.ad";
		public const string AdController = "sys.ad_controller";
		public const string AirshipChannel = "sys.airship_channel";
		public const string AirshipRegister = "sys.airship_register";
		
		// Transaction Event Param Keys
		public const string ParamTxnType = "transaction_type";
		public const string ParamTxnMemo = "memo";
		/// <summary>
		/// Ends with '/', so appending a name gives keys such as "sys.item/coins" or
		/// "sys.balance/coins".
		/// </summary>
		public const string ParamTxnItemName = "sys.item/";
		public const string ParamTxnBalanceName = "sys.balance/";
		
		// App Open Parameters
		public const string ParamAppOpenLevel = "level";
		public const string ParamAppOpenWarmStart = "is_warm_start";

		// FTE Parameters
		public const string ParamFteStep = "step";
		public const string ParamFteComplete = "fte_complete";
		public const string ParamFteSkip = "skip";
		public const string ParamFteDuration = "duration";

		// Shared Parameters for Level Up 
		public const string ParamLevelUpPreviousLevel = "previous_level";
		/// <summary>
		/// Same "level" key as ParamAppOpenLevel, so level up and app open report the level under
		/// one name.
		/// </summary>
		public const string ParamLevelUpNewLevel = "level";
		/// <summary>
		/// Unlike its neighbours, this is a value and not a parameter key: the ISO 4217 code for US
		/// dollars.
		/// </summary>
		public const string UsdCurrency = "USD";

		// Shared parameters for iap and iapfailed
		public const string ParamPaymentSuccess = "success";
		/// <summary>
		/// "error" is also ParamRegError, and "context" is shared with ParamGameTransactionContext.
		/// Payment, registration and game transaction parameters overlap on these keys.
		/// </summary>
		public const string ParamPaymentError = "error";
		public const string ParamPaymentAmountUS = "amount_us";
		public const string ParamPaymentLocalCurrencyType = "local_currency_type";
		public const string ParamPaymentAmountLocal = "amount_local";
		public const string ParamPaymentSpecialId = "special_id";
		public const string ParamPaymentSpecial = "special";
		public const string ParamPaymentStoreSku = "store_sku";
		public const string ParamPaymentGameSku = "game_sku";
		public const string ParamPaymentPaymentId = "payment_id";
		public const string ParamPaymentContext = "context";

        // Shared Parameters for GameTransaction
        public const string ParamGameTransactionTransactionId = "titan_transaction_id";
        public const string ParamGameTransactionItemId = "item_id";
        public const string ParamGameTransactionItemQuantity = "quantity";
        public const string ParamGameTransactionItemBalance = "balance";
        public const string ParamGameTransactionType = "transaction_type";
        public const string ParamGameTransactionContext = "context";
        public const string ParamGameTransactionLedgerId = "ledger_id";
        public const string ParamGameTransactionMemo = "memo";
        public const string ParamGameTransactionCategoryId = "item_category_id";

		// Shared parameters for registration
		public const string ParamRegEmail = "email";
		public const string ParamRegType = "registration_type";
		public const string ParamRegError = "error";
		public const string ParamRegIsNew = "is_new";

		// Shared parameters for viral
		public const string ParamViralType = "viral_type";

		// Shared parameters for promo
		public const string ParamPromoAction = "action";
		public const string ParamPromoType = "type";
		public const string ParamPromoId = "promo_id";

		// Shared parameters for achievement
		public const string ParamAchievementId = "achievement_id";
		public const string ParamAchievementName = "achievement_name";
		public const string ParamAchievementSystem = "achievement_system";

		// Shared parameters for connect
		public const string ParamConnection = "connection";
		public const string ParamConnectFirstName = "first_name";
		public const string ParamConnectLastName = "last_name";
		public const string ParamConnectGender = "gender";
		public const string ParamConnectDateOfBirthYear = "birth_year";
		public const string ParamConnectDateOfBirthMonth = "birth_month";
		public const string ParamConnectDateOfBirthDay = "birth_day";
		/// <summary>
		/// Full date key, alongside the separate year, month and day keys above; both forms exist.
		/// </summary>
		public const string ParamConnectDateOfBirth = "birthday";
		public const string ParamConnectId = "id";
		public const string ParamConnectEmail = "email";

		// Shared parameters for ad info event
		public const string paramChannelId = "channel_id";
		public const string ParamAdEvent = "ad_event";
		public const string ParamAdIsBackfill = "is_backfill"; // if loaded via premium partner
		public const string ParamAdFailureReason = "ad_failure_reason";
		public const string ParamAdNetwork = "ad_network";
		public const string ParamAdType = "ad_type";
	}
}
