using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Cymetec.UrbanAirship;

namespace Cymetec {

    /// <summary>
    /// Cymetec platform.
    /// </summary>
    public class CymetecPlatform : MonoBehaviour, IAirshipService {

        /// <summary>
        /// The pref key for storing the total amount paid by this user in usd.
        /// </summary>
        private const string totalPaymentsPrefKey = "CymetecProfile.P";

        /// <summary>
        /// The pref key for storing the player's level.
        /// </summary>
        private const string playerLevelPrefKey = "CymetecProfile.Level";

        /// <summary>
        /// The pref key for storing the player's email.
        /// </summary>
        private const string emailPrefKey = "CymetecProfile.Email";

        /// <summary>
        /// The pref key for storing the player's first name.
        /// </summary>
        private const string firstNamePrefKey = "CymetecProfile.FirstName";

        /// <summary>
        /// The pref key for storing the player's user id.
        /// </summary>
        private const string userIdPrefKey = "CymetecProfile.UserId";

        /// <summary>
        /// The pref key for storing the player's username.
        /// </summary>
        private const string usernamePrefKey = "CymetecProfile.Username";

        /// <summary>
        /// The c0 helpshift spend bucket.
        /// </summary>
        private const string C0 = "c0";
        /// <summary>
        /// The c1 helpshift spend bucket.
        /// </summary>
        private const string C1 = "c1";
        /// <summary>
        /// The c2 helpshift spend bucket.
        /// </summary>
        private const string C2 = "c2";
        /// <summary>
        /// The c3 helpshift spend bucket.
        /// </summary>
        private const string C3 = "c3";
        /// <summary>
        /// The c4 helpshift spend bucket.
        /// </summary>
        private const string C4 = "c4";
        /// <summary>
        /// The c5 helpshift spend bucket.
        /// </summary>
        private const string C5 = "c5";
        /// <summary>
        /// The c6 helpshift spend bucket.
        /// </summary>
        private const string C6 = "c6";

        /// <summary>
        /// Lower bound for c6 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_5_THRESHOLD = 2000 * 100;

        /// <summary>
        /// Lower bound for c5 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_4_THRESHOLD = 500 * 100;

        /// <summary>
        /// Lower bound for c4 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_3_THRESHOLD = 200 * 100;

        /// <summary>
        /// Lower bound for c3 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_2_THRESHOLD = 50 * 100;

        /// <summary>
        /// Lower bound for c2 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_1_THRESHOLD = 5 * 100;

        /// <summary>
        /// Lower bound for c1 helpshift spend bucket.
        /// </summary>
        private const int SPEND_BUCKET_0_THRESHOLD = 0;

        /// <summary>
        /// The platform sdkConfig.
        /// </summary>
        private CymetecPlatformConfig sdkConfig;

        /// <summary>
        /// The Cymetec platform singleton instance.
        /// </summary>
        static private CymetecPlatform instance = null;

        /// <summary>
        /// The ads manager.
        /// </summary>
        private AdsManager adsManager;


        /// <summary>
        /// The experiments service.
        /// </summary>
        private ExperimentService experimentsService;

        /// <summary>
        /// Whether urban airship is active.
        /// </summary>
        private bool isAirshipActive;

        /// <summary>
        /// Whether leanplum is active.
        /// </summary>
        private bool isLeanplumActive;

        /// <summary>
        /// Boolean flag used to fire Variables loaded only once.
        /// </summary>
        private bool firedVariablesLoaded = false;

        /// <summary>
        /// Boolean used to fire content loaded only once.
        /// </summary>
        private bool firedContentDownloaded = false;

        /// <summary>
        /// The titan device token.
        /// </summary>
        private string deviceToken = string.Empty;

        /// <summary>
        /// The extra help tags.
        /// </summary>
        private HashSet<string> extraHelpTags = new HashSet<string>();
        /// <summary>
        /// The extra help metadata.
        /// </summary>
        private Dictionary<string, string> extraHelpMetadata = new Dictionary<string, string>();

        /// <summary>
        /// The helpshift metadata.
        /// </summary>
        private Dictionary<string, object> helpshiftMetadata = new Dictionary<string, object>();

        /// <summary>
        /// The pending deep link requests.
        /// </summary>
        private List<Uri> pendingDeepLinkRequests = new List<Uri>();

        /// <summary>
        /// Occurs when a deep link is requested.
        /// </summary>
        public event Action<Uri> OnDeepLinkRequested;

        /// <summary>
        /// Occurs when a help notification count has been received.
        /// </summary>
        public event Action<int> OnHelpNotificationCountReceived;

        /// <summary>
        /// Occurs when remote notification data has been received.
        /// </summary>
        public event Action<Dictionary<string, object>> OnRemoteNotificationDataReceived;

        public event Action OnVariablesLoaded;
        public event Action OnContentDownloaded;

        /// <summary>
        /// Gets the number of help shift notifications.
        /// </summary>
        /// <value>The help shift notification count.</value>
        public int HelpShiftNotificationCount { get; private set; }

        /// <summary>
        /// Gets the cymetec platform singleton instance.
        /// </summary>
        /// <value>The instance.</value>
        static public CymetecPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    // see if there's a CymetecPlatform instance in the scene already
                    instance = FindObjectOfType(typeof(CymetecPlatform)) as CymetecPlatform;

                    // if there's no CymetecPlatform instance in the scene, create one
                    if (instance == null) {
                        instance = new GameObject("CymetecPlatform", typeof(CymetecPlatform)).GetComponent<CymetecPlatform>();
                       
                        // make sure the instance isn't destroyed on level changes
                        DontDestroyOnLoad(instance.gameObject);
                    }
                }

                GameObject tracker = GameObject.Find("MobileAppTracker");
                if (tracker == null) {
                  tracker = new GameObject("MobileAppTracker", typeof(global::MATSDK.MATBinding), typeof(global::MATSDK.MATDelegate));
                  DontDestroyOnLoad(tracker);
                }

