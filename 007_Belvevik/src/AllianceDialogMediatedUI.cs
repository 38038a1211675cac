/*
 * Runs one reusable dialog that creates, leaves, joins, kicks from or decides on an alliance.
 * InitUIFromCache reads the dialog type, a dismissal callback and optional user id, alliance id
 * and decision from its arguments, then sets labels, button sprites and input visibility per type.
 * ShowUI arms name validation for Create and, for Join, swaps the dialog for a timer alert while a
 * join cooldown runs. Confirm and cancel clicks pass the work to the AllianceDialogMediator built
 * in Start. Its server callbacks return through AllianceResponse, which reports to the caller's
 * callback and hides the dialog.
 */
using System.Linq;

using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Utility;
using System;

public class AllianceDialogMediatedUI : MediatedUi, IUIManaged
{
    public enum AllianceDialogType
    {
        Create = 0,
        Leave = 1,
        Join = 2,
        Kick = 3,
        Decide = 4
    }

    /// <summary>
    /// Receives the dialog type and whether the action went through; AllianceResponse passes false
    /// after a rejecting cancel in a Decide dialog or a response marked unsuccessful.
    /// </summary>
    public delegate void DialogDismissedCallBack(AllianceDialogType action, bool confirmed);

    [SerializeField]
    private UILabel _title, _body;
    [SerializeField]
    private UIInput _input;
    [SerializeField]
    private UINetworkImageButton _confirmButton, _cancelButton;
    [SerializeField]
    private UILabel _confirmButtonLabel, _cancelButtonLabel;
    [SerializeField]
    private UILabel _allianceNameLengthWarning;

    /// <summary>
    /// A confirm click sets this to true and a reject in a Decide dialog sets it to false;
    /// AllianceResponse ANDs it with the request outcome.
    /// </summary>
    private bool _confirmClicked = true;

    private DialogDismissedCallBack _callback;
    private IUIStateManager _stateManager;
    private string _allianceId, _userId;
    /// <summary>
    /// Accept or reject flag used by a Decide confirm; it falls back to true when no fifth argument
    /// is given.
    /// </summary>
    private bool _decision;
    private bool _inputValid;
    private AllianceDialogType _dialogType;

    void IUIManaged.InitUIFromCache(params object[] args)
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        // The first argument is unboxed with an int cast, so it must hold a boxed int or int-based
        // enum; a boxed long, for example, throws.
        _dialogType = (AllianceDialogType)(int)args[0];
        _callback = (DialogDismissedCallBack)args[1];

        // Each handler is removed before it is added, so the cached dialog keeps exactly one
        // subscription even though it is initialised again on every reuse.
        _confirmButton.GetComponent<UIEventListener>().onClick -= ConfirmClick;
        _confirmButton.GetComponent<UIEventListener>().onClick += ConfirmClick;
        _cancelButton.GetComponent<UIEventListener>().onClick -= CancelClick;
        _cancelButton.GetComponent<UIEventListener>().onClick += CancelClick;

        _input.maxChars = ServerConfig.StaticModel.Config.AllianceConfig.AllianceNameLimit;

        // Optional arguments are positional. When fewer are passed, _userId and _allianceId keep
        // whatever a previous use set, while _decision falls back to true.
        if (args.Length > 2)
            _userId = (string)args[2];
        if (args.Length > 3)
            _allianceId = (string)args[3];
        if (args.Length > 4)
            _decision = (bool)args[4];
        else
            _decision = true;

        _input.text = string.Empty;
        _input.gameObject.SetActive(false);
        _input.clearOnSelect = true;
        _cancelButtonLabel.text = L10NUtils.Localize("alert_cancel_button");

        // Ends network activity on both buttons and forces them to normal, so a reused dialog does
        // not open with buttons left disabled by an earlier request.
        ResetButtons();

        StyleButtons(_dialogType);

        // Converts the configured cooldown minutes to milliseconds for LocalizeTime; for example,
        // 30 minutes becomes 1800 seconds and then 1,800,000 ms.
        long cooldownTime = (long)TimeSpan.FromSeconds(ServerConfig.StaticModel.Config.JoinAllianceCooldownMinutes * 60).TotalMilliseconds;

