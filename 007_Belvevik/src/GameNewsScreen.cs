/*
 * Popup that shows a single news message. The UI state manager calls InitUIFromCache with a
 * message id and an optional flag, which shows the waiting group and asks a new
 * GameNewsScreenMediator for the message. OnMessageReceived takes the fetched message and runs
 * SetData at once, or defers it to OnEnable while the object is inactive. SetData fills a header
 * GameNewsItem, splits the content into title and body, switches the text container between
 * title-only and title-plus-body layouts, and records the message as viewed in UserPrefs.
 * ReturnUIToCache drops the mediator and message and, when requested, fires the reports-list
 * viewed event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Kotr;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;

public class GameNewsScreen : MediatedUi, IUIManaged
{
    /// <summary>
    /// Resource id passed to the UI state manager to create this screen, as GameNewsView does when
    /// a row is clicked.
    /// </summary>
    public static readonly string RES_ID = "GameNewsScreen";

    [SerializeField] private PrefabInstantiator _newsItemPrefab;
    [SerializeField] private UIDraggablePanel _dragPanel = null;
    [SerializeField] private DigitWidgetContainer _textContainer = null;
    [SerializeField] private UILabel _title = null;
    [SerializeField] private UILabel _text = null;
    [SerializeField] private UIEventListener _confirmButton = null;
    [SerializeField] private TweenGroup _showHideTween = null;
    [SerializeField] private GameObject _waitingGroup = null;
    [SerializeField] private GameObject _normalGroup = null;

    private GameNewsItem _newsItem;
    private IUIStateManager _stateManager;

    private List<GameObject> _textWidgets;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _titleAndTextCombo;
    private List<DigitWidgetContainer.GameObjectBoolCombo> _titleOnlyCombo;

    /// <summary>
    /// Width and height given to the spacer widget placed between the title and body labels.
    /// </summary>
    private static readonly float PADDING_WIDTH = 625f;
    private static readonly float PADDING_HEIGHT = 30f;

    protected override void Awoken()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // The header item starts with a null message, so its labels stay blank until a message
        // arrives.
        _newsItem = _newsItemPrefab.InstantiatePrefab<GameNewsItem>();
        _newsItem.Setup(null, false, false);

        _confirmButton.onClick -= OnConfirmClick;
        _confirmButton.onClick += OnConfirmClick;

        // All three lists hold the same widgets in the same order: title, spacer, body.
        // _titleAndTextCombo activates all three, while _titleOnlyCombo keeps only the title
        // active.
        _textWidgets = new List<GameObject>(3);
        _titleAndTextCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>(3);
        _titleOnlyCombo = new List<DigitWidgetContainer.GameObjectBoolCombo>(1);

        _textWidgets.Add(_title.gameObject);
        _titleAndTextCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_title.gameObject, true));
        _titleOnlyCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_title.gameObject, true));

        PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget", _textContainer.gameObject).GetComponent<PaddingWidget>();
        padding.PaddingWidthHeight = new Vector2(PADDING_WIDTH, PADDING_HEIGHT);
        _textWidgets.Add(padding.gameObject);
        _titleAndTextCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(padding.gameObject, true));
        _titleOnlyCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(padding.gameObject, false));

        _textWidgets.Add(_text.gameObject);
        _titleAndTextCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_text.gameObject, true));
        _titleOnlyCombo.Add(new DigitWidgetContainer.GameObjectBoolCombo(_text.gameObject, false));

        // The widgets are added to the container once here. After that, only their active flags
        // change, through the two combo lists.
        _textContainer.AddWidgetsInOrder(_textWidgets);
        _textContainer.SetWidgetsActive(_titleOnlyCombo);

        SetState(true);
    }

    protected override void OnDestroy()
    {
        _confirmButton.onClick -= OnConfirmClick;
        
        base.OnDestroy();
    }

    private void OnConfirmClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    public void SetState(bool waiting)
    {
        _waitingGroup.SetActive(waiting);
        _normalGroup.SetActive(!waiting);
    }

    private Message _message;
    private bool _shouldSetDataOnEnable;
    /// <summary>
    /// A coroutine cannot be started on an inactive object, so in that case the load is deferred to
    /// OnEnable through _shouldSetDataOnEnable.
    /// </summary>
    public void OnMessageReceived(Message message)
    {
        SetState(false);
        _message = message;
        if (gameObject.activeSelf)
        {
            StartCoroutine(SetData(_message));
        }
        else
        {
            _shouldSetDataOnEnable = true;
        }
    }

    private void OnEnable()
    {
        if (_shouldSetDataOnEnable)
        {
            _shouldSetDataOnEnable = false;
            StartCoroutine(SetData(_message));
        }
    }

    private IEnumerator SetData(Message message)
    {
        // Always waits for at least one end of frame, then keeps waiting for as long as the object
        // stays inactive.
        do {
            yield return new WaitForEndOfFrame();
        } while (!gameObject.activeSelf);

        _dragPanel.ResetPosition();

        _newsItem.Setup(message, false, false);

        // Example with "\n" as NewLine: for "Hi\nThere" the index is 2, the title is "Hi", and the
        // body starts at Min(3, 8) = 3, giving "There". Without a newline, the whole content
        // becomes the title.
        int index = message.Content.IndexOf(System.Environment.NewLine);

        if (index != -1)
        {
            _title.text = message.Content.Substring(0, index);
            _text.text = message.Content.Substring(Mathf.Min(index+1, message.Content.Length - 1));
        }
        else
        {
            _title.text = message.Content;
            _text.text = string.Empty;
        }

        // An empty body switches to the title-only layout, which hides both the spacer and the
        // body label.
        if (_text.text.Length > 0)
        {
            _textContainer.SetWidgetsActive(_titleAndTextCombo);
        }
        else
        {
            _textContainer.SetWidgetsActive(_titleOnlyCombo);
        }


        // The position is reset again after the content changes, so the scroll position and
        // scrollbars match the new text size.
        _dragPanel.ResetPosition();
        _dragPanel.UpdateScrollbars(false);

        // Any non-empty value under "GN_" + Id marks the message as read, because
        // GameNewsView.IsMessageNew only tests that key for an empty string. Save writes the
        // change to storage.
        UserPrefs.SetString("GN_" + message.Id, "viewed");
        UserPrefs.Save();
    }

    public void OnError(KOTRError error)
    {}

    private bool _shouldTriggerReportEventOnHide;
    /// <summary>
    /// args[0] must be the message id string. An optional second bool asks ReturnUIToCache to fire
    /// the reports-list viewed event, and any other argument count resets that request to false.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        string messageID = (string)args[0];

        if (args.Length == 2)
        {
            _shouldTriggerReportEventOnHide = (bool)args[1];
        }
        else
        {
            _shouldTriggerReportEventOnHide = false;
        }
            
        SetState(true);
        // A fresh mediator is created on every open, and ReturnUIToCache removes it.
        _mediator = new GameNewsScreenMediator(this);
        (_mediator as GameNewsScreenMediator).GetMessage(messageID);        
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebuilds the state manager's callback as the tween group's delegate type from the same
        // target and method, so it runs when the show tween finishes.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play();
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        // Play(false) runs the same tween group backwards to hide the screen.
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache()
    {
        RemoveMediator();
        _message = null;

        // The flag is cleared before the event fires, so a later reuse from the cache fires it
        // again only if InitUIFromCache sets it.
        if (_shouldTriggerReportEventOnHide)
        {
            _shouldTriggerReportEventOnHide = false;
            Belvevik.Kotr.Events.ReportsListScreenEvents.TriggerReportsListViewedEvent();
        }
    }
}