                return CymetecPlatform.instance;
            }
        }

        /// <summary>
        /// Loads the platform config and initializes the platform.
        /// </summary>
        private void Awake() {
            sdkConfig = CymetecPlatformConfig.LoadFromResources();
            experimentsService = this.GetComponent<ExperimentService>();
            if(experimentsService == null) {
                // find the experiment service if it's been deffered
                experimentsService = FindObjectOfType<ExperimentService>();
                if (experimentsService == null) {
                    // create a new leanplum service and attach it to our game object
                    experimentsService = this.gameObject.AddComponent<ExperimentService>();
                }
            }

            if (!string.IsNullOrEmpty(sdkConfig.AppKey)) {
                InternalInitialize(sdkConfig.AppKey);
            } else {
                SPLogger.LogError("The Cymetec platform has not been configured. Please use the Cymetec menu in the editor to configure it. Cymetec integrations will not work until that's done.");
            }
        }

        /// <summary>
        /// Gets the persisted player level.
        /// </summary>
        /// <value>The persisted player level.</value>
        private string PersistedPlayerLevel {
            get {
                return PlayerPrefs.GetString(playerLevelPrefKey, null);
            }
            set {
                PlayerPrefs.SetString(playerLevelPrefKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Gets the device token.
        /// </summary>
        /// <value>The device token.</value>
        public string DeviceToken {
            get {
                return deviceToken;
            }
        }

        /// <summary>
        /// Gets the non mobile bundle identifier.
        /// </summary>
        /// <value>The non mobile bundle identifier.</value>
        public string NonMobileBundleId {
            get {
                return sdkConfig.nonMobileBundleId;
            }
        }

        /// <summary>
        /// Gets the get sDK config.
        /// </summary>
        /// <value>The get sDK config.</value>
        public CymetecPlatformConfig SDKConfig {
            get {
                return sdkConfig;
            }
        }

        /// <summary>
        /// Uninstalls analytics.
        /// </summary>
        public void UninstallAnalytics() {
            AnalyticsService.Instance.Uninstall();
        }

        /// <summary>
        /// Internals the initialize.
        /// </summary>
        /// <param name="appConfigKey">App sdkConfig key.</param>
        private void InternalInitialize(string appConfigKey) {
            if (sdkConfig == null || !sdkConfig.IsValid) {
                SPLogger.LogError("Error parsing CymetecPlatform Config Key - please use the Cymetec menu in the editor to properly configure the Cymetec platform");
                return;
            }

            isAirshipActive = !string.IsNullOrEmpty(sdkConfig.AirshipDevKey) &&
                !string.IsNullOrEmpty(sdkConfig.AirshipProdKey) &&
                !string.IsNullOrEmpty(sdkConfig.AirshipGsmSenderId);

            isLeanplumActive = !string.IsNullOrEmpty(sdkConfig.LeanplumAppId);

            AttributionWrapper.Instance.Initialize(sdkConfig.AttributionConfig, sdkConfig.combinedMATUserIdDeviceToken);

            AnalyticsBuildType analyticsBuildType = sdkConfig.ProductionMode ? AnalyticsBuildType.Production : AnalyticsBuildType.Debug;
            AnalyticsService.ApiKey = sdkConfig.TitanKey;
            AnalyticsService.CollectorUrl = sdkConfig.TitanUrl;
            AnalyticsService.BuildType = analyticsBuildType;

            AnalyticsService.OnDeviceTokenReceived += (token) => {
                this.deviceToken = token;
                ErrorReporter.SetTitanDeviceToken(token);
                AttributionWrapper.Instance.SetTitanDeviceToken(token);
                this.experimentsService.SetTitanToken(token);
                Helpshift.HelpshiftSdk.getInstance().setUserIdentifier(token); //For Helpshift metric collection
            };

            AnalyticsService.Instantiate(this.gameObject);

            if (isAirshipActive) {
                UrbanAirship.UrbanAirship.Instance.OnDeepLinkRequested += (url) => {
                    if (OnDeepLinkRequested != null) {
                        OnDeepLinkRequested(url);
                    }
                };
            }

            var hsAppId = String.IsNullOrEmpty(sdkConfig.HelpshiftAndroidAppId) ? sdkConfig.HelpshiftAppId : sdkConfig.HelpshiftAndroidAppId;
            Helpshift.HelpshiftSdk.getInstance().install(sdkConfig.HelpshiftApiKey, sdkConfig.HelpshiftDomain, hsAppId, new Dictionary<string, string>(){
                {"unityGameObject", this.gameObject.name},
                {"enableDialogUIForTablets", "yes"},
                {"enableInAppNotification", "yes"}
            });
#if UNITY_ANDROID
            AndroidJavaClass scp = new AndroidJavaClass("com.cymetec.unity.CymetecUnityActivity");
            try {
                if (scp.CallStatic<bool>("isAdmAvailable")) {
                    scp.CallStatic("registerWithAdm");
                } else {
                    //if leanplum is active move gcm notification to there
                    string gcmSenderId = isLeanplumActive ? sdkConfig.LeanplumGcmSenderId : sdkConfig.AirshipGsmSenderId;
                    if (!string.IsNullOrEmpty(gcmSenderId)) {
                        scp.CallStatic("setGcmSenderId", gcmSenderId);
                    }
                }
            } finally {
                if (scp != null) {
                    scp.Dispose();
                }
            }
#endif

            StartCoroutine(SetupDeferred());
            StartCoroutine(ServicePendingDeepLinkRequests());
            experimentsService.OnVariablesLoaded += () => {
                if(OnVariablesLoaded != null) {
                    firedVariablesLoaded = true;
                    OnVariablesLoaded();
                }
            };
            experimentsService.OnContentDownloaded += () => {
                if(OnContentDownloaded != null) {
                    firedContentDownloaded = true;
                    OnContentDownloaded();
                }
            };
            experimentsService.Init(sdkConfig, sdkConfig.ProductionMode);
            StartCoroutine(DeferredFireExperimentEvents());

            if (!string.IsNullOrEmpty(sdkConfig.HockeyAppIdiOS)) {
                ErrorReporter.Init(sdkConfig, deviceToken);
                Application.RegisterLogCallback(HandleLog);
            }
        }

        /// <summary>
        /// Handles Unity log output.
        /// </summary>
        /// <param name="condition">Condition.</param>
        /// <param name="stackTrace">Stack trace.</param>
        /// <param name="type">Type.</param>
        private void HandleLog(string condition, string stackTrace, LogType type) {
            if (type == LogType.Assert ||
                type == LogType.Error ||
                type == LogType.Exception) {
                TrackCustomEvent("app_error", "message", condition, "stacktrace", stackTrace, "type", type.ToString().ToLowerInvariant(), "source", "client");

                var hockeyAppId = this.sdkConfig.HockeyAppIdOther;
#if UNITY_ANDROID
                hockeyAppId = this.sdkConfig.HockeyAppIdAndroid;
#endif

                ErrorReporter.ReportError(hockeyAppId, condition, stackTrace, type.ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// Defer the firing of variables loaded and content downloaded
        /// until after they subscribe via the props.
        /// </summary>
        /// <returns>The fire experiment events.</returns>
        private IEnumerator DeferredFireExperimentEvents() {
            if (deviceToken != null) {
                yield return null;//safety delay before initing exp service, to resolve issues with content updates in Leanplum.
                experimentsService.SetTitanToken(deviceToken);
                yield return null;//another safety delay if experimentsService poops out, without some delay after - its callback doesn't get 
                //executed as experimentsService's smack dab onStart update.

                if (experimentsService.AreVariablesLoaded && !firedVariablesLoaded && OnVariablesLoaded != null) {
                    OnVariablesLoaded();
                }
                if (experimentsService.IsContentDownloaded && !firedContentDownloaded && OnContentDownloaded != null) {
                    OnContentDownloaded();
                }
            }
        }

        /// <summary>
        /// Initialize the specified appConfigKey.
        /// </summary>
        /// <param name="appConfigKey">App Config Key</param>
        public void Initialize(string appConfigKey) {
            InternalInitialize(appConfigKey);
        }

        /// <summary>
        /// Failed to retrieve unique device identifier from Titan
        /// </summary>
        /// <param name="errorMsg">Error message.</param>
        public void TitanDeviceTokenFailed(string errorMsg) {
            SPLogger.LogWarning("Cymetecplatform - Titan device_token error");
            AttributionWrapper.Instance.SetTitanDeviceToken(string.Empty);
        }

        /// <summary>
        /// Tracks the application open. log as many pairs of Name-Value as desired,
        /// They will be automatically interpreted as AN_name properties attached to the event
        /// </summary>
        /// <param name="extras">variable list of NAME-VALUE pairs </param>
        public void TrackAppOpen(params object[] extras) {
            AnalyticsService.Instance.TrackAppOpen(PersistedPlayerLevel, extras);
        }

        /// <summary>
        /// Tracks the application open.
        /// </summary>
        /// <param name="extras">Extra event context parameters</param>
        public void TrackAppOpen(Dictionary<string,object> extras) {
            TrackAppOpen(Flatten(extras));
        }

        /// <summary>
        /// Track the different steps of the first time experience.
        /// </summary>
        /// <param name="step">Current Step</param>
        /// <param name="fteComplete">If true, indicates that the user has completed the first time experience flow.</param>
        /// <param name="skipped">If true, indicates that the user has skipped all or most of the first time experience.</param>
        /// <param name="duration">Duration of time (seconds) spent in first time experience.</param>
        /// <param name="extras">Extras.</param>
        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration, params object[] extras) {
            AnalyticsService.Instance.TrackFirstTimeExperienceFlow(step, fteComplete, skipped, duration, extras);
            if (fteComplete) {
                AttributionWrapper.Instance.TrackTutorialComplete();
            }
            experimentsService.TrackFteFlow(step, fteComplete, skipped, duration);
        }

        /// <summary>
        /// Track the different steps of the first time experience.
        /// </summary>
        /// <param name="step">Current Step</param>
        /// <param name="fteComplete">If true, indicates that the user has completed the first time experience flow.</param>
        /// <param name="skipped">If true, indicates that the user has skipped all or most of the first time experience.</param>
        /// <param name="duration">Duration of time (seconds) spent in first time experience.</param>
        /// <param name="extras">Extras.</param>
        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration, Dictionary<string,object> extras) {
            TrackFteFlow(step, fteComplete, skipped, duration, Flatten(extras));
        }

        /// <summary>
        /// Tracks the login.
        /// </summary>
        /// <param name="loginType">Login type. eg: background, foreground, deeplink</param>
        public void TrackLogin(string loginType) {
            if (string.IsNullOrEmpty(loginType)) {
                SPLogger.LogWarning("Login Type can not be null or empty");
                return;
            }
            AttributionWrapper.Instance.TrackLogin(loginType);
            experimentsService.TrackLogin(loginType);
        }

        /// <summary>
        /// Tracks the game transaction.
        /// </summary>
        /// <param name="transactionType">Transaction type. Eg: ExchangeCurrency, SpendEnergy, UnlockFeature.</param>
        /// <param name="context">Context. Eg: Forge</param>
        /// <param name="ledgerId">Deprecated.</param>
        /// <param name="memo">Memo.</param>
        /// <param name="itemIds">Item identifiers.</param>
        /// <param name="itemCategoryIds">Item category identifiers.</param>
        /// <param name="itemBalances">Item balances.</param>
        /// <param name="itemBalanceChanges">Item balance changes.</param>
        /// <param name="extras">Extras.</param>
        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, params object[] extras) {
            AnalyticsService.Instance.TrackGameTransaction(transactionType, context,
                ledgerId,
                memo,
                itemIds,
                itemCategoryIds,
                itemBalances,
                itemBalanceChanges, extras);
        }

        /// <summary>
        /// Tracks the game transaction.
        /// </summary>
        /// <param name="transactionType">Transaction type. Eg: ExchangeCurrency, SpendEnergy, UnlockFeature.</param>
        /// <param name="context">Context. Eg: Forge</param>
        /// <param name="ledgerId">Deprecated.</param>
        /// <param name="memo">Memo.</param>
        /// <param name="itemIds">Item identifiers.</param>
        /// <param name="itemCategoryIds">Item category identifiers.</param>
        /// <param name="itemBalances">Item balances.</param>
        /// <param name="itemBalanceChanges">Item balance changes.</param>
        /// <param name="extras">Extras.</param>
        public void TrackGameTransaction(string transactionType, string context, string ledgerId, string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, Dictionary<string,object> extras) {
            TrackGameTransaction(transactionType, context,
                ledgerId,
                memo,
                itemIds,
                itemCategoryIds, 
                itemBalances,
                itemBalanceChanges,
                Flatten(extras));
        }

        /// <summary>
        /// Tracks the payment.
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        /// <param name="error">Error description on failure.</param>
        /// <param name="amountLocal">Amount Local currency cents. Example: $2.25 --> 225</param>
        /// <param name="amountUs">Amount US currency cents. Example: $2.25 --> 225</param>
        /// <param name="localCurrencyName">Local currency name.</param>
        /// <param name="special">String indicating if this is a special starter pack promo or launch pad was used. <see cref="CymetecPlatformConstants.SPECIAL"/> </param>
        /// <param name="specialId">Special identifier.</param>
        /// <param name="storeSku">IAP store sku. Example: com.cymetec.skyshow.commodity.199</param>
        /// <param name="gameSku">Game sku.</param>
        /// <param name="paymentId">Store payment id.</param>
        /// <param name="context">Context.</param>
        /// <param name="extras">Extras.</param>
        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, params object[] extras) {
            AnalyticsService.Instance.TrackPayment(success, error, amountLocal, amountUs, localCurrencyName, special, specialId, storeSku, gameSku, paymentId, context, extras);
            if (success) {
                if (amountUs > 0) {
                    int spentUSD = 0;
                    if (PlayerPrefs.HasKey(totalPaymentsPrefKey)) {
                        // Read existing player prefs
                        spentUSD = PlayerPrefs.GetInt(totalPaymentsPrefKey);
                    }
                    spentUSD = spentUSD + amountUs;
                    PlayerPrefs.SetInt(totalPaymentsPrefKey, spentUSD);
                }
                string hasSpecial = special == null ? string.Empty : special;
                AttributionWrapper.Instance.TrackIap(hasSpecial, storeSku, amountLocal, localCurrencyName);
                experimentsService.TrackPayment(success, error, amountLocal, amountUs, localCurrencyName, special, specialId, storeSku, gameSku, paymentId, context);
            }
        }

        /// <summary>
        /// Tracks the payment.
        /// </summary>
        /// <param name="success">If set to <c>true</c> success.</param>
        /// <param name="error">Error description on failure.</param>
        /// <param name="amountLocal">Amount Local currency cents. Example: $2.25 --> 225</param>
        /// <param name="amountUs">Amount US currency cents. Example: $2.25 --> 225</param>
        /// <param name="localCurrencyName">Local currency name.</param>
        /// <param name="special">String indicating if this is a special starter pack promo or launch pad was used. <see cref="CymetecPlatformConstants.SPECIAL"/> </param>
        /// <param name="specialId">Special identifier.</param>
        /// <param name="storeSku">IAP store sku. Example: com.cymetec.skyshow.commodity.199</param>
        /// <param name="gameSku">Game sku.</param>
        /// <param name="paymentId">Store payment id.</param>
        /// <param name="context">Context.</param>
        /// <param name="extras">Extras.</param>
        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context, Dictionary<string,object> extras) {
            TrackPayment(success, error, amountLocal, amountUs, localCurrencyName, special, specialId, storeSku, gameSku, paymentId, context, Flatten(extras));
        }

        /// <summary>
        /// Tracks the level up.
        /// </summary>
        /// <param name="level">New Level Name.</param>
        /// <param name="extras">Extras.</param>
        public void TrackLevelUp(string level, params object[] extras) {
            if (string.IsNullOrEmpty(level)) {
                SPLogger.LogWarning("Level can not be null or empty");
                return;
            }
            AnalyticsService.Instance.TrackLevelUp(PersistedPlayerLevel, level, extras);
            AttributionWrapper.Instance.TrackLevelUp(PersistedPlayerLevel, level);
            PersistedPlayerLevel = level;
            experimentsService.TrackLevelUp(level);
        }

        /// <summary>
        /// Tracks the level up.
        /// </summary>
        /// <param name="level">New Level Name.</param>
        /// <param name="extras">Extras.</param>
        public void TrackLevelUp(string level, Dictionary<string,object> extras) {
            TrackLevelUp(level, Flatten(extras));
        }

        /// <summary>
        /// Tracks the registration.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="registrationType">Registration type.</param>
        /// <param name="error">Error.</param>
        /// <param name="isNew">If set to <c>true</c> is new.</param>
        /// <param name="extras">Extras.</param>
        public void TrackRegistration(string email, string registrationType, string error, bool isNew, params object[] extras) {
            AnalyticsService.Instance.TrackRegistration(email, registrationType, error, isNew, extras);
            // Successfully created a new account
            if (string.IsNullOrEmpty(error)) {
                PlayerPrefs.SetString(emailPrefKey, email);
                AttributionWrapper.Instance.TrackNewAccountCreated();
                if (!string.IsNullOrEmpty(email)) {
                    AttributionWrapper.Instance.SetUserEmail(email);
                }
                Helpshift.HelpshiftSdk.getInstance().setNameAndEmail(null, email);
                experimentsService.TrackRegistration(email, registrationType, error, isNew);
            }
        }

        /// <summary>
        /// Tracks the registration.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="registrationType">Registration type.</param>
        /// <param name="error">Error.</param>
        /// <param name="isNew">If set to <c>true</c> is new.</param>
        /// <param name="extras">Extras.</param>
        public void TrackRegistration(string email, string registrationType, string error, bool isNew, Dictionary<string,object> extras) {
            TrackRegistration(email, registrationType, error, isNew, Flatten(extras));
        }

        /// <summary>
        /// Tracks the viral.
        /// </summary>
        /// <param name="viralType">Viral type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackViral(string viralType, params object[] extras) {
            AnalyticsService.Instance.TrackViral(viralType, extras);
            if (string.Equals("Facebook", viralType, StringComparison.CurrentCultureIgnoreCase)) {
                AttributionWrapper.Instance.TrackSentFacebookInvite();
            } else if (string.Equals("SMS", viralType, StringComparison.CurrentCultureIgnoreCase)) {
                AttributionWrapper.Instance.TrackSentSmsInvite();
            }
        }

        /// <summary>
        /// Tracks the viral.
        /// </summary>
        /// <param name="viralType">Viral type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackViral(string viralType, Dictionary<string,object> extras) {
            TrackViral(viralType, Flatten(extras));
        }

        /// <summary>
        /// Tracks the promo.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="type">Type.</param>
        /// <param name="promoId">Promo id.</param>
        /// <param name="extras">Extras.</param>
        public void TrackPromo(string action, string type, string promoId, params object[] extras) {
            AnalyticsService.Instance.TrackPromo(action, type, promoId, extras);
        }

        /// <summary>
        /// Tracks the promo.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="type">Type.</param>
        /// <param name="promoId">Promo id.</param>
        /// <param name="extras">Extras.</param>
        public void TrackPromo(string action, string type, string promoId, Dictionary<string,object> extras) {
            TrackPromo(action, type, promoId, Flatten(extras));
        }

        /// <summary>
        /// Tracks the achievement.
        /// </summary>
        /// <param name="achievementId">Achievement identifier.</param>
        /// <param name="name">Name.</param>
        /// <param name="achievementSystem">Achievement system.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAchievement(string achievementId, string name, string achievementSystem, params object[] extras) {
            AnalyticsService.Instance.TrackAchievement(achievementId, name, achievementSystem, extras);
            experimentsService.TrackAchievement(achievementId, name, achievementSystem);
        }

        /// <summary>
        /// Tracks the achievement.
        /// </summary>
        /// <param name="achievementId">Achievement identifier.</param>
        /// <param name="name">Name.</param>
        /// <param name="achievementSystem">Achievement system.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAchievement(string achievementId, string name, string achievementSystem, Dictionary<string,object> extras) {
            TrackAchievement(achievementId, name, achievementSystem, Flatten(extras));
        }

        /// <summary>
        /// Tracks the connect.
        /// </summary>
        /// <param name="connection">Type of login service used (facebook, googleservice, email, none).</param>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="birthYear">Birth year. This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="birthMonth">Birth month.  This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="birthDay">Birth day.  This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="id">Facebook ID (if connecting with Facebook)</param>
        /// <param name="email">Email. Required.</param>
        /// <param name="extras">Extras.</param>
        public void TrackConnect(string connection, string firstName, string lastName, CymetecPlatformEnums.Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email, params object[] extras) {
            PlayerPrefs.SetString(firstNamePrefKey, firstName);
            if (!string.IsNullOrEmpty(email)) {
                PlayerPrefs.SetString(emailPrefKey, email);
            }
            AnalyticsService.Instance.TrackConnect(connection, firstName, lastName, (Gender)gender, birthYear, birthMonth, birthDay, id, email, extras);
            AttributionWrapper.Instance.SetGender(gender);
            if (!string.IsNullOrEmpty(email)) {
                AttributionWrapper.Instance.SetUserEmail(email);
                Helpshift.HelpshiftSdk.getInstance().setNameAndEmail(firstName, email);
            }
            experimentsService.TrackConnect(connection, firstName, lastName, gender, birthYear, birthMonth, birthDay, id, email);
        }

        /// <summary>
        /// Tracks the connect.
        /// </summary>
        /// <param name="connection">Type of login service used. Eg: Facebook, GoogleService, Email, None</param>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="gender">Gender.</param>
        /// <param name="birthYear">Birth year. This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="birthMonth">Birth month.  This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="birthDay">Birth day.  This has been deprecated for some time, but is still here in the managers for historical purposes.</param>
        /// <param name="id">ID connected with login service (Facebook id, Google Service id, etc..)</param>
        /// <param name="email">Email. Required.</param>
        /// <param name="extras">Extras.</param>
        public void TrackConnect(string connection, string firstName, string lastName, CymetecPlatformEnums.Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email, Dictionary<string,object> extras) {
            TrackConnect(connection, firstName, lastName, gender, birthYear, birthMonth, birthDay, id, email, Flatten(extras));
        }

        /// <summary>
        /// Tracks an ad impression, click, completion, or failed event.
        /// </summary>
        /// <param name="adEvent">Ad event.</param>
        /// <param name="isBackfill">If set to <c>true</c> is backfill.</param>
        /// <param name="adFailureReason">Ad failure reason.</param>
        /// <param name="adNetwork">Ad network.</param>
        /// <param name="adType">Ad type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, params object[] extras) {
            AnalyticsService.Instance.TrackAd(adEvent, isBackfill, adFailureReason, adNetwork, adType, extras);
        }

        /// <summary>
        /// Tracks an ad impression, click, completion, or failed event.
        /// </summary>
        /// <param name="adEvent">Ad event.</param>
        /// <param name="isBackfill">If set to <c>true</c> is backfill.</param>
        /// <param name="adFailureReason">Ad failure reason.</param>
        /// <param name="adNetwork">Ad network.</param>
        /// <param name="adType">Ad type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, Dictionary<string,object> extras) {
            TrackAd(adEvent, isBackfill, adFailureReason, adNetwork, adType, Flatten(extras));
        }

        /// <summary>
        /// Tracks an ad controller event.
        /// </summary>
        /// <param name="adEvent">Ad event.</param>
        /// <param name="adFailureReason">Ad failure reason.</param>
        /// <param name="adNetwork">Ad network.</param>
        /// <param name="adType">Ad type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, params object[] extras) {
            AnalyticsService.Instance.TrackAdController(adEvent, adFailureReason, adNetwork, adType, extras);
        }

        /// <summary>
        /// Tracks an ad controller event.
        /// </summary>
        /// <param name="adEvent">Ad event.</param>
        /// <param name="adFailureReason">Ad failure reason.</param>
        /// <param name="adNetwork">Ad network.</param>
        /// <param name="adType">Ad type.</param>
        /// <param name="extras">Extras.</param>
        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, Dictionary<string,object> extras) {
            TrackAdController(adEvent, adFailureReason, adNetwork, adType, Flatten(extras));
        }

        /// <summary>
        /// Tracks the airship channel id.
        /// </summary>
        /// <param name="channelId">Channel id.</param>
        public void TrackAirshipChannel(string channelId) {
            if (isAirshipActive) {
                AnalyticsService.Instance.TrackAirshipChannel(channelId);
            }
        }

        /// <summary>
        /// Tracks the airship channel id when the device first registers with Airship.
        /// </summary>
        /// <param name="channelId">Channel id.</param>
        public void TrackAirshipRegister(string channelId) {
            if (isAirshipActive) {
                AnalyticsService.Instance.TrackAirshipRegister(channelId);
            }
        }

        /// <summary>
        /// Track uses CustomEvents; Do not create a new CampaignEvent for your game without consulting the CPO
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="extras">Extras.</param>
        public void TrackCustomEvent(string eventName, params object[] extras) {
            AnalyticsService.Instance.TrackEvent(AnalyticsEventType.Game, eventName, AnalyticsEventPriority.Medium, extras);
        }

        /// <summary>
        /// Track uses CustomEvents; Do not create a new CampaignEvent for your game without consulting the CPO
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="extras">Extras.</param>
        public void TrackCustomEvent(string eventName, Dictionary<string,object> extras) {
            TrackCustomEvent(eventName, Flatten(extras));
        }

        /// <summary>
        /// Sets the profile age.
        /// </summary>
        /// <param name="age">Age.</param>
        public void SetProfileAge(int age) {
            AnalyticsService.Instance.TrackAge(age);
            AttributionWrapper.Instance.SetAge(age);
            experimentsService.SetProfileAge(age);
        }

        /// <summary>
        /// Removes the profile age.
        /// </summary>
        public void RemoveProfileAge() {
            AnalyticsService.Instance.RemoveAge();
        }

        /// <summary>
        /// Sets the profile gender.
        /// </summary>
        /// <param name="gender">Gender.</param>
        public void SetProfileGender(CymetecPlatformEnums.Gender gender) {
            AnalyticsService.Instance.TrackGender(gender.ToString());
            AttributionWrapper.Instance.SetGender(gender);
            experimentsService.SetProfileGender(gender);
        }

        /// <summary>
        /// Removes the profile gender.
        /// </summary>
        public void RemoveProfileGender() {
            AnalyticsService.Instance.RemoveGender();
        }

        /// <summary>
        /// Sets the profile user identifier.
        /// </summary>
        /// <param name="userId">User id.</param>
        public void SetProfileUserId(string userId) {
            PlayerPrefs.SetString(userIdPrefKey, userId);
            AddCustomHelpMetadata("user_id", userId);
            AnalyticsService.Instance.TrackUserID(userId);
            AttributionWrapper.Instance.SetUserId(userId);
            experimentsService.SetProfileUserId(userId);
        }

        /// <summary>
        /// Removes the profile user identifier.
        /// </summary>
        public void RemoveProfileUserId() {
            AnalyticsService.Instance.RemoveUserID();
        }

        /// <summary>
        /// Sets the profile user name.
        /// </summary>
        /// <param name="userName">User name.</param>
        public void SetProfileUserName(string userName) {
            PlayerPrefs.SetString(usernamePrefKey, userName);
            AttributionWrapper.Instance.SetUserName(userName);
        }

        /// <summary>
        /// Removes the profile user name.
        /// </summary>
        public void RemoveProfileUserName() {
            // Not implemented
        }

        /// <summary>
        /// Sets the profile user email.
        /// </summary>
        /// <param name="userEmail">User email.</param>
        public void SetProfileUserEmail(string userEmail) {
            PlayerPrefs.SetString(emailPrefKey, userEmail);
            AttributionWrapper.Instance.SetUserEmail(userEmail);
        }

        /// <summary>
        /// Removes the profile user email.
        /// </summary>
        public void RemoveProfileUserEmail() {
            // Not implemented
        }

        /// <summary>
        /// Sets the profile facebook identifier.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void SetProfileFacebookId(string id) {
            AnalyticsService.Instance.TrackFacebookID(id);
            AttributionWrapper.Instance.SetFacebookId(id);
        }

        /// <summary>
        /// Removes the profile facebook identifier.
        /// </summary>
        public void RemoveProfileFacebookId() {
            AnalyticsService.Instance.RemoveFacebookID();
        }

        /// <summary>
        /// Sets the profile push token.
        /// </summary>
        /// <param name="pushToken">Push token.</param>
        public void SetProfilePushToken(string pushToken) {
            AnalyticsService.Instance.TrackPushToken(pushToken);
        }

        /// <summary>
        /// Removes the profile push token.
        /// </summary>
        public void RemoveProfilePushToken() {
            AnalyticsService.Instance.RemovePushToken();
        }

        /// <summary>
        /// Sets the profile location.
        /// </summary>
        /// <param name="lat">Lat.</param>
        /// <param name="lng">Lng.</param>
        /// <param name="alt">Alt.</param>
        public void SetProfileLocation(double lat, double lng, double alt = 0) {
            AnalyticsService.Instance.TrackLat(string.Format("{0:n6}", lat));
            AnalyticsService.Instance.TrackLng(string.Format("{0:n6}", lng));
            AttributionWrapper.Instance.TrackLocation(lat, lng, alt);
        }

        /// <summary>
        /// Removes the profile location.
        /// </summary>
        public void RemoveProfileLocation() {
            AnalyticsService.Instance.RemoveLat();
            AnalyticsService.Instance.RemoveLng();
        }

        /// <summary>
        /// Sets the profile store.
        /// </summary>
        /// <param name="store">Store.</param>
        public void SetProfileStore(CymetecPlatformEnums.Store store) {
            AnalyticsService.Instance.TrackStore(store.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// Removes the profile store.
        /// </summary>
        public void RemoveProfileStore() {
            AnalyticsService.Instance.RemoveStore();
        }

        /// <summary>
        /// Sets the profile custom property.  Use for any super/user properties that you want passed when sending
        /// analytics and other events.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public void SetProfileCustomProperty(string name, string value) {
            AnalyticsService.Instance.SetDeviceProperty(name, value);
        }

        /// <summary>
        /// Removes the profile custom property.
        /// </summary>
        /// <param name="name">Name.</param>
        public void RemoveProfileCustomProperty(string name) {
            AnalyticsService.Instance.ClearDeviceProperty(name);
        }

        /// <summary>
        // Determines whether this instance is message center active.
        /// </summary>
        /// <value><c>true</c> if this instance is message center active; otherwise, <c>false</c>.</value>
        [Obsolete]
        public bool IsMessageCenterActive {
            set {
                // Deprecated
            }
        }

        /// <summary>
        /// Sets the custom app version. If set, used for versioning in analytics, helpshift, etc. use when there are differences between the internal build and public versions.
        /// </summary>
        /// <param name="version">Version.</param>
        public void SetCustomAppVersion(string version) {
            AttributionWrapper.Instance.SetAppVersion(version);
        }

        /// <summary>
        /// Try to approve notifications with platform specific Ui elements. This should only be called when we would like to present custom UI prompting the user to opt-in to notifications.
        /// </summary>
        public void TryToApproveNotifications() {
            NativeServices.Instance.TryToApproveNotifications();
        }

        /// <summary>
        /// Sets the push tag for filtering, segments and automation.
        /// </summary>
        /// <param name="tagName">Tag name.</param>
        public void SetPushTag(string tagName) {
            if (isAirshipActive) {
                UrbanAirship.UrbanAirship.Instance.SetPushTag(tagName);
            }
        }

        /// <summary>
        /// Removes the push tag that was previously set.
        /// </summary>
        /// <param name="tagName">Tag name.</param>
        public void RemovePushTag(string tagName) {
            if (isAirshipActive) {
                UrbanAirship.UrbanAirship.Instance.RemovePushTag(tagName);
            }
        }

        /// <summary>
        /// Schedules a local push notification.
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <param name="secondsUntilShown">Seconds until shown.</param>
        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown) {
            NativeServices.Instance.ScheduleLocalPushNotification(msg, secondsUntilShown);
        }

        /// <summary>
        /// Clears the local push notifications.
        /// </summary>
        public void ClearLocalPushNotifications() {
            NativeServices.Instance.ClearLocalPushNotifications();
        }

        /// <summary>
        /// Handles the native open URL.
        /// </summary>
        /// <param name="uriString">URI string.</param>
        public void HandleNativeOpenUrl(string uriString) {
            Uri uri = null;
            try {
                uri = new Uri(uriString);
            } catch (Exception e) {
                SPLogger.LogWarning("Failed to parse deep link uri [" + uriString + "]: " + e);
            }

            if (OnDeepLinkRequested != null) {
                OnDeepLinkRequested(uri);

            } else if (pendingDeepLinkRequests != null) {
                pendingDeepLinkRequests.Add(uri);
            }
        }

        /// <summary>
        /// Adds a receiver for Show Promo
        /// </summary>
        /// <param name="receiver">Receiver.</param>
        public void AddShowPromoReceiver(Action receiver) {
            if (isAirshipActive) {
                UrbanAirship.UrbanAirship.Instance.OnPromoShown += receiver;
            } else {
                experimentsService.OnPromoShown += receiver;
            }
        }

        /// <summary>
        /// Removes the receiver for Show Promo.
        /// </summary>
        /// <param name="receiver">Receiver.</param>
        public void RemoveShowPromoReceiver(Action receiver) {
            if (isAirshipActive) {
                UrbanAirship.UrbanAirship.Instance.OnPromoShown -= receiver;
            } else {
                experimentsService.OnPromoShown -= receiver;
            }
        }

        /// <summary>
        /// Updates the help notification count.
        /// </summary>
        public void UpdateHelpNotificationCount() {
            Helpshift.HelpshiftSdk.getInstance().getNotificationCount(true);
        }

        /// <summary>
        /// Calls to open up the Help Center dashboard
        /// </summary>
        public void ShowHelp() {
            Helpshift.HelpshiftSdk.getInstance().showFAQs();
        }

        /// <summary>
        /// Opens a specific FAQ by its Publish ID in Helpshift. This ID can be found in the HelpShift portal
        /// </summary>
        /// <param name="faqId">Faq identifier.</param>
        public void ShowFAQ(string faqId) {
            Helpshift.HelpshiftSdk.getInstance().showSingleFAQ(faqId);
        }

        /// <summary>
        /// Opens a specific FAQ section by its Publish ID in Helpshift. This ID can be found in the HelpShift portal
        /// </summary>
        /// <param name="sectionFaqId">FAQ section identifier.</param>
        public void ShowFAQSecton(string sectionFaqId) {
            Helpshift.HelpshiftSdk.getInstance().showFAQSection(sectionFaqId);
        }

        /// <summary>
        /// Updates the helpshift metadata.
        /// </summary>
        private void UpdateHelpshiftMetadata() {
            List<string> hsTags = new List<string>();
            hsTags.Add(NativeInfo.GetPackageName(false).ToLowerInvariant());

            // Add any extra client set tags
            foreach (var extraTag in extraHelpTags) {
                if (extraTag != null) {
                    hsTags.Add(extraTag.ToLowerInvariant());
                }
            }


            // Setup the helpshift metadata
            helpshiftMetadata = new Dictionary<string, object>();
            string level = PersistedPlayerLevel;
            if (!string.IsNullOrEmpty(level)) {
                helpshiftMetadata.Add("level", level);
            }
            int playerSpend = 0;
            if (PlayerPrefs.HasKey(totalPaymentsPrefKey)) {
                playerSpend = PlayerPrefs.GetInt(totalPaymentsPrefKey);
                helpshiftMetadata.Add("p", playerSpend.ToString());
                hsTags.Add("payer");
            } else {
                hsTags.Add("nonpayer");
            }
            if (deviceToken != null) {
                helpshiftMetadata.Add("device_token", deviceToken);
            }
            helpshiftMetadata.Add("device_model", NativeInfo.GetDeviceModel(true));
            helpshiftMetadata.Add("app_version", NativeInfo.GetAppVersion(true));
            helpshiftMetadata.Add("app_build_number", NativeInfo.GetAppBuildNumber(true));

            hsTags.Add(NativeInfo.GetAppVersion(true));
            hsTags.Add(NativeInfo.GetAppBuildNumber(true));

            // Add any extra metadata the client has set
            foreach (var extraMeta in extraHelpMetadata) {
                helpshiftMetadata[extraMeta.Key] = extraMeta.Value;
            }

#if UNITY_IOS
            hsTags.Add("ios");
#else
            hsTags.Add("android");
#endif
            // Helpshift spend buckets.
            if (playerSpend >= SPEND_BUCKET_5_THRESHOLD) {
                hsTags.Add(C6);
            } else if ((playerSpend >= SPEND_BUCKET_4_THRESHOLD) && (playerSpend < SPEND_BUCKET_5_THRESHOLD)) {
                hsTags.Add(C5);
            } else if ((playerSpend >= SPEND_BUCKET_3_THRESHOLD) && (playerSpend < SPEND_BUCKET_4_THRESHOLD)) {
                hsTags.Add(C4);
            } else if ((playerSpend >= SPEND_BUCKET_2_THRESHOLD) && (playerSpend < SPEND_BUCKET_3_THRESHOLD)) {
                hsTags.Add(C3);
            } else if ((playerSpend >= SPEND_BUCKET_1_THRESHOLD) && (playerSpend < SPEND_BUCKET_2_THRESHOLD)) {
                hsTags.Add(C2);
            } else if ((playerSpend > SPEND_BUCKET_0_THRESHOLD) && (playerSpend < SPEND_BUCKET_1_THRESHOLD)) {
                hsTags.Add(C1);
            } else if (playerSpend == SPEND_BUCKET_0_THRESHOLD) {
                hsTags.Add(C0);
            }

            helpshiftMetadata.Add("hs-tags", hsTags.ToArray());
            Helpshift.HelpshiftSdk.getInstance().updateMetaData(helpshiftMetadata);
        }

        public void updateMetaData() {
            UpdateHelpshiftMetadata();
        }

        /// <summary>
        /// Add the extra help tag.
        /// </summary>
        /// <param name="tag">Tag.</param>
        public void AddCustomHelpTag(string tag) {
            if (extraHelpTags.Contains(tag)) {
                return;
            }
            extraHelpTags.Add(tag);
        }

        /// <summary>
        /// Remove the extra help tag.
        /// </summary>
        /// <param name="tag">Tag.</param>
        public void RemoveCustomHelpTag(string tag) {
            extraHelpTags.Remove(tag);
        }

        /// <summary>
        /// Adds the extra help metadata.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="val">Value.</param>
        public void AddCustomHelpMetadata(string key, string val) {
            extraHelpMetadata[key] = val;
        }

        /// <summary>
        /// Removes the extra help metadata.
        /// </summary>
        /// <param name="key">Key.</param>
        public void RemoveCustomHelpMetadata(string key) {
            extraHelpMetadata.Remove(key);
        }

        // Helpshift Delegate
        public void didReceiveNotificationCount(string c) {
            int count = 0;
            if (int.TryParse(c, out count)) {
                HelpShiftNotificationCount = count;
                if (OnHelpNotificationCountReceived != null) {
                    OnHelpNotificationCountReceived(count);
                }
            }
        }

        /// <summary>
        /// Gets the value of a remote variable.
        /// </summary>
        /// <returns>The variable value.</returns>
        /// <param name="name">Name.</param>
        public string GetVariableValue(string name) {
            return experimentsService.GetVariableValue(name);
        }

        /// <summary>
        /// Handles remote notification data that was received on native code. Presumably originated on Leanplum, could
        /// contain other kinds of data depending on how other services (like additional push notification vendors)
        /// behave.
        /// </summary>
        /// <param name="notificationDataJson">Json serialized representation of a dictionary.</param>
        public void HandleNativeRemoteNotificationData(string notificationDataJson) {
            var deserialized = HSMiniJSON.Json.Deserialize(notificationDataJson) as Dictionary<string, object>;
            if (deserialized == null) {
                Debug.Log("Ignoring remote notification data because it can't be parsed as a dictionary from json. This isn't necessarily a problem. Data received was: [" + notificationDataJson + "].");
                return;
            }

            if (OnRemoteNotificationDataReceived != null) {
                OnRemoteNotificationDataReceived(deserialized);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is leanplum active. This lets you determine whether to expect variables/etc to be sent remotely or from the local
        /// default variables that you've configured in the builder tool.
        /// </summary>
        /// <value><c>true</c> if this instance is leanplum active; otherwise, <c>false</c>.</value>
        public bool IsLeanplumActive {
            get {
                return isLeanplumActive;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is airship active. This lets you determine whether to expect server side features that depend on having APID initialized in airship sdk.
        /// </summary>
        /// <value><c>true</c> if this instance is airship active; otherwise, <c>false</c>.</value>
        public bool IsAirshipActive {
            get {
                return isAirshipActive;
            }
        }

        /// <summary>
        /// Services pending deep link requests. The first call must happen at least one frame after setting up the OnDeepLinkRequested event
        /// handler above.
        /// </summary>
        /// <returns>The pending deep link requests.</returns>
        private IEnumerator ServicePendingDeepLinkRequests() {
            yield return null;// Defer this to the next frame

            // This used to support servicing null deep link requests on behalf of game
            // code.  BAT-790 removed that behavior; null now typically indicates a
            // deep link failed to parse (the OS delivered a link, but it will always
            // have a scheme at least).
            if (OnDeepLinkRequested != null) {
                foreach (Uri pending in pendingDeepLinkRequests) {
                    OnDeepLinkRequested(pending);
                }
            }
            pendingDeepLinkRequests = null;
        }

        /// <summary>
        /// Flatten them out into an object array (needed because we've got internal methods that accept lists of key,
        /// value pairs.)
        /// </summary>
        /// <returns>The flattened parameters..</returns>
        /// <param name="parameters">Parameters.</param>
        private object[] Flatten(Dictionary<string, object> parameters) {
            var flattened = new object[parameters.Count * 2];

            int i = 0;
            foreach (var entry in parameters) {
                flattened[i] = entry.Key;
                flattened[i + 1] = entry.Value;
                i = i + 2;
            }
            return flattened;
        }

        /// <summary>
        /// Setups anything that needs to be deferred until after initialization.  Designed to be launched in a coroutine
        /// not to call directly.
        /// </summary>
        /// <returns>The deferred.</returns>
        private IEnumerator SetupDeferred() {
            yield return null;
            using (AndroidJavaClass gcm = new AndroidJavaClass("com.cymetec.unity.UnityGcmMessageHandler"))
            using (AndroidJavaClass scp = new AndroidJavaClass("com.cymetec.unity.CymetecUnityActivity")) {
                if (scp.CallStatic<bool>("isAdmAvailable")) {
                    using (AndroidJavaClass adm = new AndroidJavaClass("com.cymetec.unity.UnityAdmMessageHandler")) {
                        adm.CallStatic("setUnityReady");
                    }
                } else {
                    gcm.CallStatic("setUnityReady");
                }
            }
        }

        /// <summary>
        ///     Retrieves the google cloud messaging (gcm) registration id from the android device. Will block if a call to gcm
        ///     servers needs made, so try to only call this at specific times where hanging is acceptable.
        /// </summary>
        /// <returns>The registration identifier string.</returns>
        public string NotificationRegistrationId(){
            using (AndroidJavaClass scp = new AndroidJavaClass("com.cymetec.unity.CymetecUnityActivity")) {
                return scp.CallStatic<string>("getGcmRegId");
            }
        }
    }
}
