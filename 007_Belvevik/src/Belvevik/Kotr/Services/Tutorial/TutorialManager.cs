using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Services.ClientConfig;
using Screen = UnityEngine.Screen;
using Logger = Belvevik.Lumberjack.Logger;

namespace Belvevik.Kotr.Services.Tutorial
{
    public class TutorialManager : BaseMediator, IBehaviourTreeManager
    {
        #region Enum Types

        private enum TutorialActionType
        {
            TAT_NONE,
            TAT_SHOW_CLICK_MARKER,
            TAT_HIDE_CLICK_MARKER,
            TAT_SHOW_CINEMATIC,
            TAT_UPDATE_CINEMATIC,
            TAT_CLOSE_CINEMATIC,
            TAT_CANCEL_BLOCKER,
            TAT_OPEN_WINDOW,
            TAT_PAN,
            TAT_ZOOM,
            TAT_PAN_ZOOM,
            TAT_PAN_MAP
        }

        public enum TutorialArrowPosition
        {
            TUTAP_TOP,
            TUTAP_LEFT,
            TUTAP_BOTTOM,
            TUTAP_RIGHT
        }

        #endregion

        public delegate void OnTutorialComplete();

        #region Public Members
        public  OnTutorialComplete tutorialCompleteDelegate;
        #endregion

        #region Private Members

        private const int CAMERA_UI_DEPTH = 4;
        private const int CAMERA_SETTLEMENT_DEPTH = 0;
        private const int CAMERA_MAP_DEPTH = 2;

        // The root node for the behaviour tree.
        private IBehaviourTreeNode _rootNode;

        // The manager for the panels.
        private IUIStateManager _UIManager;

        private MetricsManager _metricsManager;

        private GameConfig _config;

        private Transform _transformRoot;
        private SettlementManager _settlementManager;
        private WorldMapManager _worldmapManager;

        private TutorialHolder _holder;

        // Has the tutorial been completed?
        private bool _isComplete;
        private bool _skippedForEvents = false;

        // Save the last action received so that we can update the
        // tutorial elements once we are done ticking the tree.
        private TutorialActionType _lastActionRecieived;

        // Save the last bool that was received.
        private bool _lastBoolRecieved;

        // Save the last string that was received.
        private string _savedStringValue;

        // Save the last object passed as a parameter.
        private System.Object _savedObjectParameter;

        // Save the last model tile position that was received.
        private MapPoint _savedModelTilePoint;

        // Save the last position that was received.
        private Vector2 _savedPosition;

        // Save the last offset that was received.
        private Vector2 _savedOffset;

        // Save the last arrow position that was received.
        private TutorialArrowPosition _savedArrowPosition;

        // Save the last block all input bool that was received.
        private bool _savedBlockAllInput;

        // Save if we advisor is placed on the left or the right.
        private bool _savedAdvisorOnLeft;

        // Save if we should force the window position.
        private bool _savedForceWindowPosition;

        // Save the window offset.
        private float _savedWindowOffset;

        // Save if we should show the circle or just the arrow.
        private bool _savedShowCircle;

        // Save the window state.
        private TutorialWindow.TutorialWindowState _savedWindowState;

        // Save the last zoom value that was received.
        private float _savedZoomLevel;

        // Have the panning and zooming completed?
        private bool _panComplete;

        //has the tutorial tick happend yet this session?
        private bool _firstTutorialTickDone = false;

        //has the tutorial been done this session?
        private bool _tutorialDoneInThisSession = false;

        private bool _shouldEnableNotifications = true;
        #endregion

        #region Properties

        public int TutorialState
        {
            get { return _tutorialState; }
            set { _tutorialState = value; }
        }

        public bool TutorialComplete
        {
            get { return _isComplete; }
        }

        public bool TutorialDoneInThisSession
        {
            get { return _tutorialDoneInThisSession; }
            set { _tutorialDoneInThisSession = value; }
        }

        public bool FirstTutorialTickDone
        {
            get{ return _firstTutorialTickDone; }
        }

        public bool IsCinematicOpen
        {
            get { return _holder.IsCinematicOpen; } 
        }

        #endregion

        #region Blackboard Methods and variables

        // Blackboard, used to keep track of all information that the
        // tutorial leafs need.

        // Values to use as keys on the blackboard.
        public static string TOPMOST_WINDOW_KEY = "tut_topmost_panel";
        public static string TUTORIAL_STAGE_KEY = "tut_tutorial_state";
        public static string CURRENT_SCENE_KEY = "tut_current_scene";
        public static string INITIAL_TUTORIAL_STATE_KEY = "tut_initial_tutorial_state";
        public static string CINEMATIC_STATE_KEY = "tut_cinematic_state";
        public static string WORLDMAPMANGER_KEY = "tut_world_map_manger";
        public static string SETTLEMENTMANGER_KEY = "tut_settlement_manger";

        // Stores the blackboard information that shows which tutorial state a player is in
        // the key is a string, the value being an integer.
        private int _tutorialState = -1;

        // The fields of the blackboard.
        private Dictionary<string, TutorialBlackboardInfo> _blackboard;

        // A list of all tutorial state handles that are registered.
        private List<ITutorialStateHandler> _handlers;
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// ResetBlackBoard runs before CreateTree, so the keys the tree nodes query already exist.
        /// _config is assigned last and is not used during construction.
        /// </summary>
        public TutorialManager(GameConfig config) : base()
        {
            ResetBlackBoard();
            _rootNode = CreateTree();
            _config = config;
        }

        public override void OnDestroy()
        {
            tutorialCompleteDelegate = null;
            _rootNode = null;
            _metricsManager = null;
            _config = null;
            _holder = null;
            base.OnDestroy();
        }

        #endregion


        #region Blackboard Public Methods

