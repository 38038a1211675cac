/*
 * Scrollable list of live-ops news messages backed by a fixed pool of GameNewsItem rows created in
 * Awoken. InitWidgetMediator creates a GameNewsViewMediator, and UpdateGameNewsandReset asks it to
 * update the news and then re-lays out the grid. SetNewsReportsUI fills the first rows from a
 * message list, hides the rest and counts unread messages; a message counts as unread when no
 * "GN_"-prefixed UserPrefs entry exists for its id. Clicking a row opens GameNewsScreen for that
 * message and lowers the unread count once. The static helpers count unread messages without
 * needing an instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility.Locale;

public class GameNewsView : MediatedUi, IMediatedWidget
{
    [SerializeField] private UIDraggablePanel _dragPanel = null;
    [SerializeField] private UIPanel _clipPanel = null;
    [SerializeField] private UIGrid _holder = null;

    [SerializeField] private GameObject _newsUnreadGroup = null;
    [SerializeField] private UILabel _newsUnreadLabel = null;

    [SerializeField] private GameObject _normalGroup = null;
    [SerializeField] private GameObject _waitingGroup = null;

    /// <summary>
    /// Size of the row pool; messages after the 20th are never shown.
    /// </summary>
    private static readonly int REPORTS_PER_PAGE = 20;
    private List<GameNewsItem> _reportTypes;
    private IUIStateManager _stateManager;
    private int _unreadCount;

    protected override void Awoken()
    {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;

        _reportTypes = new List<GameNewsItem>(REPORTS_PER_PAGE);
        for (int i = 0; i < REPORTS_PER_PAGE; i++)
        {
            GameNewsItem item = Utilities.InstantiatePrefab("GameNewsItem", _holder.gameObject).GetComponent<GameNewsItem>();
            // Dragging on a row scrolls the shared panel.
            item.GetComponent<UIDragPanelContents>().draggablePanel = _dragPanel;
            UIEventListener.Get(item.gameObject).onClick += GameNewsItemSelected;
            item.gameObject.SetActive(false);
            _reportTypes.Add(item);
        }

        // Setting Loading to false also schedules a news refresh for the next frame, through the
        // property setter.
        Loading = false;
    }

    private void OnEnable()
    {
        // Until a mediator has been set, for example by InitWidgetMediator, enabling the view does
        // nothing here.
        if (_mediator != null)
        {
            ((_mediator as GameNewsViewMediator)).RefreshLiveOpsMessagesIfNeeded();
        }
    }

    public void Refresh()
    {
        UpdateGameNewsandReset();
    }

    public bool Loading
    {
        // Loading is read from the waiting group's active flag, and the setter always gives the
        // normal group the opposite state.
        get { return _waitingGroup.activeSelf; }
        set {
            _waitingGroup.SetActive(value);
            _normalGroup.SetActive(!value);
            if (!value)
            {
                //THIS SEEMS HACKY, BUT NECESSARY. WITHOUT THIS, IT DOESN'T PROPERLY UPDATE IF LOADING FINISHES BEFORE UI FINISHED ANIMATING IN.
                StartCoroutine(UpdateGameNewsandResetNextFrame());
            }
        }
    }
    public void InitWidgetMediator()
    {
        _mediator = new GameNewsViewMediator(this);
        UpdateGameNewsandReset();
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    private IEnumerator UpdateGameNewsandResetNextFrame()
    {
        // yield return null resumes on the next frame.
        yield return null;
        UpdateGameNewsandReset();
    }

    public void UpdateGameNewsandReset()
    {
        // The position is reset both before and after the grid is repositioned, and then the
        // scrollbars are updated for the new content size.
        _dragPanel.ResetPosition();
        if (_mediator != null)
        {
            (_mediator as GameNewsViewMediator).UpdateGameNews();
        }
        _holder.Reposition();
        _dragPanel.ResetPosition();
        _dragPanel.UpdateScrollbars(false);
    }

    public void SetNewsReportsUI(LiveOpsMessages messages)
    {
        // Resetting the count first means a null or empty message list reports zero unread and
        // leaves the existing rows as they were.
        _unreadCount = 0;
        if (messages != null && messages.Messages != null && messages.Messages.Count > 0)
        {
            for (int i = 0; i < REPORTS_PER_PAGE; i++)
            {
                if (i < messages.Messages.Count)
                {
                    _reportTypes[i].gameObject.SetActive(true);
                    bool isNew = IsMessageNew(messages.Messages[i]);
                    _reportTypes[i].Setup(messages.Messages[i], isNew, true);
                    if (isNew)
                    {
                        _unreadCount++;
                    }
                    _reportTypes[i].Unread = isNew;
                }
                else
                {
                    _reportTypes[i].gameObject.SetActive(false);
                }
            }
            // Asks the grid to reposition on its next update instead of immediately.
            _holder.repositionNow = true;
        }

        UpdateUnreadCount();
    }

    private void UpdateUnreadCount()
    {
        // The unread badge group is hidden here whatever the count is; only its label text follows
        // _unreadCount.
        _newsUnreadGroup.SetActive(false);
        _newsUnreadLabel.text = L10NUtils.LocalizeNumber(_unreadCount);
    }

    private void GameNewsItemSelected(GameObject go)
    {
        // Opens the detail popup for the clicked row's MessageId and shows it through the state
        // manager.
        GameObject popupGo = _stateManager.InstantiateUI(GameNewsScreen.RES_ID, go.GetComponent<GameNewsItem>().MessageId);
        _stateManager.ShowUI(popupGo);
        // Unread is cleared, so a second click on the same row does not lower the count again. The
        // persistent "viewed" mark is written by GameNewsScreen.SetData.
        if (go.GetComponent<GameNewsItem>().Unread)
        {
            go.GetComponent<GameNewsItem>().Unread = false;
            _unreadCount--;
        }
        UpdateUnreadCount();
    }


    public static bool IsMessageNew(Message message)
    {
        // Example: message id 42 is looked up under "GN_42". Once GameNewsScreen stores "viewed"
        // there, the message stops counting as new.
        return string.IsNullOrEmpty(UserPrefs.GetString(string.Format("GN_{0}", message.Id), true));
    }

    public static int UnreadGameNewsItemsCount(LiveOpsMessages messages)
    {
        // A null or empty message list counts as zero unread.
        if (messages == null || messages.Messages == null || messages.Messages.Count == 0)
        {
            return 0;
        }

        int count = 0;
        for (int i = 0; i < messages.Messages.Count; i++)
        {
            if (IsMessageNew(messages.Messages[i]))
            {
                count++;
            }
        }
        return count;
    }

    public static bool AnyUnreadGameNewsItems(LiveOpsMessages messages)
    {
        return UnreadGameNewsItemsCount(messages) > 0;
    }
}
