using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.UI.Queues;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows are stored flat, with three per type in BuildType order. Row index = type * 3 + slot, so
/// RESEARCH slot 1 is index 7.
/// </summary>
public class QueueWindow : MediatedUi, IUIManaged
{
    /// <summary>
    /// This limit is used both as the rows per type and, in Awoken, as the number of types. The
    /// BuildType enum must stay at three values to match.
    /// </summary>
    private const int maxSlotCount = 3;
    private const int maxTypeOfSlots = 3;

    public enum BuildType
    {
        BUILD, RECRUIT, RESEARCH
    }

    public enum QueueState
    {
        Open, Closed
    }

    public QueueState State {get; protected set;}

    #region Button/Click Handlers

    private void SpeedupButtonClicked(GameObject go)
    {
        // The speedup button must be a direct child of the row. The collect button sits one level
        // deeper, as the next handler shows.
        BuildSlotRow row = go.transform.parent.GetComponent<BuildSlotRow>();
        (_mediator as QueueWindowMediator).SpeedupButtonClicked(row.Id, row.CurrentGoldCost, row.ItemType);
    }

    private void CollectButtonClicked(GameObject go)
    {
        BuildSlotRow row = go.transform.parent.parent.GetComponent<BuildSlotRow>();
        (_mediator as QueueWindowMediator).CollectButtonClicked(row.Id, row.ItemType);
    }

    #endregion

    private List<BuildSlotRow> _rows = new List<BuildSlotRow>();
    private List<BuildSlotAdd> _addButtons = new List<BuildSlotAdd>();

    [SerializeField]
    private UIEventListener _eventListener; // parent close button

    [SerializeField]
    private DigitWidgetContainer _holder; // holder of widgets in the queue

    // the core queue widgets
    [SerializeField]
    private UIEventListener _selectBuilder;
    [SerializeField]
    private UIEventListener _selectRecruiter;
    [SerializeField]
    private UIEventListener _selectResearcher;

    [SerializeField]
    private UISprite _plusBuilder;
    [SerializeField]
    private UISprite _plusRecruiter;
    [SerializeField]
    private UISprite _plusResearcher;

    [SerializeField]
    private UILabel _queueFullLabel;
    [SerializeField]
    private UILabel _addQueueLabel;

    [SerializeField]
    private TweenGroup _tweenGroup; // open/show animations

    // the clipping panel and the widget panel
    [SerializeField]
    private UIDraggablePanel _dragPanel; 
    [SerializeField]
    private UIPanel _clippingPanel;

    [SerializeField]
    private GameObject _bottomFade;
    [SerializeField]
    private GameObject[] _divs;

    private IUIStateManager _stateManager;

