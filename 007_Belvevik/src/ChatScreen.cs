/*
 * Runs a chat panel. It keeps five message logs (realm, alliance, global, language and private),
 * which Start takes from the client singleton. It merges the open channel's log with the private
 * log into a fixed pool of pre-built row objects. Typed text goes to registered handlers or to a
 * set of slash commands. Static flags record which tab is open, so the choice outlives this object
 * and is restored on the next Start. A ChatScreenMediator is created in Start; its coroutine feeds
 * incoming messages back through UpdateChatMessagesArray, and layout work waits for LateUpdate
 * through a dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.View.Chat.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// Derives from MediatedUi, which supplies the _mediator and UpdateInterval members used below.
/// Start must run before any method that reads the logs, the mute list or the row pool, since those
/// are unset or empty until then.
/// </summary>
public class ChatScreen : Belvevik.Shared.UI.MediatedUi
{
    
    /// <summary>
    /// Prefab name passed to Utilities.InstantiatePrefab in Start, once for each row of the pool.
    /// </summary>
    private string _rowPrefabName = "ChatEntryItem";

    public GameObject _chatServiceOffGroup; // reconnect message group
    public UILabel _chatOffMessage; // reconnect message
    public UIImageButton _reconnectButton;
    /// <summary>
    /// Container that the row pool is added to in order; ShowMessages toggles its widgets and
    /// RefreshLayout repositions it.
    /// </summary>
    public DigitWidgetContainer _column;
    public GameObject _inputGroup; // input group
    public UIInput _input;

    /// <summary>
    /// Unread-count badges for the alliance and realm tabs. ViewedMessages writes their labels and
    /// shows them only while the input field is active in the hierarchy.
    /// </summary>
    public GameObject _notificationRealmBubble;
    public UILabel _notificationRealmLabel;
    public GameObject _notificationAllianceBubble;
    public UILabel _notificationAllianceLabel;
    /// <summary>
    /// Scroll panel that each pooled row registers with in Start; its lower Y bound is pinned to
    /// zero before the rows are created.
    /// </summary>
    public UIDraggablePanel _dragPanel;

    [SerializeField]
    GameObject _infoWindow;
    [SerializeField]
    UIEventListener _infoButtonListener;
    [SerializeField]
    GameObject _userWindow;
    [SerializeField]
    UIImageButton _userWindowPrivateMessageButton;
    [SerializeField]
    UIImageButton _userWindowMuteButton;
    [SerializeField]
    UIImageButton _userWindowUnmuteButton;
    [SerializeField]
    UIEventListener _userWindowCloseButton;

    [SerializeField] 
    UIEventListener _regionalChatButton;
    [SerializeField]
    UIEventListener _allianceChatButton;
    [SerializeField]
    UIEventListener _globalChatButton;
    [SerializeField]
    UIEventListener _pmChatButton;
    [SerializeField]
    UIEventListener _languageChatButton;

    [SerializeField]
    GameObject _noAllianceHolder;
    [SerializeField]
    GameObject _pmInfoHolder;

    [SerializeField]
    SigilSpriteController _bubbleSigilController;
    [SerializeField]
    UILabel _bubbleText;

    [SerializeField]
    UILabel _languageChatNameLabel;

    /// <summary>
    /// Current selection from a row click. The name gates the option buttons, the id is what the
    /// mute calls use, and the id plus timestamp decide which row stays highlighted after each
    /// redraw. Closing the user window resets them to null and 0.
    /// </summary>
    private string _selectedChatUsername = null;
    private string _selectedChatUserId = null;
    private long _selectedChatTimestamp = 0L;

    public event MessageSubmittedDelegate SubmittedCallback
    {
        // Removing before adding means a handler subscribed twice is still called only once per
        // submission.
        add
        {
            _messageSubmittedDelegate -= value;
            _messageSubmittedDelegate += value;
        }
        remove { _messageSubmittedDelegate -= value; }
    }
	
    public delegate void MessageSubmittedDelegate();

    /// <summary>
    /// Receives the submitted input text, possibly with a map link appended by SubmitViaReturn.
    /// </summary>
    public delegate void OnSubmitText(String text);

    ///<summary>
    /// Callback to register for whenver text is submitted via keyboard
    ///</summary>
    public void RegisterSubmitTextHandler(OnSubmitText callback)
    {
        // Same remove-then-add pattern as SubmittedCallback, so registering the same callback
        // again does not make it fire twice; a null callback is ignored.
        if (callback != null)
        {
            _submitHandler -= callback;
            _submitHandler += callback;
        }
    }

    public void RegisterPrivateMessageHandler(OnSubmitText callback)
    {
        // Receives submitted text that starts with '@', which SubmitViaReturn routes here instead
        // of to the general handler.
        if (callback != null)
        {
            _privateMessageHandler -= callback;
            _privateMessageHandler += callback;
        }
    }

    private OnSubmitText _submitHandler;
    private OnSubmitText _privateMessageHandler;
    /// <summary>
    /// The per-channel counters are capped at _maxChatMessagesKept when messages arrive;
    /// _unviewedMessages is a total that ViewedMessages recomputes.
    /// </summary>
    private int _unviewedMessages;
    private int _unviewedRealmMessages;
    private int _unviewedAllianceMessages;
    private int _unviewedGlobalMessages;
    private int _unviewedPrivateMessages;
    /// <summary>
    /// Set whenever rows change; LateUpdate keeps calling RefreshLayout until the column is active
    /// and has been repositioned.
    /// </summary>
    private bool _layoutDirty;
    private TutorialManager _tutorialManager;

    /// <summary>
    /// Empties all five logs and redraws. With every log empty, the redraw marks each pooled row
    /// inactive.
    /// </summary>
    public void ClearChatMessages()
    {
        _chatLog.Clear();
        _allianceLog.Clear();
        _globalLog.Clear();
        _langaugeSpecificLog.Clear();
        _privateMessageLog.Clear();

        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
    }

    /// <summary>
    /// Each log is kept newest first and trimmed to _maxChatMessagesKept by EnqeueMessages; all
    /// five are assigned from the client singleton in Start.
    /// </summary>
    List<ChatAction> _chatLog;
    List<ChatAction> _allianceLog;
    List<ChatAction> _privateMessageLog;
    List<ChatAction> _globalLog;
    List<ChatAction> _langaugeSpecificLog;
    /// <summary>
    /// Player ids; HandlePlayerClicked checks the clicked id against this list to choose between
    /// the mute and unmute buttons.
    /// </summary>
    List<string> _muteList;
    /// <summary>
    /// Size of the row pool and the cap for each log and each unread counter; read once in Start.
    /// </summary>
    private int _maxChatMessagesKept;

    // Track which chat type is open
    private static bool s_showOnlyPMChat = false;
    /// <summary>
    /// These flags are static, so the chosen tab survives when this screen is destroyed and
    /// recreated. Each tab handler sets all four, so at most one is true, and none true means the
    /// regional tab. Language chat is the starting tab until another is picked.
    /// </summary>
    private static bool s_showAllianceChat = false;
    private static bool s_showGlobalChat = false;
    private static bool s_showLanguageChat = true;

    public static bool GlobalChat
    {
        get { return s_showGlobalChat; }
    }

    public static bool AllianceChat
    {
        get { return s_showAllianceChat; }
    }

    public static bool LanguageChat
    {
        get { return s_showLanguageChat;  }
    }

    /// <summary>
    /// Setting a non-empty name while the alliance tab is open hides the no-alliance notice.
    /// Restoring the input is left to AllianceChatActivated.
    /// </summary>
    public String AllianceName
    {
        get { return _allianceName; }
        set
        {
            _allianceName = value;

            //if our alliance is set and we are on allianc chat
            if (AllianceChat && !String.IsNullOrEmpty(value))
            {
                //hide the no alliance holder, since we now have an alliance
                _noAllianceHolder.SetActive(false);
            }
        }
    }

    private MapPoint _chatRegion;

    private MessageSubmittedDelegate _messageSubmittedDelegate;
    private String _allianceName;
    /// <summary>
    /// Parallel lists built in Start: index i in each refers to the same pooled row.
    /// </summary>
    private List<ChatEntry> _chatEntries = new List<ChatEntry>();
    private List<GameObject> _chatEntryObjects = new List<GameObject>();

    public List<ChatEntry> ChatEntries
    {
        get { return _chatEntries; }
    }

    /// <summary>
    /// Region ID of the currently INSPECTED region
    /// </summary>
    private Int32 _regionId = -1;

    /// <summary>
    /// In this class it is read only to format the regional tab's placeholder text.
    /// </summary>
    public Int32 RegionId
    {
        get { return _regionId; }
        set { _regionId = value; }
    }

    /// <summary>
    /// Scans the text for numbers. A number directly after 'r' or 'R' is the plane, and the first
    /// two numbers after the last plane marker are X and Y. The result is (0, plane, X, Y) when X
    /// and Y are close together, (0, plane, 0, 0) when only a plane was found, and Vector4.zero
    /// otherwise, which the caller reads as no coordinates.
    /// </summary>
    private Vector4 ParseCoordinateFromChatMessage(String text)
    {
        // Sentinel meaning not found yet; a parsed coordinate equal to it would be treated as
        // missing.
        Int32 emptyCoord = -99999;
        Int32 plane = -1;
        Int32 centerX = emptyCoord;
        Int32 centerY = emptyCoord;
        Int32 endIndexCenterX = -1;
        // Starts large, so the closeness test at the end fails unless a Y value was actually
        // recorded.
        Int32 stringLengthBetweenXAndY = -emptyCoord;

        // Matches unsigned whole numbers or decimals such as 12, 1.5 or .5. A minus sign is never
        // part of a match, so '-4' yields 4.
        MatchCollection m = Regex.Matches(text, @"(?:\d*\.)?\d+");

        foreach (Match mat in m)
        {
            //plane marker exists at the previous index
            if (mat.Index > 0 && (text[mat.Index - 1] == 'r' || text[mat.Index - 1] == 'R'))
            {
                // A decimal fails to parse and leaves plane at 0. Any X or Y found earlier is
                // discarded, so only numbers after the last marker count: 'x 12 R3 45:67' gives
                // plane 3, X 45, Y 67.
                Int32.TryParse(mat.Value, out plane);
                //reset search
                centerX = emptyCoord;
                centerY = emptyCoord;
                endIndexCenterX = -1;
                stringLengthBetweenXAndY = -emptyCoord;
                continue;
            }

            int coordVal = emptyCoord;
            // A value that is not a whole number parses to 0 rather than being skipped. Once X and
            // Y are both set, later numbers are ignored unless another plane marker resets the
            // search.
            Int32.TryParse(mat.Value, out coordVal);
            if (centerX == emptyCoord)
            {
                centerX = coordVal;
                endIndexCenterX = mat.Index + mat.Value.Length;
            }
            else if (centerY == emptyCoord)
            {
                centerY = coordVal;
                // Characters between the end of X and the start of Y: 1 for '45:67', 3 for '45 ,
                // 67'.
                stringLengthBetweenXAndY = mat.Index - endIndexCenterX;
            }
        }

        //if pased x or y values, x + y are within 2 charager of eachother, and centerX&Y are valid
        if (stringLengthBetweenXAndY <= 2 && centerX != emptyCoord && centerY != emptyCoord)
        {
            // Plane defaults to 0 when no marker was seen, so '45:67' returns (0, 0, 45, 67), and
            // 'R3 45:67' returns (0, 3, 45, 67). The first component is always 0.
            if (plane != -1)
                return new Vector4(0, plane, centerX, centerY);
            return new Vector4(0, 0, centerX, centerY);
        }
        // Without a close X/Y pair, a plane alone still gives a nonzero result: 'R3 45 , 67'
        // returns (0, 3, 0, 0).
        if (plane != -1)
            return new Vector4(0, plane, 0, 0);

        return Vector4.zero;
    }

    /// <summary>
    /// Serves both the input's submit event and the send button. It first appends a map link, then
    /// routes by prefix ('/' to commands, '@' to private messages, anything else to the general
    /// handler), and finally clears the input and fires SubmittedCallback.
    /// </summary>
    private void SubmitViaReturn(String text)
    {
        Vector4 coords = ParseCoordinateFromChatMessage(text);
        if (coords != Vector4.zero)
        {
            MapPoint point = MyExtensions.CreateMapPointFrom4Coords(coords);
            // The link is added only if a map point was built and both X and Y lie in 0..150. For
            // 'R3 45:67' the appended text is ' [url=goto::X,Y]P0 R3:45,67[/url]', with X and Y
            // taken from the MapPoint. A plane-only result (0, 3, 0, 0) also passes the range
            // test.
            if (point != null && coords.z <= 150 && coords.w <= 150 && coords.z >= 0 && coords.w >= 0)
            {
                text +=
                    String.Format(
                        " [url=goto::{0},{1}]" +
                        "P{2} R{3}:{4},{5}[/url]", point.X, point.Y, coords.x, coords.y, coords.z, coords.w);
            }
        }

        // Any text starting with '/' goes to HandleCommand and is never sent as chat, even when it
        // matches no command.
        if (text.StartsWith("/"))
        {
            HandleCommand(text);
        }
        else
        {
            if(text.StartsWith("@")) //private message
            {
                _privateMessageHandler(text);
            }
            else if (_submitHandler != null)
            {
                // Text beginning with the current placeholder returns early, before the field is
                // cleared and before the submitted callback fires, so the placeholder is never
                // sent.
                if (!String.IsNullOrEmpty(_input.defaultText))
                {
                    if (text.StartsWith(_input.defaultText))
                        return;
                }
                _submitHandler(text);
            }
        }

        _input.text = String.Empty;
        MessageSubmitted();
    }

    public Sprite _debugBgSprite;

    /// <summary>
    /// Commands start with '//'. Some are compared with Equals and need the exact text; others use
    /// StartsWith and accept trailing text. For example, '//changeroom lobby' passes 'lobby', and
    /// '//setloglevel 2' sets level 2. Unmatched text is silently ignored.
    /// </summary>
    private void HandleCommand(string text)
    {
        if (text.Equals("//console") || text.StartsWith("//memoryusage") || text.StartsWith("//log"))
        {
            var logWindow = ClientSingleton.Instance.UIStateManager.InstantiateUI("LogWindow");
            ClientSingleton.Instance.UIStateManager.ShowUI(logWindow);
        }
        else if (text.StartsWith("//fps"))
        {           
            // Each '//fps' adds another HUDFPS component to this object. The 200 by 200 rect is
            // centred horizontally (left edge at half the screen width minus 100) and its top sits
            // 30 pixels above the bottom edge.
            HUDFPS fps = gameObject.AddComponent<HUDFPS>();
            fps.allowDrag = true;
            float width = 200;
            fps.startRect = new Rect(Screen.width - Screen.width*.5f - (width*.5f),
                                     Screen.height - 30,
                // upper left corner
                                     width, 200); // a 200x200 pixel Rect could be on the right hand side
        }
        else if (text.StartsWith("//changeroom"))
        {
            // Strips the command word and surrounding spaces, so '//changeroom  abc ' yields
            // 'abc'; an empty result is still passed on.
            string roomId = text.Remove(0, "//changeroom".Length).Trim();
            (_mediator as ChatScreenMediator).ChangeChatChannel(roomId);
        }
        else if (text.StartsWith("//sigil"))
        {
            ClientSingleton.Instance.SigilManager.ToggleDebugMode();
        }
        else if (text.StartsWith("//craft"))
        {
            ClientSingleton.Instance.CraftItemManager.ToggleDebugMode();
        }
        else if (text.Equals("//leaderboards"))
        {
            ClientSingleton.Instance.ShowLeaderboards();
        }
        else if (text.Equals("//achievements"))
        {
            ClientSingleton.Instance.ShowAchievements();
        }
        else if (text.Equals("//reload"))
        {
            ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
        }
        else if(text.Equals("//forcefinishpayments"))
        {
            // The three payment commands find the object named GoldChestHud by name and call its
            // mediator.
            GameObject go = GameObject.Find("GoldChestHud");
            BuyGoldHudUI hud = go.GetComponent<BuyGoldHudUI>();
            hud.Mediator.ForceFinishAllPendingTransactions();
        }
        else if (text.Equals("//forceretrypayments"))
        {
            GameObject go = GameObject.Find("GoldChestHud");
            BuyGoldHudUI hud = go.GetComponent<BuyGoldHudUI>();
            hud.Mediator.ForceRetryUnverifiedTransactions();
        }
        else if (text.Equals("//forcelistpayments"))
        {
            GameObject go = GameObject.Find("GoldChestHud");
            BuyGoldHudUI hud = go.GetComponent<BuyGoldHudUI>();
            hud.Mediator.ListAllUnverifiedTransactions();
        }
        else if (text.Equals("//debugbg"))
        {
            ClientSingleton.Instance.UIStateManager.BGVisualDebug = true;
            ClientSingleton.Instance.UIStateManager.BGVisualAsset = _debugBgSprite;
        }
        else if (text.Equals("//debugbgoff"))
        {
            ClientSingleton.Instance.UIStateManager.BGVisualDebug = false;
        }
        else if (text.Equals("//status"))
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Status", String.Format("Realtime channel status: {0}", GameEventService.GetState()), 0);
        }
        else if (text.StartsWith("//setloglevel"))
        {
            // The text after the command is parsed as the integer value of a LogLevel and cast,
            // even when it is outside the enum's named values. Non-numeric text only logs a
            // message and leaves the level unchanged.
            var logLevelString = text.Substring("//setloglevel".Length).Trim();
            int logLevel = (int)LogLevel.INFO;

            if (Int32.TryParse(logLevelString, out logLevel))
            {
                Logger.LogUi(LogLevel.INFO, 
                    String.Format("Setting log level to {0}", ((LogLevel)logLevel).ToString()));
                ClientSingleton.Instance.UiModel.ReleaseModeLogLevel = (LogLevel)logLevel;
            }
            else
            {
                Logger.LogUi(LogLevel.INFO,
                    String.Format("Failed to change the log level -> invalid string {0}", logLevelString));
            }
        }
    }

    private void SubmitPressed(GameObject button)
    {
        // Send-button path; the typed text goes through SubmitViaReturn exactly as when return is
        // pressed.
        SubmitViaReturn(_input.text);
    }


    /// <summary>
    /// Called when we recieve new messages from the server
    /// </summary>
    public void UpdateChatMessagesArray(List<ChatAction> newMessages, List<ChatAction> newAllianceMessages, List<ChatAction> newGlobalMessages, List<ChatAction> newPrivateMessages, List<ChatAction> newLanguageSpecificMessages)
    {
        // Make a list of messages to append for each chat log
        // add messages of each type to each list
        // add each list to its respective chat log

        //Handle unviewed messages counter here
        if (newGlobalMessages.Count > 0)
            _unviewedGlobalMessages = Mathf.Min(_maxChatMessagesKept, _unviewedGlobalMessages + newGlobalMessages.Count);

        // Each counter grows by the batch size but is capped at _maxChatMessagesKept: with a cap
        // of 50, 45 unread plus 10 new gives 50. The first four lists must be non-null because
        // Count is read directly; only the language list, which is not counted, may be null.
        if (newMessages.Count > 0)
            _unviewedRealmMessages = Mathf.Min(_maxChatMessagesKept, _unviewedRealmMessages + newMessages.Count);

        if (newAllianceMessages.Count > 0)
            _unviewedAllianceMessages = Mathf.Min(_maxChatMessagesKept, _unviewedAllianceMessages + newAllianceMessages.Count);

        if (newPrivateMessages.Count > 0)
            _unviewedPrivateMessages = Mathf.Min(_maxChatMessagesKept, _unviewedPrivateMessages + newPrivateMessages.Count);

        //if visible, then clear the unviewed.
        if (_input != null && _input.gameObject.activeInHierarchy)
        {
            // Counters are raised first so that, with the input visible, ViewedMessages can clear
            // the open channel's count at once.
            ViewedMessages();
        }

        // All logs are merged before the single redraw; ShowMessages then shows the open channel's
        // log chosen by GetMessages.
        EnqeueMessages(newPrivateMessages, _privateMessageLog);
        EnqeueMessages(newMessages, _chatLog);
        EnqeueMessages(newAllianceMessages, _allianceLog);
        EnqeueMessages(newGlobalMessages, _globalLog);
        EnqeueMessages(newLanguageSpecificMessages, _langaugeSpecificLog);

        //update the ui!
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
    }

    /// <summary>
    /// Appends, re-sorts newest first by ServerTimestamp and drops the oldest entries beyond the
    /// cap. With a cap of 3, log [t9, t5, t2] plus [t7] becomes [t9, t7, t5]. Duplicates are not
    /// removed, and null or empty input leaves the log untouched.
    /// </summary>
    private void EnqeueMessages(List<ChatAction> messages, List<ChatAction> chatLog)
    {
        if (messages == null || messages.Count <= 0)
            return;

        chatLog.AddRange(messages);
        chatLog.Sort((x, y) => y.ServerTimestamp.CompareTo(x.ServerTimestamp));
        if (chatLog.Count > _maxChatMessagesKept)
            chatLog.RemoveRange(_maxChatMessagesKept, chatLog.Count - _maxChatMessagesKept);
    }

    /// <summary>
    /// Wraps one message in a list so that single inserts follow the same sort and trim.
    /// </summary>
    private void EnqeueMessage(ChatAction message, List<ChatAction> chatLog)
    {
        EnqeueMessages(new List<ChatAction>(1) { message }, chatLog);
    }

    /// <summary>
    /// Entry point for single messages. Each non-null argument becomes a one-item list and the
    /// others stay empty, which UpdateChatMessagesArray needs because it reads Count on them. The
    /// language list is passed as null, so no language message can arrive this way.
    /// </summary>
    public void UpdateChatMessages(ChatAction newMessage = null, ChatAction newAllianceMessage = null, ChatAction newGlobalMessage = null, ChatAction newPrivateMessage = null)
    {
        List<ChatAction> newMessages = new List<ChatAction>(1);
        if (newMessage != null)
            newMessages.Add(newMessage);
        List<ChatAction> newGlobalMessages = new List<ChatAction>(1);
        if (newGlobalMessage != null)
            newGlobalMessages.Add(newGlobalMessage);
        List<ChatAction> newAllianceMessages = new List<ChatAction>(1);
        if (newAllianceMessage != null)
            newAllianceMessages.Add(newAllianceMessage);
        List<ChatAction> newPrivateMessages = new List<ChatAction>(1);
        if (newPrivateMessage != null)
            newPrivateMessages.Add(newPrivateMessage);

        UpdateChatMessagesArray(newMessages, newAllianceMessages, newGlobalMessages, newPrivateMessages, null);
    }

    /// <summary>
    /// Redraws the pooled rows from the channel messages (null on the private tab) merged with the
    /// private log, sorted newest first. Rows 0..n-1 get messages and are marked active, and the
    /// rest of the pool is marked inactive. The reposition itself waits for RefreshLayout. Nothing
    /// happens before Start has built the pool.
    /// </summary>
    private void ShowMessages(List<ChatAction> allMessages, List<ChatAction> allPrivateMessages, bool inAlliance)
    {
        if (_chatEntryObjects != null && _chatEntryObjects.Count > 0)
        {
            bool isAllianceChatListActive = AllianceChat;

            //sort them for weird timestamps
            List<ChatAction> displayMessages = new List<ChatAction>();

            if (allMessages != null)
            {
                displayMessages.AddRange(allMessages);
                displayMessages.Sort((x, y) => y.ServerTimestamp.CompareTo(x.ServerTimestamp));
            }

            // Reduces to !AllianceChat || inAlliance: private messages are mixed into every view
            // except the alliance tab when there is no alliance.
            if (!AllianceChat || (AllianceChat && inAlliance))
            {
                displayMessages.AddRange(allPrivateMessages);
                displayMessages.Sort((x, y) => y.ServerTimestamp.CompareTo(x.ServerTimestamp));
            }

            List<DigitWidgetContainer.GameObjectBoolCombo> goCombos = new List<DigitWidgetContainer.GameObjectBoolCombo>();
            int index = 0;

            foreach (ChatAction msgInfo in displayMessages)
            {
                // Row order follows display order, so row 0 always holds the newest message.
                // Selection is recomputed from sender id and timestamp, so a highlighted message
                // stays highlighted when rows shift.
                _chatEntries[index].SetUI(msgInfo, true, Color.white);
                _chatEntries[index].IsSelected =
                    msgInfo.SenderUserId == _selectedChatUserId && msgInfo.ServerTimestamp == _selectedChatTimestamp;

                goCombos.Add(new DigitWidgetContainer.GameObjectBoolCombo(_chatEntryObjects[index], true));

                // The newest message also fills the preview bubble. The message text is blue for
                // private messages and white otherwise. The sender name is yellow for moderators,
                // otherwise the alliance colour on the alliance tab or grey elsewhere. Each [-]
                // tag ends a colour run. With no messages the bubble keeps its previous text.
                if (index == 0)
                {
                    var msgColor = msgInfo.IsPrivateMessage ? Utilities.COLOR_KOTR_Blue : Utilities.COLOR_White;
                    var playerColor = msgInfo.IsModerator ? Utilities.COLOR_Yellow :
                           isAllianceChatListActive ? Utilities.COLOR_Alliance_own : Utilities.COLOR_Grey;
                    _bubbleText.text = String.Format("{0}{1}:[-] {2}{3}[-]", playerColor, msgInfo.SenderName, msgColor, msgInfo.Message);
                    _bubbleSigilController.SetupSigilOwner(msgInfo.SenderUserId,msgInfo.SenderName, true);
                }

                index++;

                // Stops once every pooled row is used; displayMessages can hold up to twice the
                // cap because it joins two capped logs.
                if (index == _maxChatMessagesKept)
                {
                    break;
                }
            }

            //when done add the rest of the game objects as inactive
            for (; index < _maxChatMessagesKept; index++)
            {
                // Rows after the last message are added as inactive, so the combo list always
                // covers the whole pool.
                goCombos.Add(new DigitWidgetContainer.GameObjectBoolCombo(_chatEntryObjects[index], false));
            }

            _column.SetWidgetsActive(goCombos, false);
            // The layout is only marked dirty here; LateUpdate repositions the column once it is
            // active.
            _layoutDirty = true;
        }
    }

    /// <summary>
    /// Reconnect button handler: asks the mediator to reconnect, then shows the
    /// attempting-to-reconnect message with the button hidden, because showButton defaults to
    /// false.
    /// </summary>
    public void ForceReconnect(GameObject go)
    {
        if (_mediator != null)
        {
            (_mediator as ChatScreenMediator).ForceReconnect();
            ServiceIsActive(false);
        }
    }

    /// <summary>
    /// Switches between the input group and the offline group. showButton chooses both the message
    /// (failed or attempting) and whether the reconnect button shows; with isActive true these are
    /// still set but their group is hidden.
    /// </summary>
    public void ServiceIsActive(bool isActive, bool showButton = false)
    {
        // If the service is active, message should be "Attempting to reconnect"
        // Otherwise, it's trying to connect (from the ChatService perspective)
        _chatServiceOffGroup.SetActive(!isActive);
        _inputGroup.gameObject.SetActive(isActive);
        _chatOffMessage.text = showButton
            ? L10NUtils.Localize("chatscreen_reconnect_failed") : L10NUtils.Localize("chatscreen_attempting_reconnect");

        _reconnectButton.gameObject.SetActive(showButton);
    }

    public void RefreshLayout()
    {
        //if we are active, feel free to reposition!
        if (_column.gameObject.activeInHierarchy)
        {
            _column.ForceReposition(true);
            _layoutDirty = false;
        }
        else
        {
            _layoutDirty = true;
        }
    }

    /// <summary>
    /// Marks the open channel as read and updates the badges. On the global tab only the total is
    /// recomputed. The alliance tab zeroes the alliance count, and every other tab (regional,
    /// language, private) zeroes the realm count. The private count is cleared in all cases.
    /// </summary>
    public void ViewedMessages()
    {
        if (s_showGlobalChat)
            _unviewedMessages = _unviewedRealmMessages + _unviewedAllianceMessages;
        else if (s_showAllianceChat)
        {
            _unviewedAllianceMessages = 0;
            _unviewedMessages = _unviewedRealmMessages;
        }
        else
        {
            _unviewedRealmMessages = 0;
            _unviewedMessages = _unviewedAllianceMessages;
        }
        _unviewedPrivateMessages = 0;

        _notificationAllianceLabel.text = L10NUtils.LocalizeNumber(_unviewedAllianceMessages);
        _notificationRealmLabel.text = L10NUtils.LocalizeNumber(_unviewedRealmMessages);
        //bubbles only get shown if their corresponding channel is not visible
        _notificationAllianceBubble.SetActive(_unviewedAllianceMessages > 0 && _input.gameObject.activeInHierarchy);
        _notificationRealmBubble.SetActive(_unviewedRealmMessages > 0 && _input.gameObject.activeInHierarchy);
    }

    private void HandleMutePlayer(string playerId)
    {
        // With no mediator the request is dropped, although the mute and unmute buttons have
        // already switched.
        if (_mediator != null)
            (_mediator as ChatScreenMediator).MutePlayer(playerId);
    }

    private void HandleUnmutePlayer(string playerId)
    {
        if (_mediator != null)
            (_mediator as ChatScreenMediator).UnmutePlayer(playerId);
    }


    private void HandleInfoClick(GameObject go)
    {
        // Toggling info also clears the player selection, which closes the user window and
        // unhighlights every row.
        _infoWindow.SetActive(!_infoWindow.activeSelf);
        HandlePlayerClicked(null, null, 0L, false);
    }

    private void PrivateMessageButtonClicked(GameObject go)
    {
        // On the private tab the input is hidden, so the screen first switches to global and sets
        // the radio buttons to match. The input is then prefilled with '@name@ ', coloured blue
        // and focused; InputChanged applies the same colour when a second '@' is typed.
        if (!String.IsNullOrEmpty(_selectedChatUsername))
        {

            if (s_showOnlyPMChat)
            {
                ShowGlobalChat(null);
                _allianceChatButton.GetComponent<RadioButton>().isChecked = false;
                _regionalChatButton.GetComponent<RadioButton>().isChecked = false;
                _globalChatButton.GetComponent<RadioButton>().isChecked = true;
                _pmChatButton.GetComponent<RadioButton>().isChecked = false;
                _languageChatButton.GetComponent<RadioButton>().isChecked = false;
            }
            _input.text = "@" + _selectedChatUsername + "@ ";
            _input.activeColor = Utilities.KOTR_Blue_Color;
            _input.label.color = Utilities.KOTR_Blue_Color;
            _input.selected = true;
        }
    }

    private void MutePlayerButtonClicked(GameObject go)
    {
        if (!String.IsNullOrEmpty(_selectedChatUsername))
        {
            // Swaps mute for unmute and disables the private-message button before calling the
            // mediator, so the window shows the new state at once; the mute list is not changed
            // here.
            _userWindowMuteButton.gameObject.SetActive(false);
            _userWindowUnmuteButton.gameObject.SetActive(true);
            _userWindowPrivateMessageButton.isEnabled = false;
            HandleMutePlayer(_selectedChatUserId);
        }
    }

    private void UnmutePlayerButtonClicked(GameObject go)
    {
        if (!String.IsNullOrEmpty(_selectedChatUsername))
        {
            _userWindowMuteButton.gameObject.SetActive(true);
            _userWindowUnmuteButton.gameObject.SetActive(false);
            _userWindowPrivateMessageButton.isEnabled = true;
            HandleUnmutePlayer(_selectedChatUserId);
        }
    }

    private void CloseUserWindow(GameObject go)
    {
        // Passing nulls and 0 clears the selection, hides the user window and unhighlights every
        // row.
        HandlePlayerClicked(null, null, 0L, false);

    }

    /// <summary>
    /// Selection routine used by row clicks, and with nulls to deselect. A row is highlighted only
    /// when both player id and raw timestamp match, so one message is selected rather than every
    /// message from that player.
    /// </summary>
    private void HandlePlayerClicked(String playerId, String playerName, long messageTimestamp, bool isModerator)
    {
        foreach (ChatEntry entry in _chatEntries)
        {
            entry.IsSelected = entry.PlayerId == playerId && entry.RawServerTimestamp == messageTimestamp;
        }

        _selectedChatUsername = playerName;
        _selectedChatUserId = playerId;
        _selectedChatTimestamp = messageTimestamp;

        // The selection fields are stored before the window is shown and initialised.
        _userWindow.SetActive(playerId != null); // done after _selectedChatUsername to ensure the username variable is not overrided

        _userWindow.GetComponent<ChatPlayerOptionsWindow>().Init(playerId, playerName, isModerator);

        //if we are selecting someone, hide the info window
        if (playerId != null)
        {
            _infoWindow.SetActive(false);
        }

        // Moderators never get a mute button. Because unmute shows whenever mute is hidden, a
        // moderator sees unmute. The private-message button is disabled for muted players.
        var isMuted = _muteList.Contains(playerId);

        _userWindowMuteButton.gameObject.SetActive(!isModerator && !isMuted);
        _userWindowUnmuteButton.gameObject.SetActive(!_userWindowMuteButton.gameObject.activeSelf);
        _userWindowPrivateMessageButton.isEnabled = !isMuted;
    }

    private void InputChanged(GameObject go, string addition)
    {
        //we dont really want a default text, we use default holder with input orange
        _input.defaultText = String.Empty;

        var currentText = _input.text;

        //a paste might only have one at the end of the startswith
        if (currentText.StartsWith("@"))
        {
            if (currentText.IndexOf('@', 1) != -1) //if theres an @ not at the beginning of the text
            {
                _input.activeColor = Utilities.KOTR_Blue_Color;
                _input.label.color = Utilities.KOTR_Blue_Color;
            }
        }
        else
        {
            _input.activeColor = Color.white;
            _input.label.color = Color.white;
        }
    }

    /// <summary>
    /// Priority when several flags are true: private only, language, alliance, global, then
    /// regional. Returns null on the private tab, which ShowMessages accepts.
    /// </summary>
    private List<ChatAction> GetMessages()
    {
        if (s_showOnlyPMChat)
        {
            return null;
        }
        return s_showLanguageChat
            ? _langaugeSpecificLog
            : s_showAllianceChat
                ? _allianceLog
                : s_showGlobalChat ? _globalLog : _chatLog;
    }
      
    /// <summary>
    /// Clears the alliance log and redraws. On the alliance tab it also swaps the input for the
    /// no-alliance notice. AllianceChatActivated only brings the input back; the AllianceName
    /// setter hides the notice.
    /// </summary>
    public void AllianceChatDisabled()
    {
        _allianceLog.Clear();
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        // disable input if we are in alliance chat
        if (s_showAllianceChat)
        {
            _inputGroup.SetActive(false);
            _noAllianceHolder.SetActive(true);
        }
    }

    public void AllianceChatActivated()
    {
        if (s_showAllianceChat)
        {
            _inputGroup.SetActive(true);
        }
    }

    /// <summary>
    /// Runs after every Update, so all message changes in one frame lead to at most one reposition.
    /// </summary>
    void LateUpdate()
    {
        if (_layoutDirty)
        {
            RefreshLayout();
        }
    }

    /// <summary>
    /// Order matters here. The logs, mute list and cap must be read before the pool is built and
    /// before ShowMessages. The mediator must exist before any tab handler or
    /// StartProcessingChatMessages runs. Most handlers are removed before being added, so hooking
    /// them up again does not double them; the reconnect, info and input listeners are added
    /// directly.
    /// </summary>
    void Start()
    {
        _chatLog = ClientSingleton.Instance.ChatLog;
        _allianceLog = ClientSingleton.Instance.AllianceChatLog;
        _globalLog = ClientSingleton.Instance.GlobalChatLog;
        _privateMessageLog = ClientSingleton.Instance.PrivateMessageLog;
        _langaugeSpecificLog = ClientSingleton.Instance.LanguageSpecificLog;
        _muteList = ClientSingleton.Instance.ChatMuteList;
        _maxChatMessagesKept = ClientSingleton.Instance.MaxChatMessagesKept;

        _input.onSubmit -= SubmitViaReturn;
        _input.onSubmit += SubmitViaReturn;

        UIEventListener.Get(_input.gameObject).onInput += InputChanged;

        _mediator = new ChatScreenMediator(this);
        _mediator.RegisterEvents();

        UpdateInterval = 2; // if can't connect, try every 2 seconds or so

        _dragPanel.SetBoundsMinToZeroY();

        // Builds exactly _maxChatMessagesKept rows once; ShowMessages only reuses them. A cap of 0
        // leaves the pool empty, and ShowMessages then does nothing.
        for (int i = 0; i < _maxChatMessagesKept; i++)
        {
            var chatEntry = Utilities.InstantiatePrefab(_rowPrefabName).GetComponent<ChatEntry>();
            chatEntry.name = "chat" + i;
            chatEntry.RegisterClickHandler(HandlePlayerClicked);
            chatEntry.RegisterDraggablePanel(_dragPanel);

            _chatEntries.Add(chatEntry);
            _chatEntryObjects.Add(chatEntry.gameObject);
        }

        //apply all the widgets...
        _column.AddWidgetsInOrder(_chatEntryObjects, true);

        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));

        UIEventListener.Get(_reconnectButton.gameObject).onClick += ForceReconnect;
        _infoButtonListener.onClick += HandleInfoClick;
        UIEventListener.Get(_userWindowPrivateMessageButton.gameObject).onClick -= PrivateMessageButtonClicked;
        UIEventListener.Get(_userWindowPrivateMessageButton.gameObject).onClick += PrivateMessageButtonClicked;
        UIEventListener.Get(_userWindowMuteButton.gameObject).onClick -= MutePlayerButtonClicked;
        UIEventListener.Get(_userWindowMuteButton.gameObject).onClick += MutePlayerButtonClicked;
        UIEventListener.Get(_userWindowUnmuteButton.gameObject).onClick -= UnmutePlayerButtonClicked;
        UIEventListener.Get(_userWindowUnmuteButton.gameObject).onClick += UnmutePlayerButtonClicked;
        _userWindowCloseButton.onClick -= CloseUserWindow;
        _userWindowCloseButton.onClick += CloseUserWindow;
        _allianceChatButton.onClick -= ShowAllianceChat;
        _allianceChatButton.onClick += ShowAllianceChat;
        _regionalChatButton.onClick -= HideAllianceAndGlobalChat;
        _regionalChatButton.onClick += HideAllianceAndGlobalChat;
        _globalChatButton.onClick -= ShowGlobalChat;
        _globalChatButton.onClick += ShowGlobalChat;
        _pmChatButton.onClick -= ShowOnlyPrivateChat;
        _pmChatButton.onClick += ShowOnlyPrivateChat;
        _languageChatButton.onClick -= ShowLanguageChat;
        _languageChatButton.onClick += ShowLanguageChat;

        _noAllianceHolder.SetActive(false);

        _languageChatNameLabel.text = L10NUtils.Localize("chatscreen_languagechat_" + L10NUtils.GetCurrentLanguage().ToLower());
        // This placeholder is only alliance or regional; the tab handler called below replaces it
        // for the global, private and language tabs.
        _input.defaultText = s_showAllianceChat ? L10NUtils.Localize("chatscreen_title_alliancechat") : String.Format(L10NUtils.Localize("chatscreen_title_regionalchat"), L10NUtils.LocalizeNumber(RegionId));
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;

        // Shown for a missing alliance on any tab; the tab handler below hides it again everywhere
        // except the alliance tab without an alliance.
        if (string.IsNullOrEmpty(AllianceName))
        {
            _noAllianceHolder.SetActive(true);
        }

        // Set correct state of window
        if (s_showGlobalChat)
        {
            // Restores the tab saved in the static flags by calling its handler, and checks only
            // that tab's radio button.
            ShowGlobalChat(null);
            _allianceChatButton.GetComponent<RadioButton>().isChecked = false;
            _regionalChatButton.GetComponent<RadioButton>().isChecked = false;
            _globalChatButton.GetComponent<RadioButton>().isChecked = true;
            _pmChatButton.GetComponent<RadioButton>().isChecked = false;
            _languageChatButton.GetComponent<RadioButton>().isChecked = false;
        }
        else if (s_showAllianceChat)
        {
            ShowAllianceChat(null);
            _allianceChatButton.GetComponent<RadioButton>().isChecked = true;
            _regionalChatButton.GetComponent<RadioButton>().isChecked = false;
            _globalChatButton.GetComponent<RadioButton>().isChecked = false;
            _pmChatButton.GetComponent<RadioButton>().isChecked = false;
            _languageChatButton.GetComponent<RadioButton>().isChecked = false;
        }
        else if (s_showOnlyPMChat)
        {
            ShowOnlyPrivateChat(null);
            _allianceChatButton.GetComponent<RadioButton>().isChecked = false;
            _regionalChatButton.GetComponent<RadioButton>().isChecked = false;
            _globalChatButton.GetComponent<RadioButton>().isChecked = false;
            _pmChatButton.GetComponent<RadioButton>().isChecked = true;
            _languageChatButton.GetComponent<RadioButton>().isChecked = false;
        }
        else if (s_showLanguageChat)
        {
            ShowLanguageChat(null);
            _allianceChatButton.GetComponent<RadioButton>().isChecked = false;
            _regionalChatButton.GetComponent<RadioButton>().isChecked = false;
            _globalChatButton.GetComponent<RadioButton>().isChecked = false;
            _pmChatButton.GetComponent<RadioButton>().isChecked = false;
            _languageChatButton.GetComponent<RadioButton>().isChecked = true;
        }
        else // default to regional
        {
            HideAllianceAndGlobalChat(null);
            _allianceChatButton.GetComponent<RadioButton>().isChecked = false;
            _regionalChatButton.GetComponent<RadioButton>().isChecked = true;
            _globalChatButton.GetComponent<RadioButton>().isChecked = false;
            _pmChatButton.GetComponent<RadioButton>().isChecked = false;
            _languageChatButton.GetComponent<RadioButton>().isChecked = false;
        }
        // The coroutine starts after the mediator exists. OnEnable starts it again after a
        // re-enable, since Unity stops coroutines when an object is deactivated.
        StartProcessingChatMessages();
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first activation; the mediator check keeps that first call
        // from starting the coroutine and leaves it to Start.
        if (_mediator != null)
            StartProcessingChatMessages();
    }

    void StartProcessingChatMessages()
    {
        StartCoroutine((_mediator as ChatScreenMediator).ProcessIncomingChatMessages());
    }

    /// <summary>
    /// Unlike the tab handlers, writes the channel title into both the placeholder and the text.
    /// SubmitViaReturn drops text starting with the placeholder, so the title is not sent. The
    /// private-only tab is not checked and falls to the regional branch.
    /// </summary>
    public void UpdateTextOnAppear()
    {
        if (s_showGlobalChat)
        {
            _input.defaultText = L10NUtils.Localize("chatscreen_title_globalchat");
            _input.text = L10NUtils.Localize("chatscreen_title_globalchat");
        }
        else if (s_showAllianceChat)
        {
            _input.defaultText = L10NUtils.Localize("chatscreen_title_alliancechat");
            _input.text = L10NUtils.Localize("chatscreen_title_alliancechat");
        }
        else if (s_showLanguageChat)
        {
            _input.defaultText = String.Format("{0} {1}", L10NUtils.Localize("chatscreen_languagechat_" + L10NUtils.GetCurrentLanguage().ToLower()), L10NUtils.Localize("chatscreen_title_languagechat"));
            _input.text = String.Format("{0} {1}", L10NUtils.Localize("chatscreen_languagechat_" + L10NUtils.GetCurrentLanguage().ToLower()), L10NUtils.Localize("chatscreen_title_languagechat"));
        }
        else
        {
            _input.defaultText = String.Format(L10NUtils.Localize("chatscreen_title_regionalchat"), L10NUtils.LocalizeNumber(RegionId));
            _input.text = String.Format(L10NUtils.Localize("chatscreen_title_regionalchat"), L10NUtils.LocalizeNumber(RegionId));
        }
        _input.activeColor = Utilities.KOTR_Grey_Color;
    }

    private void ShowOnlyPrivateChat(GameObject go)
    {
        // Passes null channel messages, so only the private log is shown. The input group is
        // hidden, so replies start from a player's options window, which switches to global first.
        s_showGlobalChat = false;
        s_showAllianceChat = false;
        s_showOnlyPMChat = true;
        s_showLanguageChat = false;
        // Display messages
        ShowMessages(null, _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        // Setup text
        _input.defaultText = L10NUtils.Localize("=== TODO PM TEXT ===");
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;
        // Display info text
        _pmInfoHolder.SetActive(true);
        // Hide no-alliance text
        _noAllianceHolder.SetActive(false);
        // Hide input field
        _inputGroup.SetActive(false);
        ViewedMessages();
    }

    private void ShowAllianceChat(GameObject go)
    {
        // Flags are set before ShowMessages, so GetMessages returns the alliance log and the
        // private log is left out when there is no alliance.
        s_showGlobalChat = false;
        s_showAllianceChat = true;
        s_showOnlyPMChat = false;
        s_showLanguageChat = false;
        _input.defaultText = L10NUtils.Localize("chatscreen_title_alliancechat");
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        _pmInfoHolder.SetActive(false);
        if (s_showAllianceChat && String.IsNullOrEmpty(AllianceName))
        {
            // tell reason for no allianceChat
            _noAllianceHolder.SetActive(true);
            _inputGroup.SetActive(false);

        }
        else
        {
            _noAllianceHolder.SetActive(false);
            _inputGroup.SetActive(true);
        }
        ViewedMessages();
    }

    private void ShowGlobalChat(GameObject go)
    {
        // Same shape as the other tab handlers: set the flags, placeholder and grey colour,
        // redraw, fix the notices and input, then clear unread counts for the new tab.
        s_showAllianceChat = false;
        s_showGlobalChat = true;
        s_showOnlyPMChat = false;
        s_showLanguageChat = false;
        _input.defaultText = L10NUtils.Localize("chatscreen_title_globalchat");
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        _pmInfoHolder.SetActive(false);
        _noAllianceHolder.SetActive(false);
        _inputGroup.SetActive(true);
        ViewedMessages();
    }

    private void HideAllianceAndGlobalChat(GameObject go)
    {
        // Regional tab: all four flags are false, which makes GetMessages fall through to the
        // realm log.
        _inputGroup.SetActive(true);
        s_showAllianceChat = false;
        s_showGlobalChat = false;
        s_showOnlyPMChat = false;
        s_showLanguageChat = false;
        _input.defaultText = String.Format(L10NUtils.Localize("chatscreen_title_regionalchat"), L10NUtils.LocalizeNumber(RegionId));
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        _noAllianceHolder.SetActive(false);
        _pmInfoHolder.SetActive(false);
        ViewedMessages();
    }

    private void ShowLanguageChat(GameObject go)
    {
        s_showAllianceChat = false;
        s_showGlobalChat = false;
        s_showOnlyPMChat = false;
        s_showLanguageChat = true;
        // The placeholder joins the localized language name, keyed by the lowercased current
        // language code, with the language-chat title.
        _input.defaultText = String.Format("{0} {1}", L10NUtils.Localize("chatscreen_languagechat_" + L10NUtils.GetCurrentLanguage().ToLower()), L10NUtils.Localize("chatscreen_title_languagechat"));
        _input.label.color = Utilities.KOTR_Grey_Color;
        _input.activeColor = Utilities.KOTR_Grey_Color;
        ShowMessages(GetMessages(), _privateMessageLog, !String.IsNullOrEmpty(AllianceName));
        _pmInfoHolder.SetActive(false);
        _noAllianceHolder.SetActive(false);
        _inputGroup.SetActive(true);
        ViewedMessages();
    }

    public void ClearLanguageMessages()
    {
        // Clears only the log and does not redraw, so rows keep showing old language messages
        // until the next ShowMessages.
        _langaugeSpecificLog.Clear();
    }

    public void MessageSubmitted()
    {
        // Fires at the end of each SubmitViaReturn that does not return early, commands included.
        if (_messageSubmittedDelegate != null)
        {
            _messageSubmittedDelegate();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