        /// <summary>
        /// Sets the blackboard value.
        /// </summary>
        /// <param name="fieldName">Field name.</param>
        /// <param name="value">Value.</param>
        public void SetBlackboardValue(string fieldName, System.IComparable additionalInfo, System.IComparable value)
        {
            // When the field already exists but no chain entry matches additionalInfo, Add throws
            // on the duplicate key. A new entry is created only for a field name that is not
            // present yet.
            TutorialBlackboardInfo info = GetBlackboardInfoFromValues(fieldName, additionalInfo);

            if (info != null)
            {
                info.Value = value;
            }
            else
            {
                _blackboard.Add(fieldName, new TutorialBlackboardInfo(additionalInfo, value, null, Vector2.zero));
            }
        }

        /// <summary>
        /// Gets the value from blackboard.
        /// </summary>
        /// <returns>The value from blackboard.</returns>
        /// <param name="fieldName">Field name.</param>
        /// <param name="additionalInfo">Additional info.</param>
        public System.IComparable GetValueFromBlackboard(string fieldName, System.IComparable additionalInfo)
        {
            TutorialBlackboardInfo info = GetBlackboardInfoFromValues(fieldName, additionalInfo);

            return info == null ? null : info.Value;
        }

        #endregion

        #region Blackboard Private Methods
        /// <summary>
        /// Gets the blackboard info from fieldname/additional info.
        /// </summary>
        public TutorialBlackboardInfo GetBlackboardInfoFromValues(string fieldName, System.IComparable additionalInfo)
        {
            // A missing field name gives null rather than throwing, so callers must handle a null
            // result.
            if (_blackboard.ContainsKey(fieldName))
            {
                TutorialBlackboardInfo info = _blackboard[fieldName];

                if ((additionalInfo == null) || (additionalInfo.Equals(info.AdditionalInfo)))
                {
                    return info;
                }
                // Each field name holds a singly linked chain of entries, told apart by
                // AdditionalInfo. A null additionalInfo always returns the head of the chain.
                // Otherwise the chain is walked, and null is returned if nothing matches.
                while (info.Next != null)
                {
                    info = info.Next;
                    if (additionalInfo.Equals(info.AdditionalInfo))
                    {
                        return info;
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        public void ListAllBlackboardValues()
        {
            foreach (string key in _blackboard.Keys)
            {
                TutorialBlackboardInfo info = _blackboard[key];
                Logger.LogUi(LogLevel.INFO, "[" + key + ",'" + info.AdditionalInfo + "'");
                while (info.Next != null)
                {
                    info = info.Next;
                    Logger.LogUi(LogLevel.INFO, "[" + key + ",'" + info.AdditionalInfo + "'");
                }
            }
        }

        /// <summary>
        /// Resets the blackboard.
        /// </summary>
        private void ResetBlackBoard()
        {
            if (_blackboard == null)
            {
                _blackboard = new Dictionary<string, TutorialBlackboardInfo>();
            }
            else
            {
                _blackboard.Clear();
            }

            if (_handlers == null)
            {
                _handlers = new List<ITutorialStateHandler>();
            }
            else
            {
                _handlers.Clear();
            }

            // _tutorialState is -1 here after a construction or a reset. The stage node conditions
            // therefore compare against -1 until the first blackboard update.
            _blackboard.Add(TUTORIAL_STAGE_KEY, new TutorialBlackboardInfo(null, _tutorialState));
            _blackboard.Add(TOPMOST_WINDOW_KEY, new TutorialBlackboardInfo(null, string.Empty));
            _blackboard.Add(CURRENT_SCENE_KEY, new TutorialBlackboardInfo(null, TransitionManager.CurrentScene));
            _blackboard.Add(CINEMATIC_STATE_KEY, new TutorialBlackboardInfo(null, TutorialWindow.TutorialWindowState.TWS_NONE));
        }
        #endregion

        #region Blackboard Handler Public Methods
        /// <summary>
        /// Takes in a metrics manager which allows the tutorial manager to send Metrics Events
        /// </summary>
        /// <param name="metricsManager">Metrics manager.</param>
        public void SetMetricsManager(MetricsManager metricsManager)
        {
            _metricsManager = metricsManager;
        }

        /// <summary>
        /// Takes in the UIManager.
        /// Its needed, so board can get an updated information on the window on top.
        /// </summary>
        /// <param name="argument">Argument.</param>
        public void SetUIStateManager(IUIStateManager manager)
        {
            _UIManager = manager;
        }

        /// <summary>
        /// Registers the handler with the blackboard.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public bool RegisterTutorialStateHandler(ITutorialStateHandler handler, bool ignoreDuplicate)
        {
            // The handler is added to _handlers even when it is refused as a duplicate.
            // UpdateBlackboard will then still push its value on each tick, into the matching
            // entry if one exists, or it will log a warning.
            _handlers.Add(handler);
            if (_blackboard.ContainsKey(handler.FieldName))
            {
                if(ignoreDuplicate){
                    return false;
                }

                TutorialBlackboardInfo info = _blackboard[handler.FieldName];
                while (info.Next != null)
                {
                    info = info.Next;
                }

                // New entries are appended to the tail, so the head keeps being the one returned
                // for a null AdditionalInfo lookup.
                info.Next = new TutorialBlackboardInfo(handler.AdditionalInfo, handler.Value, handler.AttachedObject, handler.PositionOffset);
            }
            else
            {
                _blackboard.Add(handler.FieldName, new TutorialBlackboardInfo(handler.AdditionalInfo, handler.Value, handler.AttachedObject, handler.PositionOffset));
            }
            return true;
        }
            
        /// <summary>
        /// Unregisters the handler with the blackboard.
        /// </summary>
        /// <param name="handler">Handler.</param>
        public void UnregisterTutorialStateHandler(ITutorialStateHandler handler)
        {
            _handlers.Remove(handler);
            if (_blackboard.ContainsKey(handler.FieldName))
            {
                TutorialBlackboardInfo info = _blackboard[handler.FieldName];
                // A null AdditionalInfo on the handler always removes the head of the chain. The
                // handler's non-null key is compared against the head's, so a head stored with null
                // AdditionalInfo is simply not matched.
                if ((handler.AdditionalInfo == null) || (handler.AdditionalInfo.Equals(info.AdditionalInfo)))
                {
                    if (info.Next == null)
                    {
                        _blackboard.Remove(handler.FieldName);
                    }
                    else
                    {
                        // Promoting the next entry to head keeps the rest of the chain reachable
                        // under the same field name.
                        _blackboard[handler.FieldName] = info.Next;
                    }
                    return;
                }
                else
                {
                    if(info.Next == null)
                    {
                        return;
                    }

                    TutorialBlackboardInfo previous = info;
                    info = info.Next;

                    // Only the first matching entry is unlinked. If nothing matches, the chain is
                    // left unchanged.
                    while (info != null)
                    {
                        if (handler.AdditionalInfo.Equals(info.AdditionalInfo))
                        {
                            previous.Next = info.Next;
                            return;
                        }
                        previous = info;
                        info = info.Next;
                    }
                }
            }
        }
        #endregion

        #region Tutorial Holder Methods
        /// <summary>
        /// Registers the holder.
        /// </summary>
        /// <param name="holder">Holder.</param>
        public void RegisterTutorialHolder(TutorialHolder holder)
        {
            _holder = holder;
        }

        /// <summary>
        /// Unregisters the holder.
        /// </summary>
        public void UnregisterTutorialHolder()
        {
            _holder = null;
        }
        #endregion

        #region Settlement Manager Methods
        /// <summary>
        /// Registers the settlementManager.
        /// </summary>
        /// <param name="settlementManager">Holder.</param>
        public void RegisterSettlementManager(SettlementManager settlementManager)
        {
            _transformRoot = settlementManager.transform;
            _settlementManager = settlementManager;

            if (_blackboard.ContainsKey(SETTLEMENTMANGER_KEY))
            {
                _blackboard[SETTLEMENTMANGER_KEY] = new TutorialBlackboardInfo(null, "HAVE_SETTLEMENTMANGER");
            }
            else
            {
                _blackboard.Add(SETTLEMENTMANGER_KEY, new TutorialBlackboardInfo(null, "HAVE_SETTLEMENTMANGER"));
            }
        }

        /// <summary>
        /// Unregisters the settlement manager.
        /// </summary>
        public void UnRegisterSettlementManager()
        {
        }
        #endregion

        #region WorldMap Manager Methods
        /// <summary>
        /// Registers the worldmapManager.
        /// </summary>
        /// <param name="worldmapManager">Holder.</param>
        public void RegisterWorldMapManager(WorldMapManager worldmapManager)
        {
            _transformRoot = worldmapManager.transform;
            _worldmapManager = worldmapManager;
            
            if (_blackboard.ContainsKey(WORLDMAPMANGER_KEY))
            {
                _blackboard[WORLDMAPMANGER_KEY] = new TutorialBlackboardInfo(null, "HAVE_WORLDMAPMANGER");
            }
            else
            {
                _blackboard.Add(WORLDMAPMANGER_KEY, new TutorialBlackboardInfo(null, "HAVE_WORLDMAPMANGER"));
            }
        }

        /// <summary>
        /// Unregisters the worldmap manager.
        /// </summary>
        public void UnegisterWorldMapManager()
        {
        }
        #endregion

        /// <summary>
        /// Sets the skip button active.
        /// </summary>
        public void SetSkipButtonActive()
        {
            // The skip button is shown only in debug builds. The `true &&` has no effect, so
            // visibility is exactly _config.IsDebug.
            _holder.SetSkipButtonVisible(true && _config.IsDebug);
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        public void TickTutorial()
        {
            // Nothing runs until the settlement has loaded, and nothing runs once the tutorial is
            // complete. Completion is sticky until ResetCompleteState is called.
            if (ClientSingleton.Instance.SettlementHasBeenLoaded && !_isComplete)
            {
                if (!_firstTutorialTickDone)
                {
                    if (_UIManager != null)
                    {
                        // The back button is disabled only on the first tick. It is re-enabled in
                        // NotifyComplete.
                        _UIManager.BackButtonEnabled = false;
                    }
                }

                // Tree nodes record at most one pending action during Update. Clearing it first
                // means that a tick with no request performs no UI action, and that when several
                // requests arrive, only the last one executes.
                _lastActionRecieived = TutorialActionType.TAT_NONE;

                // The tutorial is still running, tick the behaviour tree.
                if (!UpdateBlackboard())
                {
                    _rootNode.Update();

                    // A node may call NotifyComplete during Update. After that the holder has been
                    // cleared, so the pending action is dropped rather than reopening UI.
                    if (!_isComplete)
                    {
                        ExecuteLastActionReceieved();
                    }
                }
                // The tutorial was already finished, notify so that the settlement screen can update to final tutorial state.
                else
                {
                    // Reaching this path means the tutorial was already finished at session start,
                    // so it does not count as done in this session.
                    TutorialDoneInThisSession = false;
                    NotifyComplete();
                }

                //mark the first tick as done
                _firstTutorialTickDone = true;
            }
        }

        /// <summary>
        /// The saved fields are shared between actions, such as _savedPosition for both markers and
        /// pans. Only the fields written by the action that was recorded last are meaningful here.
        /// </summary>
        private void ExecuteLastActionReceieved()
        {
            switch (_lastActionRecieived)
            {
                case TutorialActionType.TAT_HIDE_CLICK_MARKER:
                    {
                        // Input is unblocked only when the argument is true; with false the marker
                        // action changes nothing here.
                        if (_lastBoolRecieved)
                        {
                            _holder.BlockAllInput(false);
                        }
                    }
                    break;

                case TutorialActionType.TAT_SHOW_CLICK_MARKER:
                    {
                        _holder.SetClickPosition(_savedPosition, _savedOffset, _savedShowCircle, _savedArrowPosition);
                    }
                    break;

                case TutorialActionType.TAT_CANCEL_BLOCKER:
                    {
                        _holder.SetBlockersActive(false);
                    }
                    break;

                case TutorialActionType.TAT_OPEN_WINDOW:
                    {
                        // _savedObjectParameter is always wrapped as a single-element argument
                        // array, even when it is null.
                        _UIManager.ShowUI(_UIManager.InstantiateUI(_savedStringValue, new object[] {_savedObjectParameter}));
                        _holder.SetSkipButtonVisible(false);
                        break;
                    }
                case TutorialActionType.TAT_SHOW_CINEMATIC:
                    {
                        _holder.ShowCinematic(_savedWindowState, true);
                    }
                    break;

                case TutorialActionType.TAT_UPDATE_CINEMATIC:
                    {
                        _holder.ShowCinematic(_savedWindowState, false);
                    }
                    break;

                case TutorialActionType.TAT_CLOSE_CINEMATIC:
                    {
                        _holder.HideCinematic();
                    }
                    break;

                case TutorialActionType.TAT_PAN_MAP:
					{

					 	// With blockAllInput true, this branch passes false to BlockAllInput, and
					 	// so do TAT_PAN and TAT_PAN_ZOOM.
					 	if (_savedBlockAllInput)
						{
							_holder.BlockAllInput(false);
						}

                        // A null tile skips the pan entirely, so HasPanCompleted never turns true
                        // for it.
                        if (_savedModelTilePoint != null)
						{
                            // Removing the handler before adding it keeps a single subscription
                            // when a pan is requested again before the target is reached. Without
                            // it, HandlePanComplete would fire more than once.
                            MapControl.OnTargetReached -= HandlePanComplete;
                            MapControl.OnTargetReached += HandlePanComplete;

                            MapTouchCapture.SetPanToTileTarget(_savedModelTilePoint);
						}
					}
					break;

                case TutorialActionType.TAT_PAN:
                    {
                        if (_savedBlockAllInput)
                        {
                            _holder.BlockAllInput(false);
                        }

                        SettlementControl.OnTargetReached -= HandlePanComplete;
                        SettlementControl.OnTargetReached += HandlePanComplete;

                        // _savedPosition is a world position; it is converted into the local space
                        // of the settlement or world map root that was registered last.
                        PanZoom.SetPanZoomTarget( _transformRoot.InverseTransformPoint( _savedPosition ) , _savedZoomLevel);
                    }
                    break;

                case TutorialActionType.TAT_ZOOM:
                    {
                        // Since direct zoom is not implemented, do nothing here.
                    }
                    break;

                case TutorialActionType.TAT_PAN_ZOOM:
                    {
                        if (_savedBlockAllInput)
                        {
                            _holder.BlockAllInput(false);
                        }

                        SettlementControl.OnTargetReached -= HandlePanComplete;
                        SettlementControl.OnTargetReached += HandlePanComplete;

						// The zoom passed to PanAndZoomAction is ignored here. The pan always
						// targets zoom 0.8.
						const float UI_ZOOM = 0.8f;
						float zoom = UI_ZOOM;

                        PanZoom.SetPanZoomTarget( _transformRoot.InverseTransformPoint( _savedPosition ) , zoom);
                    }
                    break;
            }
        }

        /// <summary>
        /// Collects the current information about the tutorial.
        /// </summary>
        private bool UpdateBlackboard()
        {
            // Handler values are copied into their matching blackboard entries on each tick.
            // Lookup uses FieldName plus AdditionalInfo, so duplicate handlers that
            // RegisterTutorialStateHandler refused to chain will overwrite whatever entry matches
            // first.
            foreach (ITutorialStateHandler handler in _handlers)
            {
                TutorialBlackboardInfo info = GetBlackboardInfoFromValues(handler.FieldName, handler.AdditionalInfo);

                if (info != null)
                {
                    info.Value = handler.Value;
                }
                else
                {
                    Logger.LogUi(LogLevel.WARN, string.Format("Unable to find '{0}' - '{1}' - should not happen",
                        handler.FieldName, handler.AdditionalInfo));
                }
            }

            // _UIManager must be set before the first tick; this line dereferences it without a
            // check. The TOPMOST, stage, scene and cinematic entries are added by ResetBlackBoard,
            // so those four lookups always find an entry.
            string currentWindow = _UIManager.GetPanelIdOnTop();
            TutorialBlackboardInfo topMostInfo = GetBlackboardInfoFromValues(TOPMOST_WINDOW_KEY, null);
            topMostInfo.Value = currentWindow;

            int stage = SettlementService.GetTutorialStage();
            int role = 1;

            // Counts the unbroken run of low set bits in the stage mask, starting at bit 0, plus
            // one. For example, stage 0b0111 gives role 4, and stage 0b0101 gives role 2, because
            // bit 1 is clear and the count stops there. Higher bits past the first gap are
            // ignored.
            for (int tutFlag = 1; (tutFlag & stage) == tutFlag; tutFlag <<= 1)
            {
                role++;
            }
            // -1 is the value set at construction and by ResetCompleteState, so this branch runs
            // only on the first blackboard update after a reset. That is where the started metric
            // fires and the initial state gets recorded.
            if (_tutorialState == -1)  // starting tutorial
            {
                // If they're finished already just mark it as done and move on
                if (role == Kingdom.MAX_TUTORIAL_CLIENT_STATE)
                {
                    _isComplete = true;
                    _skippedForEvents = true;

                    // Notifications stay disabled only when the finished state is found on the
                    // very first tick of the session. A tutorial that finishes later in the
                    // session leaves the flag at true.
                    if(!_firstTutorialTickDone) _shouldEnableNotifications = false;

                    // Returning true makes TickTutorial skip the tree and call NotifyComplete.
                    // _skippedForEvents is set first, so no completion metric is sent for a player
                    // who was already done.
                    return true;
                }
                else
                {
                    _metricsManager.SendMetricsEvent("funnel.fte.tutorial_started", role);

                    if (_blackboard.ContainsKey(INITIAL_TUTORIAL_STATE_KEY))
                    {
                        _blackboard[INITIAL_TUTORIAL_STATE_KEY] = new TutorialBlackboardInfo(null, role);
                    }
                    else
                    {
                        _blackboard.Add(INITIAL_TUTORIAL_STATE_KEY, new TutorialBlackboardInfo(null, role));
                    }
                }
            }

            // This is written after the -1 check on purpose. If it ran earlier, the start branch
            // would never see -1 and the initial state would never be stored.
            _tutorialState = role;

            TutorialBlackboardInfo tutorialInfo = GetBlackboardInfoFromValues(TUTORIAL_STAGE_KEY, null);
            tutorialInfo.Value = _tutorialState;

            // Current Scene
            TutorialBlackboardInfo sceneInfo = GetBlackboardInfoFromValues(CURRENT_SCENE_KEY, null);
            sceneInfo.Value = TransitionManager.CurrentScene;

            // Current Cinematic
            TutorialBlackboardInfo cinematicInfo = GetBlackboardInfoFromValues(CINEMATIC_STATE_KEY, null);
            cinematicInfo.Value = TutorialWindow.LastCompletedState;

            // Freeze the user's settlement interaction while the tutorial runs.
            SettlementControl.TriggerFreezeUserSettlementInteraction(true);
            return false;
        }

        #region PublicTutorialMethods

        /// <summary>
        /// Enables a pointer to be displayed on the screen. This is displayed at the given screen position.
        /// </summary>
        /// <param name="markerPosition">Marker screen position.</param>
        /// <param name="offset">Offset required to place the marker in the correct location.</param>
        /// <param name="arrowPosition">Arrow direction.</param>
        public void DisplayClickMarker(Vector2 markerPosition, Vector2 offset, TutorialArrowPosition arrowPosition,
            bool showCircle)
        {
            _savedPosition = markerPosition;
            _savedOffset = offset;
            _savedArrowPosition = arrowPosition;
            _savedShowCircle = showCircle;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_SHOW_CLICK_MARKER;
        }

        /// <summary>
        /// Disables the ClickMarker action.
        /// </summary>
        public void HideClickMarkerAction(bool argument)
        {
            _lastBoolRecieved = argument;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_HIDE_CLICK_MARKER;
        }

        /// <summary>
        /// Show the cinematic panel in the given state.
        /// </summary>
        /// <param name="state">State to display the panel in.</param>
        public void ShowCinematic(TutorialWindow.TutorialWindowState state)
        {
            _savedWindowState = state;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_SHOW_CINEMATIC;
        }

        /// <summary>
        /// Updates the open cinematic panel to the given state.
        /// </summary>
        /// <param name="state">State.</param>
        public void UpdateCinematic(TutorialWindow.TutorialWindowState state)
        {
            _savedWindowState = state;
            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_UPDATE_CINEMATIC;
        }

        /// <summary>
        /// Closes the cinematic.
        /// </summary>
        public void CloseCinematic()
        {
            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_CLOSE_CINEMATIC;
        }

        /// <summary>
        /// Cancels the actual blocker panel.
        /// </summary>
        public void CancelBlockerAction()
        {
            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_CANCEL_BLOCKER;
        }

        /// <summary>
        /// Cancels all actions.
        /// </summary>
        public void CancelAllAction()
        {
            if (_holder != null)
            {
                _holder.ClearAll();
            }
        }

        public void OpenWindowAction(string windowToOpen, System.Object argument)
        {
            _savedStringValue = windowToOpen;
            _savedObjectParameter = argument;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_OPEN_WINDOW;
        }

        /// <summary>
        /// Pans to model tile action. Tell the WorldMapManager to pan to a particular model tile
        /// </summary>
        /// <param name="blockAllInput">If set to <c>true</c> block all input.</param>
        /// <param name="modelMapPoint">Model map point.</param>
        public void PanToModelTileAction(bool blockAllInput, MapPoint modelMapPoint)
        {
            _savedBlockAllInput = blockAllInput;
            _savedModelTilePoint = modelMapPoint;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_PAN_MAP;
        }

        /// <summary>
        /// Pan to the specified position.
        /// </summary>
        /// <param name="position">Position.</param>
        public void PanAction(bool blockAllInput, Vector2 targetPosition)
        {
            _savedBlockAllInput = blockAllInput;
            _savedPosition = targetPosition;

            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_PAN;
        }

        /// <summary>
        /// Zooms the to the specified level.
        /// </summary>
        /// <param name="zoomValue">Zoom level.</param>
        public void ZoomAction(bool blockAllInput, float zoomValue)
        {
            _savedBlockAllInput = blockAllInput;
            _savedZoomLevel = zoomValue;
            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_ZOOM;
        }

        /// <summary>
        /// Pans to the specified position and zooms to the given level.
        /// </summary>
        /// <param name="targetPosition">Target position.</param>
        /// <param name="zoomValue">Zoom value.</param>
        public void PanAndZoomAction(bool blockAllInput, Vector2 targetPosition, float zoomValue)
        {
            _savedBlockAllInput = blockAllInput;
            _savedZoomLevel = zoomValue;
            _savedPosition = targetPosition;
            // Register the last action taken so that we can execute it after the current tick has finished.
            _lastActionRecieived = TutorialActionType.TAT_PAN_ZOOM;
        }

        /// <summary>
        /// When panning has completed.
        /// </summary>
        private void HandlePanComplete()
        {
            // A single flag is shared by settlement and map pans, and both events are
            // unsubscribed. The first target reached ends whichever pan is pending.
            _panComplete = true;
            SettlementControl.OnTargetReached -= HandlePanComplete;
			MapControl.OnTargetReached -= HandlePanComplete;
        }

        /// <summary>
        /// Has the Pan action completed?
        /// </summary>
        public bool HasPanCompleted()
        {
            // Reading the flag consumes it, so a completed pan reports true exactly once.
            if (_panComplete)
            {
                _panComplete = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Has the Zoom action completed?
        /// </summary>
        /// <param name="level">Zoom level.</param>
        public bool IsAtZoomLevel(float zoomLevel)
        {
            // The tolerance is 0.01 world units of orthographic size. For example, 0.805 against a
            // target of 0.8 counts as reached.
            return ( Mathf.Abs(PanZoom.SceneCamera.orthographicSize  - zoomLevel) < 0.01f);
        }
        #endregion

        /// <summary>
        /// Notify blackboard that it has been completed.
        /// </summary>
        public void NotifyComplete()
        {
            // Both a skip and an already-finished start set this flag, so the completion metric is
            // sent only for a tutorial actually played to its end.
            if (!_skippedForEvents)
            {
                _metricsManager.SendMetricsEvent("funnel.fte.tutorial_completed");
            }

            _isComplete = true;

            // Subscribers run before the holder is cleared and the interaction locks are lifted.
            if (tutorialCompleteDelegate != null)
            {
                tutorialCompleteDelegate();
            }

            // _holder and _UIManager are dereferenced without checks. NotifyComplete must not run
            // after UnregisterTutorialHolder or OnDestroy.
            _holder.ClearAll();
            _holder.HideCinematic();

            //UnFreeze interactions
            MapControl.TriggerFreezeUserMapInteraction(false);
            SettlementControl.TriggerFreezeUserSettlementInteraction(false);

            // reset zoom
            PanZoom.SetZoomNormalized(0.5f);

            _UIManager.BackButtonEnabled = true;

            _holder.RemoveAdditiveSceneEnableDisable();
        }

        public void SetNotificationsState(bool state)
        {
        }

        public void SkipTutorial()
        {
            _metricsManager.SendMetricsEvent("funnel.fte.tutorial_skipped");

            // The number of steps completed is the current role value, which stays -1 if no
            // blackboard update has run yet.
            _metricsManager.SendMetricsEvent(string.Format("funnel_stats.fte.tutorial_skipped.stepsCompleted.{0}", _tutorialState));
            _metricsManager.SendMetricsEvent(string.Format("funnel_stats.fte.tutorial_skipped.resolution.{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height));

            SettlementService.SkipTutorial();

            TutorialDoneInThisSession = true;

            // This must be set before NotifyComplete, which reads it to suppress the completion
            // metric.
            _skippedForEvents = true; //do not report completion -- the skip has already been reported
                        
            NotifyComplete();
        }

        /// <summary>
        /// Gets the model tile position for pve camp using the specified level.
        /// </summary>
        /// <returns>The model tile position for pve camp.</returns>
        /// <param name="level">Level.</param>
        public MapPoint GetModelTilePositionForPVECamp(int level)
        {
            // If the world map manager or the target is missing, the result is tile (0, 0), so
            // callers cannot tell a failure from a real camp at the origin.
            MapPoint position = new MapPoint(0, 0);

            if(_worldmapManager == null)
            {
                Logger.LogUi(LogLevel.ERROR, string.Format("TutorialManager:GetWorldPositionForPVECamp() WorldMapManager is null. Cant find pveCamp at level {0}", level));
                return position;
            }

            Target pveTarget = _worldmapManager.GetFirstPVETargetOfLevel(level);

            if(pveTarget != null)
            {
                position = pveTarget.Position;
            }
            else
            {
                Logger.LogUi(LogLevel.ERROR, string.Format("TutorialManager:GetWorldPositionForPVECamp() No PvE target could be found for level {0}", level));
            }

            return position;
        }

        /// <summary>
        /// Resetting the state to -1 before ResetBlackBoard seeds the stage entry with -1. The tree
        /// is rebuilt so that every succeed-once decorator starts fresh. Registered handlers are
        /// cleared too, and must register again.
        /// </summary>
        public void ResetCompleteState()
        {
            _tutorialState = -1;
            ResetBlackBoard();

            _isComplete = false;
            _rootNode = null;
            _rootNode = CreateTree();

            _skippedForEvents = false;
        }

        #region BehaviourTree

        /*
        TUTORIAL_STAGE_KEY = the current tutorial state, -1 until the blackboard has been updated

        CURRENT_SCENE_KEY = the name of the current scene

        TOPMOST_WINDOW_KEY = the id of the panel that is currently on top

        CINEMATIC_STATE_KEY = the last completed state of the cinematic window

        INITIAL_TUTORIAL_STATE_KEY = the tutorial state the player had when the tutorial started
        WORLDMAPMANGER_KEY = set once a world map manager has been registered
        SETTLEMENTMANGER_KEY = set once a settlement manager has been registered
        */

        private IBehaviourTreeNode CreateTree()
        {
            List<IBehaviourTreeNode> _sequenceStage0 = new List<IBehaviourTreeNode>();
            List<IBehaviourTreeNode> _treeNodes = new List<IBehaviourTreeNode>();

            // Stage 1 end tutorial
            {
                // The same node list is cleared and refilled for each stage. This relies on
                // SequenceBehaviourTreeNode keeping its own copy of the list, or every stage would
                // share the last one.
                _treeNodes.Clear();

                // if the tutorial stage has reached the maximum client state, we end the tutorial
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, Kingdom.MAX_TUTORIAL_CLIENT_STATE, null));

                // Succeed-once wrappers let the sequence move past a step it has already finished
                // without running it again on later ticks. The unwrapped marker nodes are
                // evaluated on every tick.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CancelAllActionBehaviourTreeNode(this)));

                // Wait until the send PvE attack screen is no longer on top.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "SendPVEAttackScreen", null)));

                // Allow the user to interact with the settlement screen.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new AllowUserInteractBehaviourTreeNode(true)));

                #region Last cinematic
                // Wait a set amount of seconds before opening a cinematic
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new WaitForXSecondsActionBehaviourTreeNode(2.0f)));

                // Show cinematic.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_MEREK_ATTACKING)));

                // Wait for the player to confirm to continue.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_MEREK_ATTACKING, null)));

                // Open the settlement scene
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenSceneActionBehaviourTreeNode("settlement")));

                // We poll to make sure the settlement has in fact been opened
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "settlement", null)));

                // Show cinematic
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_END_TUTORIAL)));

