using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Gripeclient.Service;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.CrossPlatform;

namespace Belvevik.Kotr.Services.Context
{
	/// <summary>
	/// Class: ContextHandler
	/// 
	/// Handles the setup of the game context and its network settings.
	/// 
	/// </summary>
	public class ContextHandler : Belvevik.Kotr.View.Mediators.BaseMediator
	{
		/// <summary>
		/// The constructor is private, so the only instance is the one created through Instance.
		/// </summary>
		private ContextHandler ()
        {
            ContextInitialised = false;
		}
		
		private static ContextHandler _instance = null;
		/// <summary>
		/// The instance is created on the first read of Instance and reused after that.
		/// </summary>
		public static ContextHandler Instance {
			get {
				if(_instance == null)
				{
					_instance = new ContextHandler();
				}
				return _instance;
			}
		}

        /// <summary>
        /// If contedxt has been initialised
        /// </summary>
        public bool ContextInitialised
        {
            get;
            private set;
        }

        /// <summary>
        /// If the network has been initialised
        /// </summary>
        public bool NetworkInitialised
        {
            get;
            private set;
        }

		/// <summary>
		/// Evaluate our Game Context if appropriate
		/// </summary>
		public void Update()
		{
			// Calls are ignored until both InitialiseContext and InitialiseNetwork have completed.
			if(ContextInitialised && NetworkInitialised)
			{
				KotrContext.Instance.Update();
			}
		}
		
        /// <summary>
        /// Init the context
        /// </summary>
        /// <param name="dateTimeFactory">Date time factory.</param>
        /// <param name="wwwFactory">Www factory.</param>
        /// <param name="coroutineStarter">Coroutine starter.</param>
        /// <param name="version">Build version.</param>
        /// <param name="platformApiKey">Platform API key.</param>
		public void InitialiseContext(CrossPlatformDateTimeFactory dateTimeFactory, CrossPlatformWWW wwwFactory, CrossPlatformCoroutineStarter coroutineStarter, string version, string platformApiKey)
		{
			// This flag is only passed to the caching setup below.
			bool isWebPlayer = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXWebPlayer
						  || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsWebPlayer;

			// Only the first call applies. Later calls log a warning and keep the first factories,
			// version and key.
			if(ContextInitialised == false)
			{
				KotrContext.Instance.DateTimeFactory = dateTimeFactory;
				KotrContext.Instance.WWWFactory = wwwFactory;
				KotrContext.Instance.CoroutineStarter = coroutineStarter;
				KotrContext.Instance.ClientVersion = version;
				KotrContext.Instance.PlatformApiKey = platformApiKey;

                // Chat and alliance chat each get their own service instance.
                KotrContext.Instance.SetupChat(chatService: new WebSocketChatService(), eventService: new WebSocketChatService());
				KotrContext.Instance.SetupCaching (UnityEngine.Application.persistentDataPath, isWebPlayer);
				// Reads ClientSingleton's GameConfig, so the game config must be loaded before
				// this runs.
				KotrContext.Instance.IsDebug = ClientSingleton.Instance.GameConfig.IsDebug;
				ContextInitialised = true;
			}
			else
			{
				Logger.LogUi(LogLevel.WARN, "Attempting to initialise KOTR context again!");
			}
		}

        /// <summary>
        /// Inits the game network parts.
        /// </summary>
        /// <param name="gameServerUrl">Game server URL.</param>
        /// <param name="chatServerUrl">Chat server URL.</param>
        /// <param name="bellmanEventsUrl">Bellman events URL.</param>
        public void InitGameNetwork(string gameServerUrl, string chatServerUrl, string bellmanEventsUrl)
        {
            // This is not guarded by the initialised flags, so it applies on every call, including
            // before InitialiseContext.
            KotrContext.Instance.SetupGame (
                gameUrl:             gameServerUrl, 
                chatUrl:             chatServerUrl, 
                bellmanEventsUrl:    bellmanEventsUrl,
                asyncJsonParsing:    Shared.Utility.Utilities.UseAsyncJsonParsing());
        }

        /// <summary>
        /// Initialises the network.
        /// </summary>
        /// <param name="accountsServerUrl">Account server url.</param>
        /// <param name="paymentsServerUrl">Payment server url.</param>
        /// <param name="platformServicesUrl">Platform services server url.</param>
		public void InitialiseNetwork(
            string accountsServerUrl, 
            string paymentsServerUrl, 
            string platformServicesUrl)
		{
			// InitialiseContext must run first. Otherwise a warning is logged, nothing is set up
			// and NetworkInitialised stays false.
			if(ContextInitialised)
			{
				if (NetworkInitialised == false)
				{
					KotrContext.Instance.SetupPlatform(
                        accountsUrl: accountsServerUrl, 
                        paymentsServerAddress: paymentsServerUrl, 
                        platformServicesServerAddress: platformServicesUrl);
					NetworkInitialised = true;
				}
				else
				{
					Logger.LogUi(LogLevel.WARN, "Attempting to initialise KOTR context network settings again!");
				}
			}
			else
			{
				Logger.LogUi(LogLevel.WARN, "Attempting to initialise KOTR context network settings, before initialising context!");
			} 
		}

		public void OverridePlatformUrls(
			string accountsServerUrl, 
			string paymentsServerUrl, 
			string platformServicesUrl)
		{
			// Overrides apply only after both context and network are initialised. Otherwise the
			// current URLs are kept and a warning is logged.
			if(ContextInitialised && NetworkInitialised)
			{
				KotrContext.Instance.OverridePlatformUrls(
					accountsUrl: accountsServerUrl, 
					paymentsServerAddress: paymentsServerUrl, 
					platformServicesServerAddress: platformServicesUrl);
			}
			else
			{
				Logger.LogUi(LogLevel.WARN, "Attempting to override KOTR context network settings, before initialising context & network!");
			} 
		}
    }
}
