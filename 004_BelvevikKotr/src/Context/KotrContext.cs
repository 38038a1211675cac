/*
 * Holds the client's shared state in one lazily built singleton: platform, game and chat server
 * addresses, the service registry, the request maker, downloaded game settings and per-context log
 * lists. It also drives chat reconnection through a static attempt counter that is shared with the
 * static retry events. The code needs a call order. CoroutineStarter must come before
 * ClientVersion, because setting the starter replaces the RequestMaker that ClientVersion writes
 * to. SetupPlatform must come before SetupGame, because SetupGame reads the accounts address and
 * service. DateTimeFactory must be set before SetupGame. SetupChat and SetupGame must both run
 * before ChatConnectFailsafe can connect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belvevik.Gripeclient.Api;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;
using Belvevik.Server.Core;
using Belvevik.Server.System;
using Belvevik.Server.Core.Utils;
using Belvevik.Kotr.Core;
using Belvevik.Server.Network;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility.CrossPlatform;

namespace Belvevik.Kotr.Context
{
	public class KotrContext : RoboPuppy.Context
	{
		public const int LOG_LIMIT = 500;
		/// <summary>
		/// Keys for the Services registry: SetupChat registers the chat and server event entries,
		/// and SetupPlatform registers the other five.
		/// </summary>
		public enum ServiceType : int
		{
			CHAT_SERVICE,
			SERVER_EVENT_SERVICE,
			LEADERBOARDS_SERVICE,
			PAYMENT_GATEWAY_SERVICE,
			ACCOUNTS_SERVICE,
			CHEST_SERVICE,
			MESSAGES_SERVICE
		};

		public delegate void SimpleEvent();
		/// <summary>
		/// Called when chat retry mechanism needs to establish a new chat connection
		/// </summary>
		public static event SimpleEvent OnRetryNeededDelegate
		{
			add 
			{ 
				OnRetryNeeded += value;			
			}
			remove { OnRetryNeeded -= value; }
		}

		/// <summary>
		/// Delegate to be called when the chat retries are over, the game should display an error and quit..
		/// </summary>
		public static event SimpleEvent OnMaxRetriesDelegate
		{
			// Subscribing after the counter has reached MAX_CHAT_RECONNECTIONS fires the event at
			// once, and since the whole delegate is invoked, earlier subscribers are called again
			// too.
			add 
			{ 
				OnMaxRetriesReached += value; 
				if (chatReconnectionCnt >= MAX_CHAT_RECONNECTIONS && OnMaxRetriesReached != null)
					OnMaxRetriesReached();
			}
			remove { OnMaxRetriesReached -= value; }
		}

		public const int MAX_CHAT_RECONNECTIONS = 10;
		public const int BASE_CHAT_RETRY_INTERVAL = 3;

		private static SimpleEvent OnMaxRetriesReached;
		private static SimpleEvent OnRetryNeeded;
		private static KotrContext _instance;
		private IChatService ChatService;
		private IChatService ServerEventService;
		/// <summary>
		/// Static and shared with the static events. ChatConnectFailsafe raises it once per
		/// attempt, failed ones included, and only ResetConnectionAttempts and ForceReconnect set
		/// it back to zero.
		/// </summary>
		private static int chatReconnectionCnt = 0;
		private string _accountsServerAddress;
		private string _platformServicesServerAddress;
		private string _gameServerAddress;
		private string _chatServerAddress;
		private string _bellmanEventsAddress;
		private string _paymentsServerAddress;
		private string _clientVersion;
		private IKotrCache _kotrCache;
		/// <summary>
		/// Indexed first by log context, then by level; Init fills every pair with an empty list.
		/// </summary>
		private Dictionary<LogContextType, Dictionary<LogLevel, List<string>>> _logs;
		private string _lastSceneName;
		private IDateTimeFactory dateTimeFactory = null;
		private IWWWFactory wwwFactory = null;
		private ICoroutineStarter _coroutineStarter = null;

		public ServerContext ServerContext { get; private set; }

		private KotrContext()
		{
			Init();
		}

		/// <summary>
		/// Fires the subscribers whatever the counter holds; ChatConnectFailsafe calls it once the
		/// limit is reached.
		/// </summary>
		public static void TriggerOnMaxRetriesReached()
		{
			if (OnMaxRetriesReached != null)
				OnMaxRetriesReached();
		}

		public GameSettings GameSettings { get; set; }
		public bool IsDebug { get; set; }
		public int ChatRetryInterval
		{
			get {
				// Exp(n) / Exp(0.6n) equals Exp(0.4n), truncated to whole seconds. For example, n
				// = 0 gives 1, n = 5 gives Exp(2) ≈ 7.39, so 7, and n = 10 gives Exp(4) ≈ 54.6, so
				// 54.
				return (int)(Mathf.Exp(chatReconnectionCnt) / Mathf.Exp(chatReconnectionCnt * 0.6f));
			}
		}

		/// <summary>
		/// Tries one connect when the chat service is down and fewer than MAX_CHAT_RECONNECTIONS
		/// attempts have been made, and raises the max-retries event once the limit is reached. A
		/// connected service below the limit is left alone.
		/// </summary>
		public void ChatConnectFailsafe()
		{
			try
			{
				if (!ChatService.IsConnected() && chatReconnectionCnt < MAX_CHAT_RECONNECTIONS)
				{
					Logger.LogCommand(LogLevel.DEBUG, string.Format("Connecting to chat address {0}", _chatServerAddress));
					// The address must be "host:port". Without a colon, indexing the split throws.
					// A null ServerContext, before SetupGame, also throws when the kingdom name is
					// read. Both cases land in the catch below.
					this.ChatService.Connect(_chatServerAddress.Split(':')[0],
                                     Convert.ToInt32(_chatServerAddress.Split(':')[1]),
					                         ServerContext.Api.Models.FetchModel<Kingdom>().Name
					                         );
					// Counted once Connect returns without throwing, whatever the connection does
					// afterwards.
					chatReconnectionCnt++;
				}


				else if (chatReconnectionCnt >= MAX_CHAT_RECONNECTIONS)
				{      
					TriggerOnMaxRetriesReached();
				}
			}
			catch (Exception e)
			{
				Logger.LogCommand(LogLevel.
				                  EXCEPTION, string.Format("Error connecting to chat server {0}", e.ToString()));
				// Failures count too, so a bad address still exhausts the ten attempts and leads
				// to the max-retries event on a later call.
				chatReconnectionCnt++;
			}
		}
		public void ResetConnectionAttempts()
		{
			
			KotrContext.chatReconnectionCnt = 0;
		}

		public void ForceReconnect()
		{
			// Zeroing first lets a reconnect go ahead even after the limit has been reached.
			chatReconnectionCnt = 0;
			ReconnectChat();
		}

		public void ReconnectChat()
		{
			// Runs outside ChatConnectFailsafe's try, so an exception here reaches the caller and
			// no connect is attempted.
			this.ChatService.Disconnect();
			ChatConnectFailsafe();
		}

		public void DisconnectChat()
		{
			this.ChatService.Disconnect();
		}

		public RequestMaker RequestMaker { get; protected set; }

		protected IKotrCache KotrCache {
			set
			{
				this._kotrCache = value;
			}
		}

		public ServiceController<ServiceType> Services { get; private set; }

		public static KotrContext Instance
		{
			get
			{
				// Built on first read; the private constructor runs Init, so the registry and log
				// lists exist before any Setup call.
				if (KotrContext._instance == null)
				{
					KotrContext._instance = new KotrContext();
				}
				return KotrContext._instance;
			}
		}

		public string GameServerAddress
		{
			get { return _gameServerAddress; }
		}

		public string AccountsServerAddress
		{
			get { return _accountsServerAddress; }
		}

		public string PlatformServicesServerAddress
		{
			get { return _platformServicesServerAddress; }
		}

		public string PaymentsServerAddress
		{
			get { return _paymentsServerAddress; }
		}

		public ICoroutineStarter CoroutineStarter
		{
			get { return _coroutineStarter; }
			// Replaces the RequestMaker made in Init with one bound to this starter, and hands the
			// same starter to DigitThread.
			set 
			{ 
				_coroutineStarter = value;
				RequestMaker = new RequestMaker(_coroutineStarter);
				DigitThread.SetCoroutineStarter(_coroutineStarter);
			}
		}

		public string ClientVersion
		{
			get { return _clientVersion; }
			set 
			{
				_clientVersion = value;
				// Writes to the current RequestMaker only; a later CoroutineStarter assignment
				// creates a new one that does not get this value.
				RequestMaker.GameVersion = _clientVersion;
			}
		}

		public string PlatformApiKey { get; set; }
		
		public IDateTimeFactory DateTimeFactory
		{
			get 
			{ 
				// Throws until assigned; SetupGame reads it when building the ServerContext.
				if (dateTimeFactory == null)
					throw new Exception("dateTimeFactory not initialized.");

				return dateTimeFactory; 
			}
			set { dateTimeFactory = value; }
		}

		public IWWWFactory WWWFactory
		{
			set { wwwFactory = value; }
		}

		public Dictionary<LogContextType, Dictionary<LogLevel, List<string>>> Logs
		{
			get { return this._logs; }
		}
		public string LastSceneName
		{
			set { _lastSceneName = value; }
		}

		private string SettingsAddress { get; set; }
		private int SettingsVersion { get; set; }
		private string SettingsName { get; set; }

		public void SetupPlatform(string accountsUrl, string paymentsServerAddress, string platformServicesServerAddress)
		{
			// A non-null accounts address marks the platform as set up, so a second call only logs
			// a warning and keeps the first URLs. If accountsUrl is null, the guard stays open.
			if (_accountsServerAddress == null)
			{
				_accountsServerAddress = accountsUrl;
				// The accounts URL doubles as the base for the game settings download.
				SettingsAddress = accountsUrl;
				_paymentsServerAddress = paymentsServerAddress;
				_platformServicesServerAddress = platformServicesServerAddress;
				
				Services.RegisterService(ServiceType.ACCOUNTS_SERVICE, new AccountsService(this));
				Services.RegisterService(ServiceType.PAYMENT_GATEWAY_SERVICE, new PaymentGatewayService(this));
				Services.RegisterService(ServiceType.LEADERBOARDS_SERVICE, new LeaderboardsService(this));
				Services.RegisterService(ServiceType.CHEST_SERVICE, new ChestService(this));
				Services.RegisterService(ServiceType.MESSAGES_SERVICE, new MessagesService(this));
			}
			else
			{
				LogUtils.LogWarning("SetupPlatform Attempting to set auth and server URLs multiple times");
			}
		}

		public void OverridePlatformUrls( string accountsUrl, string paymentsServerAddress, string platformServicesServerAddress)
		{
			// Needs SetupPlatform to have registered the services first. Only the accounts,
			// payment and leaderboard services are given new URLs; the leaderboard service takes
			// the platform services address.
			IAccountsService accountsService = (IAccountsService)Services.GetService(ServiceType.ACCOUNTS_SERVICE);
			accountsService.OverrideUrl( accountsUrl );
			IPaymentGatewayService paymentGatewayService = (IPaymentGatewayService)Services.GetService(ServiceType.PAYMENT_GATEWAY_SERVICE);
			paymentGatewayService.OverrideUrl( paymentsServerAddress );
			ILeaderboardsService leaderboardsService = (ILeaderboardsService)Services.GetService(ServiceType.LEADERBOARDS_SERVICE);
			leaderboardsService.OverrideUrl( platformServicesServerAddress );
		}

		public void SetupGame(string gameUrl, string chatUrl, string bellmanEventsUrl, bool asyncJsonParsing)
		{
			// Guarded the same way as SetupPlatform, by the game address staying null.
			if ( _gameServerAddress == null )
			{
				_gameServerAddress = gameUrl;
				_chatServerAddress = chatUrl;
				_bellmanEventsAddress = bellmanEventsUrl;
				InitNetwork();
				// Starts the settings request before the ServerContext is built; the result
				// arrives later through GameSettingsRequestDelegate.
				DownloadGameSettings();
				ServerContext = new ServerContext();
				ServerContext.InitialiseAll( new CoreDependencies()
					                        {
						ContextInitialiser		= new KotrInitialiser(),
						CoroutineStarter		= this.CoroutineStarter,
						DateTimeFactory			= this.DateTimeFactory,
						NetworkConfig 			= new NetworkConfig(){
							GameServerEndpoint 	= gameUrl,
							PlatformServicesServerAddress = PlatformServicesServerAddress,
							AccountServerEndpoint 	= this.AccountsServerAddress,
							PaymentsServerAddress 	= this.PaymentsServerAddress
						},
						AsyncJsonParsing		= asyncJsonParsing
					}
				);

				// The game service starts with the session id of the account held by the accounts
				// service, so SetupPlatform and an account session must already exist.
				IAccountsService accountsService = (IAccountsService)Services.GetService(ServiceType.ACCOUNTS_SERVICE);
				ServerContext.Api.Services.GetService<GameService>().Initialise(accountsService.GetUserAccount().GameSessionId,"",false);
			}
			else
			{
				LogUtils.LogWarning("Attempting to set auth and server URLs multiple times");
			}
		}

		private void Init()
		{
			this._gameServerAddress = null;
			this._accountsServerAddress = null;
			this._platformServicesServerAddress = null;
			this.SettingsAddress = null;
			this.SettingsVersion = 1;
			this.SettingsName = "test";
			this._coroutineStarter = null;
			// Addresses start null so that the Setup guards can see whether they have run.
			this._logs = new Dictionary<LogContextType, Dictionary<LogLevel, List<string>>>();
			// Every context holds an empty list per level, so Logs[context][level] can be read.
			for (int context = 0; context < (int)LogContextType.END; context++)
			{
				Dictionary<LogLevel, List<string>> levels = new Dictionary<LogLevel, List<string>>();
				for (int level = 0; level < (int)LogLevel.END; level++)
				{
					levels[(LogLevel)level] = new List<string>();
				}
				this._logs[(LogContextType)context] = levels;
			}

			// CoroutineStarter is still null here, so this RequestMaker is replaced once a starter
			// is assigned.
			RequestMaker = new RequestMaker(this.CoroutineStarter);
    
			this.LastSceneName = null;

			this.GameSettings = new GameSettings();

			SetupServices();
		}

		private void DownloadGameSettings()
		{
			// With the defaults set here, the URL is "<accounts url>/v1/products/1/settings/test".
			var url = string.Format("{0}/v1/products/{1}/settings/{2}", this.SettingsAddress, this.SettingsVersion, this.SettingsName);
			RequestMaker.DoGetOnly(url, GameSettingsRequestDelegate, RequestTimeoutTolerance.MED, RequestRetryTolerance.MED, true);
		}

		private void GameSettingsRequestDelegate(string url,
											string responseBody,
											Dictionary<string, string> responseHeaders,
											string errors,
											object[] values)

		{
			// On any error text, the settings keep the defaults from Init.
			if (!string.IsNullOrEmpty(errors))
			{
				Logger.LogCommand(LogLevel.ERROR, string.Format("KotrContext,DownloadGameSettings: Failed trying to download settings  : {0}", errors));
				return;
			}

			// Copies into the existing GameSettings object instead of replacing it, so holders of
			// the old reference see the new values.
			this.GameSettings.SetValues(GameSettings.FromJson(new JsonNode(responseBody)));
			Logger.LogCommand(LogLevel.DEBUG, string.Format("KotrContext,DownloadGameSettings: Downloaded game settings correctly : {0}", this.GameSettings));
		}

		private void SetupServices()
		{
			// Called from Init, so Services exists before SetupPlatform or SetupChat register into
			// it.
			Services = new ServiceController<ServiceType>();
		}

		public void SetupChat(IChatService chatService, IChatService eventService)
		{
			// ChatConnectFailsafe, ReconnectChat and DisconnectChat all use this service, so they
			// need this call first.
			ChatService = chatService;
			Services.RegisterService(ServiceType.CHAT_SERVICE, this.ChatService);
			ServerEventService = eventService;
			Services.RegisterService(ServiceType.SERVER_EVENT_SERVICE, this.ServerEventService);
		}

		public void SetupCaching(string dataPath, bool disableCaching = false)
		{
			// FakeCache stands in when caching is disabled; otherwise the cache is rooted at
			// dataPath.
			if (disableCaching)
			{
				this.KotrCache = new FakeCache();
			}
			else
			{
				this.KotrCache = new KotrCache(dataPath);
			}
		}

		private void InitNetwork()
		{
		}

		public void NotifyMaintenance(bool maintenanceEntered, string message)
		{
			if (maintenanceEntered)
			{
				GameEvents.TriggerMaintenanceModeEntered();
			}
			else
			{
				GameEvents.TriggerMaintenanceModeExited();
			}
		}

		public void NotifyClientOutdated()
		{
			GameEvents.TriggerOutdatedClient();
		}

		public override void Update()
		{
			// Null until SetupGame runs, so ticks before then do nothing.
			if (ServerContext != null)
			{
				ServerContext.Tick();
			}
		}
	}
}