                // We poll that the user has confirmed that they'd like to end the tutorial
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_END_TUTORIAL, null)));

                // Closes the cinematic window.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));
                #endregion

                // Displays an arrow coming from the top that tells the user to open up their quests menu
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_quests_button", null, TutorialArrowPosition.TUTAP_TOP, true, 4));

                // We poll to make sure the user has in fact opened their quests screen
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "QuestsScreen", null)));

                // Notify that the tutorial has finished
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new NotifyTutorialFinishedBehaviourTreeNode(this)));

                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }

            // Stage 2: Settlement Dialog -> "showing_tutorial_welcome"
            {
                _treeNodes.Clear();

                // A conditional that is not wrapped is checked on every tick. When the stage
                // changes, this branch fails and the priority root moves on to the branch for the
                // new stage.
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 1, null));

                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SendMetricsEventBehaviourTreeNode("fte", "showing_province_welcome")));

                // Stage 1: Opens the province progression scene, when this has been loaded Tutorial Intro will be added.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenProvinceProgressionSceneBehaviourTreeNode()));

                // Is the Province Intro scene loaded.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "LevelProgression", null)));

                // Is TutorialIntro on top.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "TutorialIntro", null)));

                // Wait until TutorialIntro has completed.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "TutorialIntro", null)));

                // We wait for the player to open to settlement before we show the next teach screen
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "settlement", null)));

                // Stage 2: Show cinematic.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SendMetricsEventBehaviourTreeNode("fte", "showing_tutorial_welcome")));
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_WELCOME)));

                // Stage 2: Wait for the player to confirm to continue.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_WELCOME, null)));
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SendMetricsEventBehaviourTreeNode("fte", "tutorial_welcome_dismissed")));

                // Stage 2: Closes the cinematic window.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));

                // Stage 2: Show the skip button.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new SetSkipButtonActiveBehaviourTreeNode(this)));

                // Stage 2: Pan to the settlement tiles.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanAndZoomActionBehaviourTreeNode(this, "tut_building_plot", "LOGGING_SITE", 1f, true)));

                // Stage 2: Show pointer.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_district_flag", "TIMBER_PRODUCTION", TutorialArrowPosition.TUTAP_RIGHT, true, 4));

                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }

            // Stage 3: Building tiles window.
            {
                _treeNodes.Clear();

                // Stage 3: Only show pointer at if tutorial state is equal to 2  Kingdom.TUTORIAL_CLIENT_STATE_BUILDINGS
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 2, null));

                // Stage 3: Opens a cinematic.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_BUILDINGS)));

                // Stage 3: Monitor if the user left the cinematic via TutorialWindow.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_BUILDINGS, null)));

                // Stage 3: Closes the cinematic window.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));

                // Stage 3: Pan to the base plot.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanAndZoomActionBehaviourTreeNode(this, "tut_building_plot", "MONASTIC_GARDENS", 1f, true)));

                // Stage 3: Show pointer at the Monastic Garden.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_building_plot", "MONASTIC_GARDENS", TutorialArrowPosition.TUTAP_RIGHT, true, 0));

                // Stage 3: Wait for the PopupWindow to be shown.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));

                // Stage 3: Show pointer at the build button.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_building_screen_build_button", null, TutorialArrowPosition.TUTAP_LEFT, true, 4));

                // Add the entire node branch.
                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }

            // Stage 4: Building executing
            {
                _treeNodes.Clear();
                
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 3, null));

                // we add the pointer to the button just not the cinematic,
                // if we add the cinematic then it wont continue until the player gets to a certain screen 
                // and we need to send the player to the settlement screen automatically
                List<IBehaviourTreeNode> concurrentNodes = new List<IBehaviourTreeNode>();

                // checks initial state to see if we are adding the node now or if we can use the existing tutorial state 
                concurrentNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, INITIAL_TUTORIAL_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 3, null));

                // Stage 4: Show pointer at the queue.
                concurrentNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_queue", null, TutorialArrowPosition.TUTAP_LEFT, true, 4));

                _treeNodes.Add(new ConcurrentBehaviourTreeNode(concurrentNodes));

                // Stage 4: Wait for the QueueWindow to be shown.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "QueueWindow", null)));

                // Stage 4: Show pointer at the speedup link.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_queue_speedup_button", "build", TutorialArrowPosition.TUTAP_LEFT, true, 4));

                // Add the entire node branch.
                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }

            // Stage 5: Reopen tower (popup wait)
            {
                _treeNodes.Clear();
                
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 4, null));

                // he either just finished this one and we will force open the castle tower or is done already
                {
                    List<IBehaviourTreeNode> conditionalKeepTower = new List<IBehaviourTreeNode>();

                    // either the tutorial did not start at this state, or the PopupWindow is on top
                    conditionalKeepTower.Add(new LogicalOrDecoratorBehaviourTreeNode(
                        new ConditionalBehaviourTreeNode<int, IComparable>(this, INITIAL_TUTORIAL_STATE_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, 4, null),
                        new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));

                    // once we know the above condition is true, we are going to evaluate all these nodes
                    List<IBehaviourTreeNode> closeAndReopenDialog = new List<IBehaviourTreeNode>();

                    // Stage 5: Wait for the PopupWindow to be shown.
                    closeAndReopenDialog.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "PopupWindow", null)));

                    // Stage 5: Show pointer at the close button, which signals to the user that we are closing them out
                    closeAndReopenDialog.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_popup_window_close", null, TutorialArrowPosition.TUTAP_LEFT, true, 4));

                    // Stage 5: Wait for the PopupWindow to be closed.
                    closeAndReopenDialog.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "PopupWindow", null)));

                    // close the queue window
                    closeAndReopenDialog.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseWindowBehaviourTreeNode("QueueWindow")));

                    // wait for the queue window to no longer be on top
                    closeAndReopenDialog.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, "QueueWindow", null)));

                    // add the close and reopen sequence
                    conditionalKeepTower.Add(new SequenceBehaviourTreeNode(closeAndReopenDialog));
                    
                    _treeNodes.Add(new ConcurrentBehaviourTreeNode(conditionalKeepTower));
                }

                // Stage 5: Opens a cinematic.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_RECRUIT)));

                // Stage 5: Monitor if the user left the cinematic via TutorialWindow.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_RECRUIT, null)));

                // Stage 5: Closes the cinematic window.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));

                // Stage 5: Pan to the keep tower.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanAndZoomActionBehaviourTreeNode(this, "tut_keep_tower", null, 1f, true)));

                // Stage 5: Show pointer.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_keep_tower", null, TutorialArrowPosition.TUTAP_RIGHT, true, 0));

                // Stage 5: Wait for the Military Screen to be shown.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "MilitaryScreen", null)));

                // Stage 5: Show pointer at the recruit number.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_recruit_number", null, TutorialArrowPosition.TUTAP_TOP, true, 4));

                // Stage 5: Wait for cost field to become 2 or more.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<int, int>(this, "tut_recruit_number", ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, 2, 1)));

                // Stage 5: Hide pointer at the cost button.
                _treeNodes.Add(new HideClickMarkerActionBehaviourTreeNode(this, false));

                // Stage 5: Wait for cost field to become 5.
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<int, int>(this, "tut_recruit_number", ConditionalTreeNodeComparisonType.GREATER_THAN_OR_EQUAL, 5, 1)));

                // Stage 5: Show pointer at the recruit queue button.
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_recruit_recruit_button", 1, TutorialArrowPosition.TUTAP_TOP, true, 4));

                // Add the entire node branch.
                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }

            // Stage 5: Begin Tutorial with Hoarah (Was Castle Cinimatic)
            {
                _treeNodes.Clear();

                // Stage 5: Only show pointer at if tutorial state is equal to 5
                _treeNodes.Add(new ConditionalBehaviourTreeNode<int, IComparable>(this, TUTORIAL_STAGE_KEY, ConditionalTreeNodeComparisonType.EQUAL, 5, null));

                // 5. Show the Hoarah dialog
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new OpenCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_ORCS)));

                // 5: Wait until the first dialog is completed
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_ORCS, null)));

                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new UpdateCinematicActionBehaviourTreeNode(this, TutorialWindow.TutorialWindowState.TWS_MEREK)));

                // 5: Wait until the last bit of dialog is hit
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<TutorialWindow.TutorialWindowState, IComparable>(this, CINEMATIC_STATE_KEY, ConditionalTreeNodeComparisonType.EQUAL, TutorialWindow.TutorialWindowState.TWS_MEREK, null)));

                // We need to hide the cinematic now so we can show the world map button
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new CloseCinematicActionBehaviourTreeNode(this)));

                // 5. Show the click marker and the world map button
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_worldmap_button", null, TutorialArrowPosition.TUTAP_TOP, true, 4));

                // 5. Wait for the player to tap it
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, CURRENT_SCENE_KEY, ConditionalTreeNodeComparisonType.EQUAL, "worldmap", null)));

                // 5. Hide the click marker
                _treeNodes.Add(new HideClickMarkerActionBehaviourTreeNode(this, true));

                // It's possible that we won't have a world map at this point and we don't want to wobble in this case
                // 5. Check to make sure that we have a worldmap
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, WORLDMAPMANGER_KEY, ConditionalTreeNodeComparisonType.NOT_EQUAL, null, null)));

                // 5. Now we pan to the PvE camp
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new PanToPVEActionBehaviourTreeNode(this, 1)));

                // 5: Show a click marker on that PvE camp
                _treeNodes.Add(new ShowClickMarkerOnPVECampActionBehaviourTreeNode(this, 1, TutorialArrowPosition.TUTAP_TOP));

                // 5. Wait for send pve attack screen to show up
                _treeNodes.Add(new SucceedOnceDecoratorBehaviourTreeNode(new ConditionalBehaviourTreeNode<string, string>(this, TOPMOST_WINDOW_KEY, ConditionalTreeNodeComparisonType.EQUAL, "SendPVEAttackScreen", null)));

                // 5: Show a click marker on "attack" now that the pve screen is up and they understand that thats the button
                _treeNodes.Add(new ShowClickMarkerActionBehaviourTreeNode(this, "tut_pve_attack_button", null, TutorialArrowPosition.TUTAP_TOP, true, 4));

                // Add the entire node branch.
                _sequenceStage0.Add(new SequenceBehaviourTreeNode(_treeNodes));
            }


            // The priority root tries the stage branches in the order they were added. The end
            // branch comes first, so a stage at or above the maximum wins over any stage-specific
            // branch.
            PriorityBehaviourTreeNode rootNode = new PriorityBehaviourTreeNode(_sequenceStage0);

            return rootNode;
        }
        #endregion

    }
}
