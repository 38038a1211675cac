/*
 * Collects analytics events in memory, batches them, saves batches to a repository, and posts them
 * as MessagePack to the collector's event endpoint. Awake sets the auth headers and Start runs the
 * startup order: build the repository, get a device token (from PlayerPrefs or by registering),
 * send standard device properties, post leftover persisted batches, then flush on a fixed timer.
 * Every Track and Set method ends in TrackEvent, which adds to pendingBatch and flushes once the
 * batch holds 30 events. A flush with a token saves the batch, starts a posting coroutine and
 * empties the batch. The saved copy is deleted only when a POST succeeds or gets a 400 or 413, so
 * unsent batches are retried by FlushPersistedBatches on later starts or when the app resumes.
 */
using UnityEngine;
using Cymetec.Platform.MessagePack;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Cymetec
{
	public class AnalyticsService : MonoBehaviour 
	{
		/// <summary>
		/// Raised with the token both when it is read from PlayerPrefs and when registration
		/// returns it, so listeners hear about it on every start that gets a token.
		/// </summary>
		public static System.Action<string> OnDeviceTokenReceived;
		public static string		ApiKey { get; set; }
		/// <summary>
		/// Base URL of the analytics collector (the config's TitanUrl); events go to its /event
		/// and registration to its /register. Like ApiKey it must be set before the component is
		/// added.
		/// </summary>
		public static string		CollectorUrl { get; set; }
		public static AnalyticsBuildType	BuildType { get; set; }


		/// <summary>
		/// When true, Awake adds the strict-mode header, but only if ApiKey is also set at that
		/// point.
		/// </summary>
		public static bool		IsStrictMode { get; set; }
		/// <summary>
		/// Read once in Start; if true, a client_metrics event is sent every 20 seconds for as long
		/// as the component runs.
		/// </summary>
		public static bool		ReportMetrics { get; set; }
		public string           GooglePlayAdId { get; set; }

		/// <summary>
		/// Seconds between the timed flushes in Start's endless loop; the first timed flush comes
		/// one full period after startup finishes.
		/// </summary>
		public int flushPeriodSeconds = 120;

		/// <summary>
		/// Builds the header dictionary sent with both registration and event posts. The events
		/// list of pendingBatch is created only when a key is present.
		/// </summary>
		protected virtual void Awake()
		{
			if(string.IsNullOrEmpty(ApiKey))
			{
				Debug.LogError("You have not specified an API key for analytics - the analytics system will not work until you do!");
			}
			else
			{
				titanHeaders[titanAuthHeaderKey] = ApiKey;
				if(IsStrictMode)
				{
					titanHeaders[titanStrictModeKey] = "true";
				}

				pendingBatch.Events = new List<Event>();
			}
		}

        public bool IsFlushing
        {
            get { return isFlushing; }
        }

        public bool IsPosting
        {
            get { return isPosting; }
        }

        /// <summary>
        /// Subclasses override this to supply a different repository; Start calls it before
        /// anything reads batchRepository.
        /// </summary>
        protected virtual void CreateBatchRepository()
        {
            batchRepository = new DesktopEventBatchRepository();
        }

        public IEventBatchRepository BatchRepository
        {
            get { return batchRepository; }
        }

        public bool IsVerbose { get; set; }
		public bool ForceOffline { get; set; }

		/// <summary>
		/// After four failed POST attempts, PostEventBuffer stops all posting for this many seconds
		/// of Time.time.
		/// </summary>
		private const float throttlePeriod = 90f;
		private const float postErrorWaitPeriod = 0.25f;
		/// <summary>
		/// TrackEvent flushes as soon as the pending batch reaches this count, so with the defaults
		/// a batch holds at most 30 events unless no token is held yet.
		/// </summary>
		private const int MaxEventsInBatch = 30;
		private const string titanAuthHeaderKey = "x-cymetec-titan-auth";
		private const string titanStrictModeKey = "X-Titan-Strict-Mode";

		/// <summary>
		/// Assigned only by Instantiate; stays null if the component is added some other way.
		/// </summary>
		private static AnalyticsService instance;

		/// <summary>
		/// Built in field initializers, which run when the component object is created, so
		/// CollectorUrl is read at that moment and later changes have no effect.
		/// </summary>
		private Uri eventsUri = new Uri(CollectorUrl + "/event");
		private Uri registrarUri = new Uri(CollectorUrl + "/register");

		/// <summary>
		/// Shared by registration and event posts; Awake adds the auth key and, in strict mode, the
		/// strict-mode flag.
		/// </summary>
		private Dictionary<string, string> titanHeaders = new Dictionary<string, string>()
		{
			{ "Accept", "application/x-msgpack" },
			{ "Content-Type", "application/x-msgpack" },
		};

		/// <summary>
		/// The batch that TrackEvent appends to. FlushPersistedBatches briefly swaps it for a
		/// stored batch, with no yield in between, so tracked events always land in the live batch.
		/// </summary>
		private EventBatch pendingBatch = new EventBatch();
		
		private string deviceToken;
		/// <summary>
		/// Counts only successful POSTs, including resent persisted batches.
		/// </summary>
		private int numBatchesPosted;

		/// <summary>
		/// A new 32-hex-digit id for each component instance, stamped on every new batch so the
		/// server can group one run's batches.
		/// </summary>
		private string analyticsSession = Guid.NewGuid().ToString("N");
		/// <summary>
		/// Starts at 1 and grows by one for each newly flushed batch; resent persisted batches keep
		/// the number they were saved with.
		/// </summary>
		private int batchSequence = 1;

		private bool isPosting;
        private bool isFlushing;

        protected IEventBatchRepository batchRepository;

		/// <summary>
		/// Time.time before which PostEventBuffer skips sending; zero at first, so posting is
		/// allowed at once.
		/// </summary>
		private float postAllowedTime;

		protected const string prefKeyPrefix = "Cymetec.Analytics.";
		private const string deviceTokenPrefKey = prefKeyPrefix + "DeviceToken";
		private const string clientGeneratedIdPrefKey = prefKeyPrefix + "ClientGeneratedId";
		private const string installTrackedPrefKey = prefKeyPrefix + "InstallTracked";
		/// <summary>
		/// Cached after the first read of ClientGeneratedId so PlayerPrefs is consulted at most
		/// once per instance.
		/// </summary>
		private string clientGeneratedId;
		
		public static AnalyticsService Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Removes only the token and client id from PlayerPrefs. The install flag and cached
		/// property values stay, so a later start registers again but does not send sys.install
		/// again.
		/// </summary>
		public void Uninstall()
		{
			PlayerPrefs.DeleteKey(deviceTokenPrefKey);
			PlayerPrefs.DeleteKey(clientGeneratedIdPrefKey);
		}

		public string DeviceToken
		{
			get { return deviceToken; }
		}

		/// <summary>
		/// The order matters: the repository must exist before any flush persists, and standard
		/// properties are tracked only after GetDeviceToken finishes. If registration gave up,
		/// deviceToken stays null and events just pile up in pendingBatch, because Flush posts
		/// nothing without a token.
		/// </summary>
		private IEnumerator Start()
		{
			pendingBatch.BuildType = (int)BuildType;
			pendingBatch.Session = analyticsSession;

			CreateBatchRepository();

			yield return StartCoroutine(GetDeviceToken());

			if(IsVerbose)
			{
				Debug.Log("Got device token [" + DeviceToken + "]");
			}
			TrackStandardProperties();

			// Runs alongside the timer loop; it waits until no post or flush is running before
			// sending stored batches one at a time.
			StartCoroutine(FlushPersistedBatches());

			if(ReportMetrics)
			{
				StartCoroutine(ReportClientMetrics());
			}

			// Never ends, so Start's coroutine lives as long as the component.
			while(true)
			{
				yield return new WaitForSeconds(flushPeriodSeconds);
				Flush();
			}
		}

		/// <summary>
		/// Each pass samples every frame for at least 20 seconds of deltaTime, then sends the
		/// minimum, maximum and mean of the per-frame rates.
		/// </summary>
		private IEnumerator ReportClientMetrics()
		{
			while(true)
			{
				float elapsed = 0f;
				float minFps = float.MaxValue;
				float maxFps = 0f;
				float avgFps = 0f;
				int numFrames = 0;

				while(elapsed < 20f)
				{
					elapsed += Time.deltaTime;
					// Per-frame rate; for example, a deltaTime of 0.02 gives 50 fps. The average
					// is the mean of these rates, not frames divided by time.
					float currFps = 1f / Time.deltaTime;
					if(currFps < minFps)
					{
						minFps = currFps;
					}

					if(currFps > maxFps)
					{
						maxFps = currFps;
					}

					avgFps += currFps;
					numFrames++;
					yield return null;
				}

				avgFps /= numFrames;
				TrackEvent(AnalyticsEventType.Game, 
				           "client_metrics", 
				           AnalyticsEventPriority.Medium,
				           "min_fps", minFps, 
				           "max_fps", maxFps, 
				           "avg_fps", avgFps);
			}
		}

		/// <summary>
		/// Sends sys.install once per PlayerPrefs lifetime. The OS version, app version, SDK
		/// version and locale are sent only when they differ from the last value stored under the
		/// prefix, while the two memory sizes are sent on every start.
		/// </summary>
		protected virtual void TrackStandardProperties()
		{
			if(!PlayerPrefs.HasKey(installTrackedPrefKey))
			{
				TrackInstall();
				PlayerPrefs.SetInt(installTrackedPrefKey, 1);
			}

			// os_version
			string currentOSVersion = NativeInfo.GetOSVersion(false);
			// Compare and store happen together, so a value is sent once per change; on first run
			// the stored string is empty, so the value is sent.
			if(currentOSVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.os_version"))
			{
                SetDeviceProperty("sys.os_version", currentOSVersion);
				PlayerPrefs.SetString(prefKeyPrefix + "sys.os_version", currentOSVersion);
			}

			// app_version
			string appVersion = NativeInfo.GetAppVersion(false);
			if(appVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.app_version"))
			{
                SetDeviceProperty("sys.app_version", appVersion);
				PlayerPrefs.SetString(prefKeyPrefix + "sys.app_version", appVersion);
			}

			string sdkVersion = "2.1.7";
			if(sdkVersion != PlayerPrefs.GetString(prefKeyPrefix + "sys.sdk_version"))
			{
				SetDeviceProperty("sys.sdk_version", sdkVersion);
				PlayerPrefs.SetString(prefKeyPrefix + "sys.sdk_version", sdkVersion);
			}

			string locale = NativeInfo.GetLocale(false);
			if(locale != PlayerPrefs.GetString(prefKeyPrefix + "sys.locale"))
			{
				SetDeviceProperty("sys.locale", locale);
				PlayerPrefs.SetString(prefKeyPrefix + "sys.locale", locale);
			}

			SetDeviceProperty("sys.system_memory", SystemInfo.systemMemorySize);
			SetDeviceProperty("sys.graphics_memory", SystemInfo.graphicsMemorySize);
		}

		/// <summary>
		/// Created on first use as a 32-hex-digit Guid and saved, so it stays the same across runs
		/// until Uninstall deletes it.
		/// </summary>
		private string ClientGeneratedId
		{
			get
			{
				if(clientGeneratedId == null)
				{
					if(PlayerPrefs.HasKey(clientGeneratedIdPrefKey))
					{
						clientGeneratedId = PlayerPrefs.GetString(clientGeneratedIdPrefKey);
					}
					else
					{
						clientGeneratedId = Guid.NewGuid().ToString("N");
						PlayerPrefs.SetString(clientGeneratedIdPrefKey, clientGeneratedId);
					}
				}

				return clientGeneratedId;
			}
		}

		/// <summary>
		/// Hook for subclasses to add or overwrite registration fields. GetDeviceToken waits for
		/// this coroutine before it serializes the dictionary.
		/// </summary>
		protected virtual IEnumerator PopulateRegistrationProperties(Dictionary<string,object> registrationProperties)
		{
			yield break;
		}

		/// <summary>
		/// Platform and store default to "other"; a subclass can replace them through
		/// PopulateRegistrationProperties.
		/// </summary>
		private Dictionary<string,object> BuildDefaultRegistrationProperties()
		{
			Dictionary<string,object> result = new Dictionary<string,object>();
			result["sys.platform"] = "other";
			result["sys.store"] = "other";
			result["sys.client_generated_id"] = ClientGeneratedId;
			result["sys.sdk_version"] = "2.1.7";
			result["sys.bundle"] = NativeInfo.GetPackageName(false);
			result["sys.app_version"] = NativeInfo.GetAppVersion(false);
			result["sys.os_version"] = NativeInfo.GetOSVersion(false);
			result["sys.model"] = SystemInfo.deviceModel;
			result["sys.locale"] = Application.systemLanguage.ToString();

			return result;
		}

		/// <summary>
		/// Uses a cached token if PlayerPrefs has one; otherwise it registers and keeps retrying
		/// until a token arrives or the server answers 401 or 400.
		/// </summary>
		private IEnumerator GetDeviceToken()
		{
			if(PlayerPrefs.HasKey(deviceTokenPrefKey))
			{
				deviceToken = PlayerPrefs.GetString(deviceTokenPrefKey);
				if(OnDeviceTokenReceived != null)
				{
					OnDeviceTokenReceived(deviceToken);
				}
			}
			else
			{
				Dictionary<string,object> registrationProperties = BuildDefaultRegistrationProperties();
				// Run as a nested coroutine so an override can wait on native calls before the
				// properties are frozen.
				yield return StartCoroutine(PopulateRegistrationProperties(registrationProperties));

				if(IsVerbose)
				{
					string msg = "Registering with:\n";
					foreach(KeyValuePair<string,object> pair in registrationProperties)
					{
						msg += pair.Key + "=" + pair.Value + "\n";
					}

					Debug.Log(msg);
				}

				// Serialized once, so every retry sends the same bytes.
				byte[] msgPackRegistrationProps = MsgPackSerializer.SerializeObject(registrationProperties);
				
				bool shouldContinue = true;
				// shouldContinue turns false only on 401 or 400, which leaves deviceToken null for
				// the whole session.
				while(deviceToken == null && shouldContinue)
				{
					// With no network it waits 5 seconds, then another 1 second below, before
					// checking again; no request is made.
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						yield return new WaitForSeconds(5.0f);
					}
					else
					{
						WWW registerWWWRequest = new WWW(registrarUri.ToString(), msgPackRegistrationProps, titanHeaders);
						yield return registerWWWRequest;
						
						// Status is found by substring match on the WWW error text, so only errors
						// whose text contains these phrases stop the loop.
						if(!string.IsNullOrEmpty(registerWWWRequest.error))
						{
							if(registerWWWRequest.error.Contains("401 Unauthorized"))
							{
								Debug.LogError("Invalid API key - please configure your game with your Cymetec Analytics API key");
								shouldContinue = false;
							}
							else if(registerWWWRequest.error.Contains("400 Bad Request"))
							{
								Debug.LogError("Got BAD_REQUEST from server for device token :" + registerWWWRequest.error);
								shouldContinue = false;
							}
							else
							{
								// Any other error is retried. The body is parsed as a server
								// Response only to log its message, and a parse failure is caught
								// so the retry loop goes on.
								Debug.LogWarning ("Error requesting device token: [" + registerWWWRequest.error + "]");
								try
								{
									Response failedResponse = MsgPackSerializer.Deserialize<Response>(registerWWWRequest.bytes);
									Debug.LogWarning("Response from server: " + failedResponse.ErrorMessage);
								}
								catch(Exception)
								{
									Debug.Log("Response from server wasn't parseable as msgpack: [" + registerWWWRequest.text + "]");
								}
							}
						}
						else
						{
							// The token is saved to PlayerPrefs before listeners are told, so
							// later starts skip registration.
							RegisterResponse registerResponse = MsgPackSerializer.Deserialize<RegisterResponse>(registerWWWRequest.bytes);
							deviceToken = registerResponse.DeviceToken;
							
							PlayerPrefs.SetString(deviceTokenPrefKey, deviceToken);
							if(OnDeviceTokenReceived != null)
							{
								OnDeviceTokenReceived(deviceToken);
							}
						}
					}
					
					// One second between attempts, on top of any offline wait.
					if(deviceToken == null)
					{
						yield return new WaitForSeconds(1.0f);
					}
				}
			}
		}

		private void OnApplicationPause(bool isPaused)
		{
            HandleApplicationPaused(isPaused);
        }

        /// <summary>
        /// Does nothing until a token exists, which also means Start has already created the
        /// repository. Pausing flushes the live batch; resuming posts whatever is stored.
        /// </summary>
        public void HandleApplicationPaused(bool isPaused)
        {
            if (deviceToken != null)
            {
                if (isPaused)
                {
                    Flush();
                }
                else
                {
                    StartCoroutine(FlushPersistedBatches());
                }
            }
        }


        public void TrackLat(string lat)
        {
            SetDeviceProperty("sys.lat", lat);
        }

        public void RemoveLat()
        {
            ClearDeviceProperty("sys.lat");
        }

        public void TrackLng(string lng)
        {
            SetDeviceProperty("sys.lng", lng);
        }

        public void RemoveLng()
        {
            ClearDeviceProperty("sys.lng");
        }

        public void TrackAge(int age)
        {
            SetDeviceProperty("sys.age", age.ToString());
        }

        public void RemoveAge()
        {
            ClearDeviceProperty("sys.age");
        }

        public void TrackGender(string gender)
        {
            SetDeviceProperty("sys.gender", gender);
        }

        public void RemoveGender()
        {
            ClearDeviceProperty("sys.gender");
        }

        public void TrackUserID(string userId)
        {
            SetDeviceProperty("sys.user_id", userId);
        }

        public void RemoveUserID()
        {
            ClearDeviceProperty("sys.user_id");
        }

        public void TrackFacebookID(string facebookId)
        {
            SetDeviceProperty("sys.facebook_id", facebookId);
        }

        public void RemoveFacebookID()
        {
            ClearDeviceProperty("sys.facebook_id");
        }

        public void TrackStore(string store)
        {
            SetDeviceProperty("sys.store", store);
        }

        public void RemoveStore()
        {
            ClearDeviceProperty("sys.store");
        }

        public void TrackPushToken(string token)
        {
            SetDeviceProperty("sys.push_token", token);
        }

        public void RemovePushToken()
        {
            ClearDeviceProperty("sys.push_token");
        }

        public void TrackAirshipChannel(string channelId)
        {
            SetDeviceProperty("sys.airship_channel", channelId);
        }

        /// <summary>
        /// Unlike TrackAirshipChannel, this records a game event rather than setting a device
        /// property.
        /// </summary>
        public void TrackAirshipRegister(string channelId)
        {
            TrackSystemEvent("sys.airship_register", "channel_id", channelId);
        }

        public void RemoveAirshipChannel()
        {
            ClearDeviceProperty("sys.airship_channel");
        }

        /// <summary>
        /// A device property is sent as a High-priority DeviceProperty event whose name and single
        /// parameter key are both the property name; TrackEvent lowercases both.
        /// </summary>
        public void SetDeviceProperty(string propName, String propValue)
        {
            TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, propName, propValue);
        }

        public void SetDeviceProperty(string propName, int propValue)
        {
            TrackEvent(AnalyticsEventType.DeviceProperty, propName, AnalyticsEventPriority.High, propName, propValue);
        }

        /// <summary>
        /// Sent with no parameters; the name alone says which property to drop.
        /// </summary>
        public void ClearDeviceProperty(string propName)
        {
            TrackEvent(AnalyticsEventType.UnregisterDeviceProperty, propName, AnalyticsEventPriority.High);
        }

        /// <summary>
        /// Uses an empty name because the event type alone carries the meaning.
        /// </summary>
        public void ClearDeviceProperties()
        {
            TrackEvent(AnalyticsEventType.ClearDeviceProperties, String.Empty, AnalyticsEventPriority.High);
        }

        /// <summary>
        /// The test name becomes the lowercased event name and the variant is the sys.ab_test
        /// parameter.
        /// </summary>
        public void AssignABTest(string test, string variant)
        {
            TrackEvent(AnalyticsEventType.ABTest, test, AnalyticsEventPriority.High, "sys.ab_test", variant);
        }

        public void TrackInstall(params object[] parameters)
        {
            TrackSystemEvent("sys.install", parameters);
        }

        /// <summary>
        /// Matched by exact runtime type, so enums, bytes, chars, decimals or boxed arrays are
        /// rejected even though they look primitive.
        /// </summary>
        private static List<Type> supportedEventParamTypes = new List<Type>()
        {
            typeof(System.Boolean),
            typeof(System.Int32),
            typeof(System.UInt32),
            typeof(System.Int16),
            typeof(System.UInt16),
            typeof(System.Int64),
            typeof(System.UInt64),
            typeof(System.String),
            typeof(System.Single),
            typeof(System.Double),
        };

        /// <summary>
        /// Null values pass; only a non-null value of a type missing from the list fails.
        /// </summary>
        private bool ValidateEventParameter(object p)
        {
            bool valid = true;
            if (p != null)
            {
                Type pType = p.GetType();
                if (supportedEventParamTypes.IndexOf(pType) < 0)
                {
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Checks only in Debug builds and throws ArgumentException after logging. In other builds
        /// nothing is checked, and TrackEvent simply drops a trailing unpaired element.
        /// </summary>
        private void ValidateTrackingParameters(object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                string error = null;

                if (parameters == null)
                {
                    error =
                        "Parameters argument to tracking methods cannot be null - simply omit it if you have no parameters, but don't use null";
                }
                else if (parameters.Length % 2 != 0)
                {
                    error =
                        "Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                }
                else
                {
                    // Walks keys at even positions: each key must be a non-null string and each
                    // following value a supported type or null.
                    for (int i = 0; i < parameters.Length; i += 2)
                    {
                        if (parameters[i] == null)
                        {
                            error =
                                "The " + i +
                                "th parameter in this analytics tracking call is null. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive. The string key cannot be null.";
                            break;
                        }
                        
                        if (!(parameters[i] is string))
                        {
                            error =
                                "The " + i +
                                "th parameter in this analytics tracking call is not a string. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                            break;
                        }
                        
                        if (!ValidateEventParameter(parameters[i + 1]))
                        {
                            error =
                                "The " + i +
                                "th parameter in this analytics tracking call is not of a supported Type. Parameters argument to tracking methods must specify pairs of values, where the first member of each pair is a string key for a property name and the second member of each pair is a primitive.";
                            break;
                        }
                    }
                }

                if (error != null)
                {
                    Debug.LogWarning(error);
                    throw new ArgumentException(error, "parameters");
                }
            }
        }

        /// <summary>
        /// is_warm_start is false on the first call for this instance and true on every later one.
        /// </summary>
        public void TrackAppOpen(string level, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }
            // ConcatParameters puts caller extras first, and TrackEvent's dictionary keeps the
            // last value for a key, so the built-in fields here win over extras with the same key.
            TrackSystemEvent("sys.app_open", ConcatParameters(parameters, "level", level, "is_warm_start", isWarmStart));
            isWarmStart = true;
        }

        public void TrackFirstTimeExperienceFlow(int step, bool complete, bool skipped, int duration,
            params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }
            TrackSystemEvent("sys.fte_flow", ConcatParameters(parameters, "step", step, "fte_complete", complete, "skip",
                skipped, "duration", duration));
        }

        public void TrackPayment(bool success, string error, int amountLocal, int amountUs,
            string localCurrencyName, string special, string specialId, string storeSku, string gameSku,
            string paymentId, string context, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            TrackSystemEvent("sys.payment",
                ConcatParameters(parameters,
                    "context", context,
                    "payment_id", paymentId,
                    "success", success,
                    "error", error,
                    "amount_local", amountLocal,
                    "amount_us", amountUs,
                    "local_currency_type", localCurrencyName,
                    "special", special,
                    "special_id", specialId,
                    "store_sku", storeSku,
                    "game_sku", gameSku
                ));
        }

        public void TrackLevelUp(string previousLevel, string level, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }
            TrackSystemEvent("sys.level_up", ConcatParameters(parameters, "previous_level", previousLevel, "level", level));
        }

        public void TrackRegistration(string email, string type, string error, bool isNew, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);

                if (string.IsNullOrEmpty(email))
                {
                    Debug.LogError("Error tracking registration. No email specified: " + email);
                    return;
                }

                if (string.IsNullOrEmpty(type))
                {
                    Debug.LogError("Error tracking registration. No type specified: " + email);
                    return;
                }
            }
            // A null error is sent as the string "0". In non-Debug builds the email and type
            // checks above are skipped and the event is sent anyway.
            TrackSystemEvent("sys.registration",
                ConcatParameters(parameters, "email", email, "registration_type", type, "error",
                    (error == null) ? "0" : error, "is_new", isNew));
        }

        public void TrackViral(string type, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (BuildType == AnalyticsBuildType.Debug && (string.IsNullOrEmpty(type)))
            {
                Debug.LogError("Error tracking viral. No type specified.");

                return;
            }
            TrackSystemEvent("sys.viral", ConcatParameters(parameters, "viral_type", type));
        }

        public void TrackPromo(string action, string type, string promoId, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }
            TrackSystemEvent("sys.promo", ConcatParameters(parameters, "promo_id", promoId, "action", action, "type", type));
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (BuildType == AnalyticsBuildType.Debug && (string.IsNullOrEmpty(achievementId)))
            {
                Debug.LogError("Error tracking achievement. No achievementId specified.");
                return;
            }
            TrackSystemEvent("sys.achievement", ConcatParameters(parameters, "achievement_id", achievementId,
                "achievement_name", name, "achievement_system", achievementSystem));
        }

        /// <summary>
        /// The Debug-only check rejects an empty connection; other builds send the event even so.
        /// </summary>
        public void TrackConnect(string connection, string firstName, string lastName,
            Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email,
            params object[] parameters)
        {
            string genderString = "U";

            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (BuildType == AnalyticsBuildType.Debug && (string.IsNullOrEmpty(connection)))
            {
                Debug.LogError("Error tracking connect. No connection specified.");
                return;
            }

            string birthdayString;
            // Only the month gets a leading zero: year 1990, month 3, day 7 gives "1990-03-7".
            if (birthMonth < 10)
            {
                birthdayString = birthYear + "-0" + birthMonth + '-' + birthDay;
            }
            else
            {
                birthdayString = birthYear + "-" + birthMonth + '-' + birthDay;
            }

            // Any gender other than Male or Female is sent as "O".
            if (gender == Gender.Male)
            {
                genderString = "M";
            }
            else if (gender == Gender.Female)
            {
                genderString = "F";
            }
            else
            {
                genderString = "O";
            }

            TrackSystemEvent("sys.connect",
                ConcatParameters(parameters,
                    "connection", connection,
                    "first_name", firstName,
                    "last_name", lastName,
                    "birthday", birthdayString,
                    "gender", genderString,
                    "id", id,
                    "email", email));
        }

        public void TrackAd(AdEvent adEvent, bool isBackfill, string adFailureReason, string adNetwork, AdType adType, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (BuildType == AnalyticsBuildType.Debug && (adNetwork == null))
            {
                Debug.LogError("Error tracking ad. Ad network cannot be null.");
                return;
            }
            TrackSystemEvent("sys.ad",
                ConcatParameters(parameters,
                    "ad_event", adEvent.ToString().ToLowerInvariant(),
                    "ad_failure_reason", adFailureReason,
                    "is_backfill", isBackfill,
                    "ad_failure_reason", adFailureReason,
                    "ad_network", adNetwork,
                    "ad_type", adType.ToString().ToLowerInvariant()));
        }

        /// <summary>
        /// Unlike TrackAd, the null-network check here runs in every build type.
        /// </summary>
        public void TrackAdController(AdEvent adEvent, string adFailureReason, string adNetwork, AdType adType, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (adNetwork == null)
            {
                Debug.LogError("Error tracking ad controller. Ad network cannot be null.");
                return;
            }
            TrackSystemEvent("sys.ad_controller",
                ConcatParameters(parameters,
                    "ad_event", adEvent.ToString().ToLowerInvariant(),
                    "ad_failure_reason", adFailureReason,
                    "ad_network", adNetwork,
                    "ad_type", adType.ToString().ToLowerInvariant()));
        }

        /// <summary>
        /// The null and length checks run only in Debug builds; other builds go straight to the
        /// loop over itemIds.
        /// </summary>
        public void TrackGameTransaction(string transactionType, string context, string ledgerId,
            string memo, string[] itemIds, string[] itemCategoryIds, int[] itemBalances, int[] itemBalanceChanges, params object[] parameters)
        {
            if (BuildType == AnalyticsBuildType.Debug)
            {
                ValidateTrackingParameters(parameters);
            }

            if (BuildType == AnalyticsBuildType.Debug)
            {
                if (itemIds == null || itemBalances == null || itemBalanceChanges == null)
                {
                    Debug.LogError(
                        "TrackGameTransaction requires itemIds, itemBalances, and itemBalanceChanges to be non-null");
                    return;
                }
                if (itemIds.Length != itemBalances.Length || itemIds.Length != itemBalanceChanges.Length)
                {
                    Debug.LogError(
                        "TrackGameTransaction requires itemIds, itemBalances, and itemBalanceChanges to be the same length with one entry for each item that is changed in the transaction");
                    return;
                }
            }
            // One id shared by every per-item event, so the server can group the items of a single
            // transaction.
            string transactionId = Guid.NewGuid().ToString("N");
            // Sends one event per item; two items give two sys.game_transaction events with the
            // same titan_transaction_id and their own quantity, category, id and balance.
            for (int i = 0; i < itemIds.Length; i++)
            {
                TrackSystemEvent("sys.game_transaction",
                    ConcatParameters(parameters,
                        "transaction_type", transactionType, "memo", memo, "titan_transaction_id", transactionId,
                        "context", context, "ledger_id", ledgerId,
                        "quantity", itemBalanceChanges[i], "item_category_id", itemCategoryIds[i], "item_id",
                        itemIds[i], "balance", itemBalances[i]));
            }
        }


        /// <summary>
        /// Every tracking call ends here. It builds one Event stamped with the current UTC time,
        /// appends it to pendingBatch and flushes when the batch reaches MaxEventsInBatch.
        /// </summary>
        public void TrackEvent(AnalyticsEventType eventType, string name, AnalyticsEventPriority priority, params object[] parameters)
		{
			if(BuildType == AnalyticsBuildType.Debug)
			{
				ValidateTrackingParameters(parameters);
			}

			// A null name is kept as null instead of being lowercased.
			if(name != null)
			{
				name = name.ToLowerInvariant();
			}

			Event newEvent = new Event();
			newEvent.EventType = (int)eventType;
            newEvent.Name = name;
            newEvent.Parameters = new Dictionary<string, object>();
			// Stops at Length - 1, so an odd trailing element is ignored; keys are lowercased, and
			// a repeated key keeps the later value.
			for(int i = 0; i < parameters.Length - 1; i += 2)
			{
                newEvent.Parameters[((string)parameters[i]).ToLowerInvariant()] = parameters[i + 1];
			}
			newEvent.Priority = (int)priority;
            // Milliseconds since the Unix epoch in UTC.
            newEvent.Time = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
            pendingBatch.Events.Add(newEvent);

			if(IsVerbose)
			{
				Debug.Log("Tracking " + name + " batch has " + pendingBatch.Events.Count);
			}

			// Flush only empties the batch when a token exists, so before registration the batch
			// keeps growing past this limit and a flush is tried on every new event.
			if(pendingBatch.Events.Count >= MaxEventsInBatch)
			{
				Flush();
			}
		}

		/// <summary>
		/// System events are always Game type with High priority.
		/// </summary>
		private void TrackSystemEvent(string name, params object[] parameters)
		{
			if(BuildType == AnalyticsBuildType.Debug)
			{
				ValidateTrackingParameters(parameters);
			}
			TrackEvent(AnalyticsEventType.Game, name, AnalyticsEventPriority.High, parameters);
		}

        /// <summary>
        /// The repository returns the id used later to delete this copy after a successful or
        /// rejected POST.
        /// </summary>
        private string PersistPendingBatch()
        {
            string result = batchRepository.Persist(pendingBatch);

            if (IsVerbose)
            {
                Debug.Log("Persisted " + pendingBatch.Events.Count + " events with id " + result);
            }
            return result;
        }

        private void DeletePersistedBatch(string id)
        {
            batchRepository.Delete(id);

            if (IsVerbose)
            {
                Debug.Log("Deleted buffer id [" + id + "]");
            }
        }

        /// <summary>
        /// Waits until no post or flush is active, then resends each stored batch in turn.
        /// isFlushing stops a second copy of this coroutine from starting a pass at the same time.
        /// </summary>
        internal IEnumerator FlushPersistedBatches()
        {
            while (isPosting || isFlushing)
            {
                yield return null;
            }

            isFlushing = true;

            IEnumerable<string> persistedBatches = batchRepository.PersistedBatches;
            foreach (string id in persistedBatches)
            {
                if (IsVerbose)
                {
                    Debug.Log("Flushing existing batch id [" + id + "]");
                }
                // A batch that cannot be read back is deleted instead of being retried forever.
                EventBatch existingBatch = batchRepository.Get(id);
                if (existingBatch == null)
                {
                    Debug.LogWarning("Batch id [" + id + "] was corrupt - removing");
                    batchRepository.Delete(id);
                }
                else
                {
                    // Flush(false, id) sends whatever pendingBatch holds, so the stored batch is
                    // swapped in, sent under its own id without being saved again, and the live
                    // batch is put back at once.
                    EventBatch currentBatch = pendingBatch;
                    pendingBatch = existingBatch;
                    Flush(false, id);
                    pendingBatch = currentBatch;

                    // Waits for this batch's POST to end before the next one, so stored batches go
                    // out one after another.
                    while (isPosting)
                    {
                        yield return null;
                    }
                }
            }

            isFlushing = false;
        }


        public void Flush()
        {
            Flush(true, null);
        }


        /// <summary>
        /// persist is true for new batches, which are saved first, and false for stored batches
        /// being resent under existingId. Without a device token nothing is saved, posted or
        /// cleared.
        /// </summary>
        private void Flush(bool persist, string existingId)
        {
            if (pendingBatch.Events.Count > 0)
            {
                if (deviceToken != null)
                {
                    pendingBatch.Compress();
                }

                if (IsVerbose)
                {
                    string msg = "Flushing " + pendingBatch.Events.Count + " events...\n";
                    foreach (Event analyticsEvent in pendingBatch.Events)
                    {
                        msg += "\tName [" + analyticsEvent.Name + "] DupeIndex [" + analyticsEvent.DupeIndex + "]\n";
                    }
                    msg += "\tDevice Token: " + deviceToken;
                    Debug.Log(msg);
                }

                // New batches get a fresh repository id; resent batches reuse the id they were
                // stored under, so a successful post deletes the right copy.
                string id = (persist && deviceToken != null) ? PersistPendingBatch() : existingId;

                if (deviceToken != null)
                {
                    pendingBatch.DeviceToken = deviceToken;

                    // Only new batches get the next sequence number and the current session;
                    // resent batches keep the values saved with them.
                    if (persist)
                    {
                        pendingBatch.Sequence = batchSequence++;
                        pendingBatch.Session = analyticsSession;
                    }

                    byte[] payload = MsgPackSerializer.SerializeObject(pendingBatch);

                    StartCoroutine(PostEventBuffer(payload, id));

                    // we do this in both success and failure cases so that if the persisted copy gets flushed while we're waiting around to retry the POST it just skips the work
                    pendingBatch.Events.Clear();
                }
            }
        }

        public int NumBatchesPosted
        {
            get { return numBatchesPosted; }
        }

        public int NumPendingEvents
        {
            get { return pendingBatch.Events.Count; }
        }

        /// <summary>
        /// Runs when posting is allowed: after throttling has ended, ForceOffline is false and the
        /// network is reachable. It makes up to four POST attempts, 0.25 s apart after the first.
        /// If posting is not allowed or every attempt fails, the stored copy is kept for
        /// FlushPersistedBatches.
        /// </summary>
        private IEnumerator PostEventBuffer(byte[] payload, string bufferId)
        {
            isPosting = true;

            if (Time.time >= postAllowedTime && !ForceOffline
                && Application.internetReachability != NetworkReachability.NotReachable)
            {
                int numTries = 0;
                bool shouldRetry = true;
                while (shouldRetry)
                {
                    // numTries reaches 5 only after four failed attempts. No fifth request is
                    // made; instead posting is blocked for throttlePeriod seconds.
                    if (++numTries == 5)
                    {
                        if (IsVerbose)
                        {
                            Debug.LogWarning("Failed multiple attempts to POST events - throttling back");
                        }
                        postAllowedTime = Time.time + throttlePeriod;
                        shouldRetry = false;
                    }
                    else
                    {
                        if (numTries > 1)
                        {
                            yield return new WaitForSeconds(postErrorWaitPeriod);
                        }

                        WWW request = new WWW(eventsUri.ToString(), payload, titanHeaders);

                        if (IsVerbose)
                        {
                            Debug.Log("POSTing event buffer");
                        }
                        yield return request;

                        if (!string.IsNullOrEmpty(request.error))
                        {
                            Debug.LogWarning("Error POSTing events to server: " + request.error);

                            // 401 stops retrying but keeps the stored batch. 400 and 413 stop
                            // retrying and delete it, since resending the same bytes would fail
                            // the same way. Any other error tries again.
                            if (request.error.Contains("401 Unauthorized"))
                            {
                                shouldRetry = false;
                                Debug.LogError("Got UNAUTHORIZED from server, will not retry POST");
                            }
                            else if (request.error.Contains("400 Bad Request"))
                            {
                                Debug.LogError("Got BAD_REQUEST from server, will not retry POST");
                                shouldRetry = false;

                                if (bufferId != null)
                                {
                                    DeletePersistedBatch(bufferId);
                                }
                            }
                            else if (request.error.Contains("413"))
                            {
                                Debug.LogError("Got Entity Too Large from server. A batch was too large. Will not retry POST");
                                shouldRetry = false;

                                if (bufferId != null)
                                {
                                    DeletePersistedBatch(bufferId);
                                }
                            }
                        }
                        else
                        {
                            if (IsVerbose)
                            {
                                int statusCode = GetResponseStatusCode(request);
                                Debug.Log("POST complete with status " + statusCode);
                            }

                            // Success deletes the stored copy when there is one; batches sent
                            // without an id have no copy to remove.
                            if (bufferId != null)
                            {
                                DeletePersistedBatch(bufferId);

                                if (IsVerbose)
                                {
                                    Debug.Log("Deleted persistent batch " + bufferId);
                                }
                            }
                            numBatchesPosted++;
                            shouldRetry = false;
                        }
                    }
                }
            }
            else if (IsVerbose)
            {
                Debug.Log("Not POSTing events on schedule: ForceOffline = " + ForceOffline);
            }
            isPosting = false;
        }

        /// <summary>
        /// Used only for verbose logging. Reads the status line that WWW keeps under the header key
        /// "NULL" and takes its second space-separated token, so "HTTP/1.1 200 OK" gives 200. With
        /// no such header it reports 200 when there was no error, otherwise 500.
        /// </summary>
        private int GetResponseStatusCode(WWW response)
        {
            int result;
            if (response.responseHeaders != null && response.responseHeaders.ContainsKey("NULL"))
            {
                string returnCode = response.responseHeaders["NULL"].Split(' ')[1];
                result = Convert.ToInt32(returnCode);
            }
            else
            {
                if (string.IsNullOrEmpty(response.error))
                {
                    result = 200;
                }
                else
                {
                    Debug.LogWarning("WWW response has no status code with error [" + response.error + "]");
                    result = 500;
                }
            }

            return result;
        }

        /// <summary>
        /// Set by the first TrackAppOpen and never reset, so only the first app-open of this
        /// instance counts as a cold start.
        /// </summary>
        private bool isWarmStart;

        /// <summary>
        /// Adds the AnalyticsServiceAndroid component to the host, then reads it back through the
        /// AnalyticsService type to fill Instance. ApiKey and CollectorUrl must already be set,
        /// because field setup and Awake use them when the component is added.
        /// </summary>
        public static void Instantiate(GameObject host)
        {
            Type platformType = typeof(AnalyticsServiceAndroid);
            host.AddComponent(platformType);
            instance = host.GetComponent<AnalyticsService>();
        }

        /// <summary>
        /// Acts only when reachability changes. It flushes when going from no network to any
        /// network while a token is held, and on every change it records the new state as
        /// sys.network_state.
        /// </summary>
        private void Update()
        {
            NetworkReachability reachability = Application.internetReachability;
            if (reachability != previousReachability)
            {
                // previousReachability starts at the enum's zero value, NotReachable, so the first
                // Update that sees a connection also flushes if a token is held.
                if (previousReachability == NetworkReachability.NotReachable
                    && reachability != NetworkReachability.NotReachable)
                {
                    if (deviceToken != null)
                    {
                        Flush();
                    }
                }
                // Any state other than carrier or local network, that is no network, is sent as
                // "none".
                string state = "none";

                if (reachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    state = "cell";
                }
                else if (reachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    state = "wifi";
                }

                SetDeviceProperty("sys.network_state", state);
                previousReachability = reachability;
            }
        }

        private NetworkReachability previousReachability;

        /// <summary>
        /// Returns additional alone when extras is null; otherwise caller extras come first and the
        /// built-in pairs follow. With TrackEvent's last-wins dictionary, the built-in pairs
        /// therefore override extras that use the same key.
        /// </summary>
        private object[] ConcatParameters(object[] extras, params object[] additional)
        {
            if (extras == null)
            {
                return additional;
            }

            object[] combined = new object[extras.Length + additional.Length];
            extras.CopyTo(combined, 0);
            additional.CopyTo(combined, extras.Length);
            return combined;
        }
    }
}
