/*
 * Keeps one persistent game object that owns the client's managers, and the rest of the client
 * reaches them through the static Instance. Reading Instance while playing creates the object.
 * Awake runs inside that AddComponent, builds the managers and subscribes to logging, reload and
 * game-state events; Start then starts the game context, and Update drives it each frame.
 * SetupAssetManager and SetupMetricsManager are called later and must run before members that use
 * their managers, such as LoadAssets and SettlementHasBeenLoaded. Unity log output is kept in a
 * capped stack with UI metadata, and static helpers route world-map requests either to a loaded
 * map or through a scene load with arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.WorldMap;
using static Belvevik.Kotr.Model.GameState;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Services.Context;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.View.Chat.Mediators;
using Belvevik.AssetBundleManager;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.CrossPlatform;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.Manager;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;

using Cymetec;
using SharpRaven;
using Logger = Belvevik.Lumberjack.Logger;
using Screen = UnityEngine.Screen;

namespace Belvevik.Kotr.Services
{
    public class ClientSingleton : MonoBehaviour
    {
        private TransitionManager _transitionManager;
        private PopupPanelsManager _popupPanelsManager;

        private VolumeOverridesManager _volumeOverridesManager;
        
        private Belvevik.AssetBundleManager.AssetBundleManager _assetBundleManager;
        private AppVersionManager _appVersionManager;

        private AudioManager _audioManager;

        private UiModel _uiModel;
        private UIStateManager _uiStateManager;
        private TutorialManager _tutorialManager;

        static private ClientSingleton instance;
        private UIStateManagerPlugin _stateManagerPlugin;

        /// <summary>
        /// Free-form timing marks keyed by realtimeSinceStartup, so iterating the sorted dictionary
        /// gives them in time order.
        /// </summary>
        private static SortedDictionary<float, string> s_timings = new SortedDictionary<float, string>();
        /// <summary>
        /// Named profile sections for AddTiming's "Profile" messages, each with its call count,
        /// accumulated seconds and the start time of its open run.
        /// </summary>
        private static Dictionary<string, ProfileTiming> s_ProfileTimings = new Dictionary<string, ProfileTiming>();

        /// <summary>
        /// startTime is zero while the section is not running, and AddTiming relies on that when it
        /// chooses which section to close.
        /// </summary>
        class ProfileTiming
        {
            public int calls;

            public float totalTime;
            public float startTime;
        };

        /// <summary>
        /// Names starting with "Profile" drive the section profiler, and any other name is recorded
        /// as a mark at the current time. Example: "Profile load" at 2.0 s creates or restarts the
        /// entry "load" and adds one call; a later "Profile end" at 2.5 s closes the section with
        /// the greatest startTime, here "load", adds 0.5 s to its total and resets its start to
        /// zero.
        /// </summary>
        public static void AddTiming(string name)
        {
            if (name.StartsWith("Profile"))
            {
                // Only "Profile " with a trailing space is removed, so "Profile end" becomes
                // "end", and any remaining name that begins with "end" closes a section instead of
                // opening one.
                string endName = name.Replace("Profile ", string.Empty);
                if (endName.StartsWith("end"))
                {
                    // The most recently started open section wins, so nested sections close
                    // innermost first. A section with startTime zero is never picked, and when no
                    // section is open the end mark does nothing.
                    ProfileTiming best = null;
                    float time = 0.0f;
                    foreach (ProfileTiming timing in s_ProfileTimings.Values)
                    {
                        if (timing.startTime > time)
                        {
                            time = timing.startTime;
                            best = timing;
                        }
                    }

                    if (best != null)
                    {
                        best.totalTime += Time.realtimeSinceStartup - best.startTime;
                        best.startTime = 0.0f;
                    }
                }
                else if (s_ProfileTimings.ContainsKey(endName))
                {
                    // Restarting a section that is still open overwrites its start, so the time of
                    // the unfinished run is not added.
                    s_ProfileTimings[endName].startTime = Time.realtimeSinceStartup;
                    s_ProfileTimings[endName].calls++;
                }
                else
                {
                    s_ProfileTimings.Add(endName, new ProfileTiming { calls = 1, startTime = Time.realtimeSinceStartup });
                }
            }
            else
            {
                var time = Time.realtimeSinceStartup;
                // Marks with an equal timestamp share one key, so their names are joined with " +
                // " instead of Add throwing on the duplicate key.
                if (!s_timings.ContainsKey(time))
                {
                    s_timings.Add(time, name);
                }
                else
                {
                    s_timings[time] += " + " + name;
                }
            }
        }

        /// <summary>
        /// Clears both the marks and the profile sections, including their call counts.
        /// </summary>
        public static void ClearTimings() { s_timings.Clear(); s_ProfileTimings.Clear(); }

        //To be used in shutting down session. We need our socket to get turned off with our Client Singleton
        private static Boolean _isAwoken = false;
        /// <summary>
        /// Set by OnApplicationQuit and never cleared here, so from then on Instance returns null
        /// for the rest of the run.
        /// </summary>
        private static Boolean _isShuttingDown = false;
        /// <summary>
        /// Records that OnApplicationQuit has already asked KotrContext to disconnect chat.
        /// </summary>
        private static Boolean _chatDisconnectStarted = false;

        /// <summary>
        /// Lazily creates the singleton while playing; outside play mode, with no existing
        /// instance, it returns null. AddComponent runs Awake at once, and Awake sets instance and
        /// creates the AudioManager, so the lines after it can use both. The coroutine starter
        /// added here is the one Start later passes to the game context. DontDestroyOnLoad keeps
        /// the object, and every component added here, across scene loads.
        /// </summary>
        public static ClientSingleton Instance
        {
            get
            {
                if (_isShuttingDown) { return null; }

                if (Application.isPlaying && instance == null)
                {
                    GameObject go = new GameObject("ClientSingleton");
                    instance = go.AddComponent<ClientSingleton>();

                    KotrContext.Instance.CoroutineStarter = instance.gameObject.AddComponent<CrossPlatformCoroutineStarter>();

                    instance.gameObject.AddComponent<SceneSwitchSpinner>();

                    instance.AudioManager.CreateRequiredComponents(instance.gameObject);
                    instance.gameObject.AddComponent<LocalAndPushNotificationManager>();

                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }

        /// <summary>
        /// Start-up: the managers that the fields and Update use, the log handlers, and the
        /// handlers that OnDestroy removes. Runs inside AddComponent, so instance is set first.
        /// </summary>
        void Awake()
        {
            // Awake sets instance itself, so a ClientSingleton created any other way also becomes
            // the one that Instance returns.
            instance = this;
            // This first read of GameConfig triggers its lazy load through GameConfig.LoadConfig.
            KotrVersion = GameConfig.Version;
            KotrBundleVersion = GameConfig.BundleVersion;
            // UnityConsoleLogHandler is registered with the logger of every log context, so all
            // Lumberjack output reaches the Unity console, subject to ShouldLog.
            foreach (LogContextType context in Enum.GetValues(typeof(LogContextType)))
            {
                LogContext.Instance.LoggerFactory.GetLogger(context).Register(UnityConsoleLogHandler);
            }
            LOD = new LevelOfDetail();
            UnityLogErrors = new Stack<ConsoleData>();
            ChatLog = new List<ChatAction>();
            PrivateMessageLog = new List<ChatAction>();
            AllianceChatLog = new List<ChatAction>();
            GlobalChatLog = new List<ChatAction>();
            LanguageSpecificLog = new List<ChatAction>();
            ChatMuteList = new List<string>();

            _transitionManager = new TransitionManager();
            _popupPanelsManager = new PopupPanelsManager();
            _audioManager = new AudioManager();
            _uiModel = new UiModel();
            _stateManagerPlugin = new UIStateManagerPlugin();
            _stateManagerPlugin.InitStateManagerAppHooks();
            _uiStateManager = (UIStateManager)UIStateManagerContext.Instance.UIStateManager();
            // TutorialManager is built with the config and then given the UI state manager fetched
            // just above; it receives its metrics manager only later, through SetupMetricsManager.
            _tutorialManager = new TutorialManager(GameConfig);
            _tutorialManager.SetUIStateManager(_uiStateManager);
            _appVersionManager = new AppVersionManager();
            MaintenanceManager = new MaintenanceManager();
            LanguageManager = new LanguageManager();
            GameController = new Belvevik.Kotr.ClientData.GameController();
            _screenManager = new ScreenManager();
            _sigilManager = new SigilManager();
            _sigilLargeManager = new SigilManager(true);
            _craftItemManager = new CraftItemManager();
            _craftBundleManager = new CraftingManifestManager();
            _settlementBuildingManager = new SettlementBuildingsManager();
            _swearFilter = new SwearFilter();
            _memoryUsage = new MemoryUsageTool();
            _textureManager = gameObject.AddComponent<TextureManager>();
            _instantiationManager = new InstantiationManager(4, 4);
            // Sentry reporting is optional: with no SentryUrl, RavenClient stays null and
            // HangleUnityLog sends nothing.
            if (!string.IsNullOrEmpty(GameConfig.SentryUrl))
            {
                _ravenClient = new RavenClient(GameConfig.SentryUrl);
            }

            // These handlers use managers such as TransitionManager and UIStateManager, all of
            // which exist by this point.
            ClientSingletonEvents.ReloadEventTriggered += HandleReloadTriggered;
            GameEvents.OnGameStateChange += HandleOnGameStateChange;
            Application.logMessageReceived += HangleUnityLog;
            // Marks that start-up has finished; OnApplicationPause records an app open only once
            // this is set.
            _isAwoken = true;
        }

        /// <summary>
        /// The game context starts once Instance has put the coroutine starter on this object.
        /// </summary>
        void Start()
        {
            ContextHandler.Instance.InitialiseContext(new CrossPlatformDateTimeFactory(), new CrossPlatformWWW(), GetComponent<CrossPlatformCoroutineStarter>(), KotrVersion, GameConfig.PlatformApiKey);
        }


        /// <summary>
        /// Guarded by _isShuttingDown, so this work runs only once. Chat disconnect is requested
        /// first. The game object is destroyed after a 3-second delay, while instance is cleared at
        /// once, and from then on Instance returns null.
        /// </summary>
        void OnApplicationQuit()
        {
            if (!_isShuttingDown)
            {
                _isShuttingDown = true;
                if (!_chatDisconnectStarted && KotrContext.Instance != null)
                {
                    KotrContext.Instance.DisconnectChat();
                    _chatDisconnectStarted = true;
                }
                Destroy(instance.gameObject, 3);
                ClientSingleton.instance = null;
            }
        }

        /// <summary>
        /// Time.time fills the {0} slot and the OS message fills {1}; the message is then passed to
        /// MemoryUsageTool.LogLowMemoryWarningToServer.
        /// </summary>
        private void OnLowMemoryWarning(string message)
        {
            Logger.LogUi(LogLevel.WARN, String.Format("Received LowMemoryWarning from OS: {0} Bytes Used: {1}", Time.time, message));
            _memoryUsage.LogLowMemoryWarningToServer(message);
        }

        private void OnAppWillTerminate(string message)
        {
            Logger.LogUi(LogLevel.INFO, String.Format("Received AppWillTerminate event from OS: {0}", Time.time));
        }

        /// <summary>
        /// Unity calls this with true on pause and false on resume. The state goes to
        /// ApplicationFlow first. On resume in the settlement or world map, a game-server sync is
        /// forced, and both its success and error callbacks are empty. On pause, chat is
        /// disconnected unless the app is quitting. On resume, an app open is recorded.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            ApplicationFlow.TriggerApplicationPause(paused);

            if (!paused)
            {
                if (TransitionManager.CurrentScene.Equals("settlement") || TransitionManager.CurrentScene.Equals("worldmap"))
                {
                    GameService gs = KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>();
                    gs.ForceSyncWithGameServer(new Utility.CallbackContainer<int>((item) =>
                    {

                    }, (error) =>
                    {

                    }));
                }
            }

            if (paused && !_isShuttingDown && KotrContext.Instance != null)
            {
                KotrContext.Instance.DisconnectChat();
            }

            if (!paused)
            {
                // A resume before Awake has finished does not count as an app open.
                if (_isAwoken)
                {
                    CymetecPlatform.Instance.TrackAppOpen();
                }
            }
        }

        /// <summary>
        /// Receives every Unity log message through Application.logMessageReceived. Each one is
        /// stored with the top panel id, the scene name, the panel stack and the session time. The
        /// "2 audio listeners" warning is dropped, and so is every message once Instance returns
        /// null during shutdown.
        /// </summary>
        private void HangleUnityLog(string name, string stack, LogType type)
        {
            if (name.Contains("2 audio listeners") || Instance == null)
            {
                return;
            }

            Dictionary<string, string> metaData = new Dictionary<string, string>();
            metaData.Add("window", Instance.UIStateManager.GetPanelIdOnTop());
            metaData.Add("scene", Instance.TransitionManager.GetCurrentSceneName());

            var windowStack = string.Empty;
            // Each panel id is followed by " - ", so panels a and b give "a - b - ".
            foreach (string pid in Instance.UIStateManager.GetStackPanelIds())
            {
                windowStack += pid + " - ";
            }

            metaData.Add("window-stack", windowStack);
            metaData.Add("session-time", Time.realtimeSinceStartup.ToString("F2"));

            UnityLogErrors.Push(new ConsoleData(name, stack, type, metaData));

            // Exceptions and asserts go to Sentry when a client exists; the inner check excludes
            // LogType.Error, so plain errors are only kept locally.
            if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
            {
                if (RavenClient != null && type != LogType.Error)
                {
                    try
                    {
                        RavenClient.CaptureUntiyLog(name, stack, type, null, null);
                    }
                    catch (Exception e)
                    {
                        // A failure inside Sentry capture is stored as an error entry in the same
                        // stack instead of escaping the log callback.
                        UnityLogErrors.Push(new ConsoleData("[SENTRY EXCEPTION] " + e.Message, e.StackTrace.ToString(), LogType.Error, new Dictionary<string, string>()));
                    }
                }
            }

            // Keeps at most 150 entries; Pop removes from the top of the stack, which holds the
            // most recently pushed entries.
            while (UnityLogErrors.Count > 150)
            {
                UnityLogErrors.Pop();
            }
        }

        private void HandleOnGameStateChange(GameStates newState)
        {
            Debug.Log("Game state changed to: " + newState);
        }

        /// <summary>
        /// Undoes the subscriptions made in Awake and in RegisterBackButtonEvents.
        /// </summary>
        void OnDestroy()
        {
            ClientSingletonEvents.ReloadEventTriggered -= HandleReloadTriggered;
            GameEvents.OnGameStateChange -= HandleOnGameStateChange;
            UIStateManagerEvents.OnScreenHistoryCloseAppDelegate -= OnCloseAppEvent;
        }

        public void ShowLeaderboards()
        {
            Social.ShowLeaderboardUI();
        }

        public void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }

        /// <summary>
        /// Creates the metrics manager once, using the accounts server address from KotrContext,
        /// and passes it to the tutorial manager; later calls do nothing. SettlementHasBeenLoaded
        /// calls into this manager, so this must run before that flag is first set to true.
        /// </summary>
        public void SetupMetricsManager()
        {
            if (_metricsManager == null)
            {
                _metricsManager = new MetricsManager(this, KotrContext.Instance.AccountsServerAddress);
                _tutorialManager.SetMetricsManager(_metricsManager);
            }
        }

        public LanguageManager LanguageManager { get; protected set; }
        public Belvevik.Kotr.ClientData.GameController GameController { get; protected set; }
        public MaintenanceManager MaintenanceManager { get; protected set; }

        /// <summary>
        /// Only the first call builds the manager; later calls are ignored, even with a different
        /// URL or manifest. The option follows the runtime: the editor gets IsEditor, the web
        /// player gets None, and every other platform gets LoadLocal. The new manager is shared
        /// with the state manager plugin and the texture manager, and LoadAssets needs it to exist.
        /// </summary>
        public void SetupAssetManager(string urlBase, string manifest)
        {
            if (AssetBundleManager == null)
            {
                if (Application.isEditor)
                {
                    _assetBundleManager = new Belvevik.AssetBundleManager.AssetBundleManager(urlBase, manifest, AssetBundleManagerOptions.IsEditor, trackCallbacks: false);
                }
                else if (Application.isWebPlayer)
                {
                    _assetBundleManager = new Belvevik.AssetBundleManager.AssetBundleManager(urlBase, manifest, AssetBundleManagerOptions.None, trackCallbacks: false);
                }
                else
                {
                    _assetBundleManager = new Belvevik.AssetBundleManager.AssetBundleManager(urlBase, manifest, AssetBundleManagerOptions.LoadLocal, trackCallbacks: false);
                }

                _stateManagerPlugin.AssetManager = _assetBundleManager;
                _textureManager.AssetBundleManager = this.AssetBundleManager;
            }
        }

        public AudioManager AudioManager
        {
            get { return _audioManager; }
        }

        public IUIStateManager UIStateManager
        {
            get { return _uiStateManager; }
        }

        public TutorialManager TutorialManager
        {
            get { return _tutorialManager; }
        }

        /// <summary>
        /// Handles the UI state manager's close-app request. It does nothing on server select, and
        /// nothing outside dynamic loading until the tutorial is complete. In the world map with no
        /// dialog on top, it returns to the settlement instead of asking. Otherwise, if no dialog
        /// is on top, a confirm-or-cancel alert decides whether the app quits.
        /// </summary>
        private void OnCloseAppEvent()
        {
            if (Application.loadedLevelName.Equals("serverselect")) return;
            if (!Application.loadedLevelName.Equals("dynamicloading") && !TutorialManager.TutorialComplete) return;

            // The scene name comes from SceneGOManager on the object tagged UIRoot; if either one
            // is missing, the world-map shortcut is skipped.
            var target = GameObject.FindGameObjectWithTag("UIRoot");
            if (target != null)
            {
                var sceneGOManager = target.GetComponent<SceneGOManager>();
                if (sceneGOManager != null && sceneGOManager.CurrentName.Equals("worldmap") && !_uiStateManager.IsAnyDialogOnTop())
                {
                    this.TransitionManager.LoadScene("settlement", false);
                    return;
                }
            }

            if (!_uiStateManager.IsAnyDialogOnTop())
            {
                Utilities.ShowAlert(Alert.AlertType.confirmOrCancel, L10NUtils.Localize("close_app_title"), L10NUtils.Localize("close_app_text"), OnCloseAppDialogResult);
            }
        }

        private void OnCloseAppDialogResult(Alert.Action action)
        {
            if (action == Alert.Action.confirmed)
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Runs when ClientSingletonEvents.TriggerReloadEvent fires. Account details are reset if
        /// the accounts service is registered, and then the dynamic loading scene is loaded.
        /// </summary>
        private void HandleReloadTriggered()
        {
            IAccountsService accountsService = (IAccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
            if (accountsService != null)
            {
                accountsService.ResetAccountDetails();
            }
            Instance.TransitionManager.LoadScene("dynamicloading", false);
        }


        /// <summary>
        /// Runs the game context each frame, then the three managers, which must exist before the
        /// first frame; none of them is null-checked.
        /// </summary>
        private void Update()
        {
            ContextHandler.Instance.Update();
            _screenManager.Update();
            _tutorialManager.TickTutorial();
            _instantiationManager.ResetAtFrameEnd();
        }

        public void PushNotifcationReceived(string jsonUserInfoString)
        {
            Logger.LogUi(LogLevel.INFO, "ClientSingleton::PushNotifcationReceived " + jsonUserInfoString);
        }

        /// <summary>
        /// Maps Lumberjack levels to Unity console calls. FATAL and EXCEPTION are wrapped in an
        /// Exception for Debug.LogException, so Unity reports them as LogType.Exception and
        /// HangleUnityLog sends them to Sentry. ERROR becomes LogType.Error, which stays local. Any
        /// unlisted level prints as a normal log.
        /// </summary>
        public void UnityConsoleLogHandler(string logMessage, LogLevel logLevel, LogContextType logContext)
        {
            if (!ShouldLog(logLevel, logContext)) { return; }
            switch (logLevel)
            {
                case LogLevel.WARN:
                    Debug.LogWarning(logMessage);
                    break;

                case LogLevel.FATAL:
                case LogLevel.EXCEPTION:
                    Debug.LogException(new System.Exception(logMessage));
                    break;

                case LogLevel.ERROR:
                    Debug.LogError(logMessage);
                    break;

                case LogLevel.INFO:
                case LogLevel.DEBUG:
                default:
                    Debug.Log(logMessage);
                    break;
            }
        }

        /// <summary>
        /// With IsDebug set, every level passes; otherwise a level passes only when its enum value
        /// is not above UiModel.ReleaseModeLogLevel.
        /// </summary>
        private bool ShouldLog(LogLevel logLevel, LogContextType logContext)
        {
            return (GameConfig.IsDebug || !(logLevel > UiModel.ReleaseModeLogLevel)) ? true : false;
        }

        /// <summary>
        /// Requires SetupAssetManager to have run first, because it reads through
        /// Instance.AssetBundleManager. The client config is parsed from JSON in DigitThread's work
        /// handler, and the completion handler passes the result to UiModel.UpdateConfig, so the UI
        /// model can change after this method returns. The volumes file is parsed synchronously. A
        /// missing asset is logged as FATAL, and the matching model is left as it was.
        /// </summary>
        public void LoadAssets()
        {
            TextAsset clientConfigJsonFile = Instance.AssetBundleManager.ResourcesLoad("client-config") as TextAsset;
            if (clientConfigJsonFile != null)
            {
                DigitThread thread = new DigitThread();
                thread.OnDoWork += (object arg, ref object data) =>
                {
                    string json = (string)arg;
                    data = ClientConfig.ClientConfig.FromJson(new JsonNode(json));
                };
                thread.OnCompleteByCallerContext += delegate (object obj)
                {
                    ClientConfig.ClientConfig ccf = (ClientConfig.ClientConfig)obj;
                    _uiModel.UpdateConfig(ccf);
                };
                thread.DoWorkAsync(clientConfigJsonFile.text);
            }
            else
            {
                Logger.LogUi(LogLevel.FATAL, "ClientSingleton::LoadAssets() client-config NULL");
            }

            var volumesJsonFile = Instance.AssetBundleManager.LoadAsset("text/volumes", typeof(TextAsset)) as TextAsset;
            if (volumesJsonFile != null)
            {
                _volumeOverridesManager = VolumeOverridesManager.FromJson(new JsonNode(volumesJsonFile.text));
            }
            else
            {
                Logger.LogUi(LogLevel.FATAL, "ClientSingleton::LoadAssets() volumesJsonFile NULL");
            }
        }

        /// <summary>
        /// Converts the tile to its region start point. The realm there must not be closing soon,
        /// and the tile must belong to this world; otherwise an alert is shown and false is
        /// returned.
        /// </summary>
        static bool CanMoveToRealm(MapPoint location)
        {
            WorldMapService worldMapService = KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>();
            MapPoint realmStartPoint = Belvevik.Kotr.Utility.MapUtils.TileToRegion(location);
            if (worldMapService.IsRealmClosingSoon(realmStartPoint) || !worldMapService.IsTileInOurWorld(location))
            {
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("popup_realm_unavailable_title"), L10NUtils.Localize("popup_realm_unavailable_text"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the world map to follow a path. If no map manager is found, the world map scene is
        /// loaded with the command and path id, plus "goto" when a position is given. If the map is
        /// loaded and the position lies in the current grid, the path is tracked directly.
        /// Otherwise the arguments are forced onto the transition manager and the map pans to the
        /// position.
        /// </summary>
        public static void TrackOnPath(int pathId, MapPoint currentPosition = null)
        {
            GameObject worldMapManager = GameObject.FindGameObjectWithTag("MapManager");
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["command"] = WorldMapManager.TRACK_ON_PATH_CMD;
            args["trackpath"] = pathId;

            if (worldMapManager == null)
            {
                if (currentPosition != null)
                {
                    args["goto"] = currentPosition;
                }
                ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true, false, null);
            }
            else
            {
                if (currentPosition != null && (WorldMapManager.IsWorldPointInCurrentGrid(currentPosition)))
                {
                    WorldMapManager wmm = worldMapManager.GetComponent<WorldMapManager>();
                    wmm.TrackPath(pathId);
                }
                else
                {
                    if (currentPosition != null)
                    {
                        args["goto"] = currentPosition;
                    }
                    ClientSingleton.Instance.TransitionManager.ForceSetSceneArgs(args);
                    WorldMapManager wmm = worldMapManager.GetComponent<WorldMapManager>();
                    wmm.PanToAnyRealmTile(currentPosition);
                }
            }
        }

        /// <summary>
        /// A realm rejected by CanMoveToRealm stops here, after its alert. Without a loaded map,
        /// the world map scene loads with SHOW_MAP_POINT_CMD and the location; with one, the map
        /// pans straight to the location.
        /// </summary>
        public static void ShowMapPoint(MapPoint location)
        {
            if (!CanMoveToRealm(location)) return;

            GameObject worldMapManager = GameObject.FindGameObjectWithTag("MapManager");
            if (worldMapManager == null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                args["command"] = WorldMapManager.SHOW_MAP_POINT_CMD;
                args["goto"] = location;

                ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true, false, null);
            }
            else
            {
                WorldMapManager wmm = worldMapManager.GetComponent<WorldMapManager>();
                wmm.PanToAnyRealmTile(location);
            }
        }

        /// <summary>
        /// Routes the same way as ShowMapPoint, with the target id added to the arguments; a loaded
        /// map opens the attack screen itself.
        /// </summary>
        public static void OpenAttackScreen(string targetId, MapPoint location)
        {
            if (!CanMoveToRealm(location)) return;

            GameObject worldMapManager = GameObject.FindGameObjectWithTag("MapManager");
            if (worldMapManager == null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                args["command"] = WorldMapManager.OPEN_ATTACK_SCREEN_CMD;
                args["goto"] = location;
                args["target"] = targetId;

                ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true, false, null);
            }
            else
            {
                WorldMapManager wmm = worldMapManager.GetComponent<WorldMapManager>();
                wmm.OpenAttackScreen(targetId, location);
            }
        }

        [SerializeField]
        public int MaxChatMessagesKept = 40;

        public LevelOfDetail LOD;
        /// <summary>
        /// Filled by HangleUnityLog, with the newest entry on top and at most 150 entries.
        /// </summary>
        public Stack<ConsoleData> UnityLogErrors;

        public List<ChatAction> ChatLog;
        public List<ChatAction> PrivateMessageLog;
        public List<ChatAction> AllianceChatLog;
        public List<ChatAction> GlobalChatLog;
        public List<ChatAction> LanguageSpecificLog;
        public List<string> ChatMuteList;

        public TransitionManager TransitionManager
        {
            get { return _transitionManager; }
        }

        public String KotrVersion { get; set; }
        public String KotrBundleVersion { get; set; }

        private float _pingInitTime;

        private GameConfig _gameConfig;
        /// <summary>
        /// Loads the config on first access and then caches it; Awake's read of Version is normally
        /// that first access.
        /// </summary>
        public GameConfig GameConfig
        {
            get
            {
                if (_gameConfig == null)
                    _gameConfig = GameConfig.LoadConfig();

                return _gameConfig;
            }
        }

        public PopupPanelsManager PopupPanelsManager
        {
            get
            {
                return _popupPanelsManager;
            }
        }

        public UiModel UiModel
        {
            get { return _uiModel; }
        }

        public VolumeOverridesManager VolumeOverridesManager
        {
            get { return _volumeOverridesManager; }
        }

        public Belvevik.AssetBundleManager.AssetBundleManager AssetBundleManager
        {
            get
            {
                return _assetBundleManager;
            }
        }

        public AppVersionManager AppVersionManager
        {
            get { return _appVersionManager; }
            protected set
            {
                _appVersionManager = value;
            }
        }

        public SettingsModel.SettingsModel SettingsModel
        {
            get;
            set;
        }

        public bool GooglePlayActivated { get; set; }

        private bool _settlementHasBeenLoaded;
        /// <summary>
        /// Each change from false to true sends the settlement_loaded funnel event and logs it;
        /// other assignments only store the value. Setting the flag to false and then true again
        /// sends the event again. The funnel call needs _metricsManager, which exists only after
        /// SetupMetricsManager.
        /// </summary>
        public bool SettlementHasBeenLoaded
        {
            get
            {
                return _settlementHasBeenLoaded;
            }
            set
            {
                if (_settlementHasBeenLoaded == false && value)
                {
                    _settlementHasBeenLoaded = true;
                    _metricsManager.SendFunnelEvent("fte_p01", "settlement_loaded");
                    Logger.LogUi(LogLevel.INFO, "First Load of Settlement this session");
                }
                else
                {
                    _settlementHasBeenLoaded = value;
                }
            }
        }

        /// <summary>
        /// Shows an error alert, and whichever action closes it starts ClearUICacheDelayed.
        /// </summary>
        public void ClearUICacheOnException()
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), L10NUtils.Localize("error_message_client_exception"), ClearCacheOnConfirm);
        }

        private void ClearCacheOnConfirm(Alert.Action action)
        {
            StartCoroutine(ClearUICacheDelayed());
        }

        /// <summary>
        /// Waits 0.5 s, clears the UI state manager's cache, waits another 0.5 s, and then sets up
        /// the background click listener again, as LevelWasLoaded does after its own cache setup.
        /// </summary>
        private IEnumerator ClearUICacheDelayed()
        {
            yield return new WaitForSeconds(0.5f);
            ClearUICache();
            yield return new WaitForSeconds(0.5f);
            _stateManagerPlugin.SetupBackgroundClickListener();
        }

        public void ClearUICache()
        {
            _uiStateManager.ClearCache();
        }

        /// <summary>
        /// Passes a level load to the language, transition and audio managers. It then rebuilds the
        /// UI scene cache under this object's transform, restores the background click listener and
        /// re-registers the back-button handler.
        /// </summary>
        public void LevelWasLoaded(int level)
        {
            LanguageManager.LevelWasLoaded(level);
            _transitionManager.LevelWasLoaded(level);
            _audioManager.LevelWasLoaded(level);
            _uiStateManager.SetupSceneCache(gameObject.transform);
            _stateManagerPlugin.SetupBackgroundClickListener();
            RegisterBackButtonEvents();
        }

        /// <summary>
        /// Removing before adding leaves this instance with a single subscription, however often
        /// this runs, for example on every LevelWasLoaded.
        /// </summary>
        public void RegisterBackButtonEvents()
        {
            UIStateManagerEvents.OnScreenHistoryCloseAppDelegate -= OnCloseAppEvent;
            UIStateManagerEvents.OnScreenHistoryCloseAppDelegate += OnCloseAppEvent;
        }

        /// <summary>
        /// Only 1 means true; 0 or any other number hides the button.
        /// </summary>
        public void SetShouldShowSaveButton(int shouldShow)
        {
            KotrContext.Instance.GameSettings.ShouldShowSaveButton = shouldShow == 1;
        }

        public void SetShouldShowSignoutButton(int shouldShow)
        {
            // Same rule as the save button: only 1 shows the sign-out button.
            KotrContext.Instance.GameSettings.ShouldShowSignoutButton = shouldShow == 1;
        }

        private SigilManager _sigilManager;
        private SigilManager _sigilLargeManager;
        private CraftItemManager _craftItemManager;
        private CraftingManifestManager _craftBundleManager;
        private SettlementBuildingsManager _settlementBuildingManager;

        private MetricsManager _metricsManager;
        private ScreenManager _screenManager;
        private SwearFilter _swearFilter;
        private MemoryUsageTool _memoryUsage;
        private RavenClient _ravenClient;
        private TextureManager _textureManager;
        private InstantiationManager _instantiationManager;

        public SigilManager SigilManager { get { return _sigilManager; } }
        public SigilManager SigilLargeManager { get { return _sigilLargeManager; } }
        public CraftItemManager CraftItemManager { get { return _craftItemManager; } }
        public CraftingManifestManager CraftingManifestManager { get { return _craftBundleManager; } }
        public SettlementBuildingsManager SettlementBuildingsManager { get { return _settlementBuildingManager; } }
        public MetricsManager MetricsManager { get { return _metricsManager; } }
        public ScreenManager ScreenManager { get { return _screenManager; } }
        public SwearFilter SwearFilter { get { return _swearFilter; } }
        public MemoryUsageTool MemoryUsage { get { return _memoryUsage; } }
        public RavenClient RavenClient { get { return _ravenClient; } }
        public TextureManager TextureManager { get { return _textureManager; } }
        public InstantiationManager InstantiationManager { get { return _instantiationManager; } }

        /// <summary>
        /// Decides once, when Awake constructs it, whether the device is Low or High spec.
        /// </summary>
        public class LevelOfDetail
        {
            public enum DeviceSpec
            {
                Low,
                High
            }

            public DeviceSpec Category { get { return this._deviceSpec; } }

            private DeviceSpec _deviceSpec;

            public LevelOfDetail()
            {
                _deviceSpec = DeviceSpec.High;

                // systemMemorySize is in megabytes, so a 512 MB device, or a screen 720 pixels
                // high, counts as Low; both checks must pass for High.
                if (SystemInfo.systemMemorySize < 600 ||
                    Screen.currentResolution.height < 800)
                {
                    _deviceSpec = DeviceSpec.Low;
                }
            }

            /// <summary>
            /// Low-spec devices get 0.1 and High devices get 1.
            /// </summary>
            public float AntModifier
            {
                get
                {
                    switch (_deviceSpec)
                    {
                        case DeviceSpec.Low:
                            return 0.1f;

                        default:
                            return 1f;
                    }
                }
            }
        }

        /// <summary>
        /// One captured log entry; its time is taken when the entry is constructed.
        /// </summary>
        public class ConsoleData
        {
            public string name;
            public string stack;
            public LogType type;
            public float time;
            public Dictionary<string, string> metaData;

            public ConsoleData(string name, string stack, LogType type, Dictionary<string, string> metaData)
            {
                this.name = name;
                this.stack = stack;
                this.type = type;
                this.time = Time.realtimeSinceStartup;
                this.metaData = metaData;
            }
        }
    }
}