    private string GetIconName(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case BuildType.BUILD:
                return "icon-q-build";

            case BuildType.RECRUIT:
                return "icon-q-recruit";

            case BuildType.RESEARCH:
                return "icon-q-research";

            default:
                return string.Empty;
        }
    }

    #region MediatedUi Overrides

    protected override void Awoken()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        State = QueueState.Closed;
        // The handler is removed before it is added, so running Awoken again does not register it
        // twice.
        _eventListener.onClick -= HideWindow;
        _eventListener.onClick += HideWindow;
        // The mediator must exist before the loop below asks it for slot counts.
        ResetMediator(); 

        // Each type section is laid out in order: a divider, three rows, an add button, then
        // padding. The holder keeps this order.
        List<GameObject> widgets = new List<GameObject>(maxSlotCount);
        for (int type = 0; type < maxSlotCount; ++type)
        {
            int maxSlots = (_mediator as QueueWindowMediator).GetSlotsOfType((BuildType)type);

            // first, add the divider for this widget section
            widgets.Add(_divs[type]);

            // create the maximum number of potential slots
            for (int j = 0; j < maxSlotCount; ++j)
            {
                // create the row
                BuildSlotRow row = Utilities.InstantiatePrefab("BuildSlotRow").GetComponent<BuildSlotRow>();
                
                // if j == 0, update the icon name to the widget icon
                if (j == 0)
                {
                    // Only the first row of each section shows the section icon.
                    row.IconName = GetIconName((BuildType)type);
                }
                else
                {
                    row.IconName = string.Empty;

                    // if j >= number of slots, disable the GO
                    if (j >= maxSlots)
                    {
                        row.gameObject.SetActive(false);
                    }
                }

                row.ItemType = (BuildType)type;
                row.LocaleKey = Enum.GetName(typeof(BuildType), type).ToLower();

                // register for events on the speedup and collect buttons
                row.GetSpeedupEventListener().OnClick += SpeedupButtonClicked;
                row.GetCollectEventListener().onClick += CollectButtonClicked;
                row.SetParentPanel(_clippingPanel, _dragPanel);       

                // add the row to the list, and add the GO
                _rows.Add(row);
                widgets.Add(row.gameObject);
            }

            // create the add button for this section
            BuildSlotAdd add = Utilities.InstantiatePrefab("BuildSlotAdd").GetComponent<BuildSlotAdd>();
            add.SubscribeOnClick(AddQueueClick);

            // update the cost of the button if we are able to unlock!
            if (maxSlots != maxSlotCount)
            {
                add.PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost((BuildType)type);
            }

            // Make sure to set the type!
            add.Type = (BuildType)type;

            add.SetParentPanel(_clippingPanel, _dragPanel);

            // add the button and the GO
            _addButtons.Add(add);
            add.gameObject.SetActive(maxSlots < maxSlotCount);
            widgets.Add(add.gameObject);

            // build some padding
            PaddingWidget padding = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
            // The padding is a fixed 270 by 10 gap between sections.
            padding.PaddingWidthHeight = new Vector2(270.0f, 10.0f);
            widgets.Add(padding.gameObject);
        }

        // add all the widgets now
        _holder.AddWidgetsInOrder(widgets);

        // A coroutine can only start on an active object. An inactive window gets its
        // repositioning from ShowUI.
        if (gameObject.activeInHierarchy)
            StartCoroutine(DelayedRepos());
    }

    /// <summary>
    /// Whenever a UI is shown, check if it is a full screen UI, and the QueueWindow is open
    /// </summary>
    /// <param name="resourceId"></param>
    private void OnUIShown(string resourceId)
    {
        // The window closes itself when a fullscreen-like UI opens over it. Its own show event is
        // ignored.
        if (!resourceId.Equals("QueueWindow"))
        {
            if (_stateManager.IsShowing("QueueWindow"))
            {
                ControllerData data = _stateManager.GetDefaultControllerData(resourceId);

                if (data.TypeOfUI == UITypes.EXCLUSIVE_PANEL)
                {
                    _stateManager.HideUI(this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// This walks rows in the same type * 3 + slot order that Awoken used to create them. Every row
    /// and add button gets an explicit active state.
    /// </summary>
    public void SlotAdded()
    {
        // a list of combos represents each widget and its active state
        // we loop through all types and all capacities and rows
        List<DigitWidgetContainer.GameObjectBoolCombo> widgets = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        int index = 0;
        for (int type = 0; type < maxTypeOfSlots; ++type)
        {
            // find out the number of slots for this row
            int slotCount = (_mediator as QueueWindowMediator).GetSlotsOfType((QueueWindow.BuildType)type);

            // loop through slots, set all active/inactive appropriately
            int count = 0;
            for (; count < slotCount; ++count)
            {
                widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[index].gameObject, true));
                index++;
            }
            for (; count < maxSlotCount; ++count)
            {
                widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_rows[index].gameObject, false));
                index++;
            }

            // check if a new slot can be unlocked for this row type
            if (slotCount < maxSlotCount)
            {
                widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[type].gameObject, true));
                // The add button is reset and its price fetched again, because the next slot may
                // cost a different amount.
                _addButtons[type].ResetButton();
                _addButtons[type].PremiumValue = (_mediator as QueueWindowMediator).GetSlotCost((BuildType)type);
            }
            else
            {
                widgets.Add(new DigitWidgetContainer.GameObjectBoolCombo(_addButtons[type].gameObject, false));
            }
        }

        // set all of the widgets with their active state
        _holder.SetWidgetsActive(widgets); 
        // The bottom fade is only shown when the content is tall enough to scroll.
        _bottomFade.SetActive(_dragPanel.shouldMoveVertically);

        if (gameObject.activeInHierarchy)
            StartCoroutine(DelayedRepos());
    }

    /// <summary>
    /// Waiting a frame between each step lets NGUI lay out the widgets again. Without the waits,
    /// the panel would reset against sizes from before the change.
    /// </summary>
    public IEnumerator DelayedRepos()
    {
        yield return null;
        _dragPanel.ResetPosition();
        yield return null;
        _holder.ForceReposition(true);

        BoxCollider[] boxes = this.gameObject.GetComponentsInChildren<BoxCollider>();

        // attach the drag to close on all the box colliders in the hierarchy
        foreach (BoxCollider box in boxes)
        {
            DragToClick drag = box.GetComponent<DragToClick>();
            // A DragToClick is only added where a collider lacks one, so calling this again does
            // not stack them.
            if (drag == null)
            {
                // create the DTC
                drag = box.gameObject.AddComponent<DragToClick>();
                drag.SetDirection(DragToClick.Direction.DTC_RIGHT);
                // Dragging right on any collider acts like clicking the close button.
                drag.SetTarget(_eventListener.gameObject);
            }
        }

        yield return null;
        _dragPanel.ResetPosition();
    }

    public void ResetMediator()
    {
        _mediator = new QueueWindowMediator(this);
        // This sets how often the mediator's periodic update refills the rows, every tenth of a
        // second.
        UpdateInterval = 0.1f;
    }

    #endregion

    private void HideWindow(GameObject go)
    {
        // The window can't be closed until the tutorial is complete.
        if ( ClientSingleton.Instance.TutorialManager.TutorialComplete )
        {
            _stateManager.HideUI(gameObject);
        }
    }

    public void HideQueue()
    {
        HideWindow(null);
    }

    private void AddQueueClick(BuildType type)
    {
        (_mediator as QueueWindowMediator).AddQueueRow(type);
    }

    /// <summary>
    /// The queue is full, open and display queue full alert
    /// </summary>
    /// <param name="type"></param>
    public void PopulateWithQueueFull(BuildColumnType type)
    {
        // clip the panel and display the queue full alert
        _clippingPanel.clipRange = new Vector4(194.0f, -219.0f, 388.0f, 458.0f);
        _queueFullLabel.gameObject.SetActive(true);

        // set the queue full label
        string column = Enum.GetName(typeof(BuildColumnType), type).ToLower();
        // The key is built from the lower-cased enum name, for example "queue_build_singular".
        string slotText = L10NUtils.Localize(string.Format("queue_{0}_singular", column));
        string verbText = L10NUtils.Localize(string.Format("queue_{0}_plural", column));
        string actionText = L10NUtils.Localize(string.Format("queue_{0}_item", column));
        _queueFullLabel.text = string.Format(L10NUtils.Localize("queues_text"),
                                            verbText.ToUpperDigit(),
                                            actionText,
                                            slotText);
    }

    /// <summary>
    /// Hides the plus buttons on complete row
    /// </summary>
    /// <param name="typeIndex"></param>
    /// <param name="slotIndex"></param>
    public void ClearButtonsOnComplete(int typeIndex, int slotIndex)
    {
        int index = (typeIndex * maxSlotCount) + slotIndex;
        _rows[index].ClearButtonsOnComplete();
    }

    /// <summary>
    /// Packages the slot data into the appropriate row
    /// </summary>
    /// <param name="typeIndex"></param>
    /// <param name="slotIndex"></param>
    /// <param name="data"></param>
    public void SetSlotData(int typeIndex, int slotIndex, BuildSlotRowData data)
    {
        int index = (typeIndex * maxSlotCount) + slotIndex;
        _rows[index].SetData(data);
    }

    /// <summary>
    /// UIStateManager Functions
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        // The handler is removed before it is added, so reusing the window from the cache does not
        // register it twice.
        UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
        UIStateManagerEvents.OnUIShownDelegate += OnUIShown;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Repositioning runs on every show, even if the window is already open.
        StartCoroutine(DelayedRepos());

        if (State != QueueState.Open)
            {
                State = QueueState.Open;
                // The completion callback is rebuilt as a TweenGroup delegate from the same target
                // and method, so it runs when the tweens finish.
                _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof (TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
                _tweenGroup.Play(true);
            }
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        // When the window is already closed, nothing plays and the callback is never called.
        if (State != QueueState.Closed)
        {
            State = QueueState.Closed;
            _tweenGroup.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
            _tweenGroup.Play(false);
        }
    }

    public void ReturnUIToCache()
    {
        UIStateManagerEvents.OnUIShownDelegate -= OnUIShown;
    }
}