        switch (_dialogType)
        {
            case AllianceDialogType.Create:
                _input.gameObject.SetActive(true);
                _input.defaultText = L10NUtils.Localize("alliances_enter_name");
                _title.text = L10NUtils.Localize("alliances_create");
                _body.text = string.Empty;
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_create");
                _allianceNameLengthWarning.gameObject.SetActive(true);
                break;
            case AllianceDialogType.Leave:
                _title.text = L10NUtils.Localize("alliances_leave");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_leave");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                _body.text = string.Empty;
                // The body is filled in asynchronously once the alliance info arrives and stays
                // empty until then. A user still listed among pending members gets the plain
                // confirmation; anyone else gets the cooldown warning.
                AllianceInfoService.Request(_allianceId, new InfoRecievedCallback<AllianceInfo>(delegate(string userId, AllianceInfo info)
                {
                    if (info.PendingMembers.Contains(_userId))
                    {
                        _body.text = L10NUtils.Localize("alliances_leave_confirm");
                    }
                    else
                    {
                        _body.text = "[ff0000]" + string.Format(L10NUtils.Localize("alliances_leave_warning_cooldown"), L10NUtils.LocalizeTime(cooldownTime));
                    }
                }));
                break;
            case AllianceDialogType.Decide:
                _title.text = L10NUtils.Localize("alliances_pending_member");
                _body.text = L10NUtils.Localize("alliances_decide");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_accept_member");
                // Decide is the only type that relabels cancel, which here means rejecting the
                // pending member.
                _cancelButtonLabel.text = L10NUtils.Localize("alliances_reject_member");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
            case AllianceDialogType.Kick:
                _title.text = L10NUtils.Localize("kick_member");
                _body.text = L10NUtils.Localize("kick_member_confirm");
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_remove_member_short");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
            case AllianceDialogType.Join:
                _title.text = L10NUtils.Localize("alliances_join");
                _body.text = string.Format(L10NUtils.Localize("alliances_leave_warning"), L10NUtils.LocalizeTime(cooldownTime));
                _confirmButtonLabel.text = L10NUtils.Localize("alliances_join");
                _allianceNameLengthWarning.gameObject.SetActive(false);
                break;
        }
    }

    void IUIManaged.ShowUI(OnAnimationCompleted callback)
    {
        // Unsubscribing first keeps a single handler across repeated shows and leaves none
        // attached for the other dialog types.
        _input.label.TextChangedDelegate -= CheckInputText;
        if (_dialogType == AllianceDialogType.Create)
        {
            _input.label.TextChangedDelegate += CheckInputText;
            // Validity is reset and checked once immediately, so the confirm button starts
            // disabled until the typed name is long enough.
            _inputValid = false;
            CheckInputText();
        }
        else
            _confirmButton.SetState(UINetworkImageButton.State.kNormal);

        if (_dialogType == AllianceDialogType.Join)
        {
            Kingdom kingdomModel = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>();
            // While a join cooldown remains, the dialog is hidden at once and a timer alert takes
            // its place, so the join confirm is never offered.
            if (kingdomModel.LastAllianceJoinCooldownRemaining > 0)
            {
                _stateManager.HideUI(gameObject);
                Utilities.ShowAlert(Alert.AlertType.confirmWithTimer, L10NUtils.Localize("alliances_cannot_join"), L10NUtils.Localize("alliances_cannot_join_cooldown"), kingdomModel.LastAllianceJoinCooldownRemaining);
            }
        }
    }

    void IUIManaged.HideUI(OnAnimationCompleted callback)
    {
    }

    void Start()
    {
        // ConfirmClick and CancelClick cast _mediator to AllianceDialogMediator and rely on Start
        // having created it before any click.
        _mediator = new AllianceDialogMediator(this);
        _mediator.RegisterEvents();
    }

    /// <summary>
    /// Dismissal handler for the level-check alert shown by ConfirmClick; it returns both buttons
    /// to normal.
    /// </summary>
    private void ConfirmDismissedCallBack(Alert.Action action)
    {
        ResetButtons();
    }

    private void ResetButtons()
    {
        _confirmButton.OnNetworkActivityComplete();
        _cancelButton.OnNetworkActivityComplete();
        _cancelButton.ForceState(UINetworkImageButton.State.kNormal);
        _confirmButton.ForceState(UINetworkImageButton.State.kNormal);
    }

    private void ConfirmClick(GameObject go)
    {

        // The level check gates every dialog type, not only Join. When it fails, an alert quoting
        // the minimum alliance level is shown instead of any request.
        if ((_mediator as AllianceDialogMediator).CanJoinAlliance())
        {
            _confirmClicked = true;
            // Cancel is disabled while the request is in flight. Hide, reached through
            // AllianceResponse, or the profanity branch restores it.
            _cancelButton.ForceState(UINetworkImageButton.State.kDisabled);
            switch (_dialogType)
            {
                case AllianceDialogType.Create:
                    // A name with profanity never reaches the server: an alert is shown and the
                    // buttons are reset so the user can edit the name and retry.
                    if (!ClientSingleton.Instance.SwearFilter.ContaintsProfanity(_input.text))
                    {
                        (_mediator as AllianceDialogMediator).CreateAlliance(_input.text);
                    }
                    else
                    {
                        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), L10NUtils.Localize("alliances_profanity_error"));
                        ResetButtons();
                    }
                    break;
                case AllianceDialogType.Leave:
                    (_mediator as AllianceDialogMediator).LeaveAlliance();
                    break;
                case AllianceDialogType.Join:
                    (_mediator as AllianceDialogMediator).JoinAlliance(_allianceId);
                    break;
                case AllianceDialogType.Kick:
                    (_mediator as AllianceDialogMediator).KickAlliance(_userId);
                    break;
                case AllianceDialogType.Decide:
                    (_mediator as AllianceDialogMediator).DecideAlliance(_userId, _decision);
                    break;
            }
        }
        else
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), string.Format(L10NUtils.Localize("alliances_error"), ServerConfig.StaticModel.Config.AllianceConfig.AllianceLevelMin), ConfirmDismissedCallBack);
        }
    }

    /// <summary>
    /// The mediator calls this for every server reply. The callback gets true only when confirm was
    /// clicked and success holds; for example, a rejected Decide reports false even when the reject
    /// request succeeded.
    /// </summary>
    public void AllianceResponse(bool success = true)
    {
        if (_callback != null)
            _callback(_dialogType, _confirmClicked && success);
        Hide();
    }

    public void Hide()
    {
        _cancelButton.ForceState(UINetworkImageButton.State.kNormal);
        _confirmButton.ForceState(UINetworkImageButton.State.kNormal);
        _confirmButton.OnNetworkActivityComplete();
        _cancelButton.OnNetworkActivityComplete();
        _stateManager.HideUI(gameObject);
    }

    private void CancelClick(GameObject go)
    {
        // Disables confirm so it cannot fire while a reject is pending or the dialog is closing.
        _confirmButton.ForceState(UINetworkImageButton.State.kDisabled);
        // In a Decide dialog, cancel means reject: the mediator sends it and the dialog closes
        // later through AllianceResponse. For every other type the dialog closes at once and
        // reports false.
        if (_dialogType == AllianceDialogType.Decide)
        {
            _confirmClicked = false;
            (_mediator as AllianceDialogMediator).DecideAlliance(_userId, false);
        }
        else
        {
            Hide();
            if (_callback != null)
                _callback(_dialogType, false);
        }
    }

    private void StyleButtons(AllianceDialogType state)
    {
        UINetworkImageButton confirmButton = _confirmButton.GetComponent<UINetworkImageButton>();
        // Leave and Kick get navy confirm sprites; every other type gets purple.
        if ((state == AllianceDialogType.Leave) || (state == AllianceDialogType.Kick))
        {
            confirmButton.normalSprite = "button_40px_navy_normal";
            confirmButton.hoverSprite = "button_40px_navy_hover";
            confirmButton.pressedSprite = "button_40px_navy_pressed";
        }
        else
        {
            confirmButton.normalSprite = "button_40px_purple_normal";
            confirmButton.hoverSprite = "button_40px_purple_hover";
            confirmButton.pressedSprite = "button_40px_purple_pressed";
        }
        confirmButton.target.spriteName = confirmButton.normalSprite;

    }

    private void CheckInputText()
    {
        // Names need more than five characters: a five-character name leaves confirm disabled and
        // six characters enable it.
        _inputValid = _input.text.Length > 5;
        _confirmButton.SetState(_inputValid ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
    }

    public void ReturnUIToCache()
    {
    }
}
