/*
 * Shows what it costs to unlock a commander slot and sends the unlock request. SetCommanderData
 * records the commander's id, shows the silver cost, and enables the button only when current
 * silver covers it. A click sends CommanderService.UnlockCommander for the shown id. Success or
 * failure both end the button's network activity and reset the unlocking id to -1. The widget's
 * mediator is created and removed through the IMediatedWidget calls.
 */
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Server.Api;

/// <summary>
/// UI that generates a new slot
/// </summary>
public class CommanderUnlock : MediatedUi, IMediatedWidget
{
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UISprite _silverIcon;
    [SerializeField]
    private UINetworkImageButton _unlockButton;
    [SerializeField]
    private UIEventListener _unlockEventListener;

    /// <summary>
    /// -1 means no commander: nothing is being unlocked or nothing has been shown yet.
    /// </summary>
    private int _unlockingCommanderId = -1;
    private int _showingCommanderId = -1;

    /// <summary>
    /// This only rewrites the label; it does not check affordability or touch the button.
    /// </summary>
    public void SetCost (int silverCost) {
        _costLabel.text = L10NUtils.LocalizeNumber (silverCost);
    }

    public void SetCommanderData (CommanderData commander) {
        _showingCommanderId = commander.Id;
        _costLabel.text = L10NUtils.LocalizeNumber (commander.Spec.Cost);
        // Equal amounts are affordable: 500 silver against a cost of 500 enables the button.
        if (SettlementService.GetCurrentResources ().Silver >= commander.Spec.Cost) {
            // Remove-then-add keeps one click handler across repeated calls.
            GetEventListener ().onClick -= UnlockHandler;
            GetEventListener ().onClick += UnlockHandler;
            _costLabel.color = Color.white;
            _unlockButton.enabled = true;
            _unlockButton.SetState(UINetworkImageButton.State.kNormal);
        } else {
            _costLabel.color = Color.red;
            // This path disables the button; a later affordable call enables it again.
            _unlockButton.enabled = false;
            _unlockButton.SetState(UINetworkImageButton.State.kDisabled);
        }
    }

    public void OnNetworkActivityComplete () {
        _unlockButton.OnNetworkActivityComplete();
        _unlockingCommanderId = -1;
    }

    public UIEventListener GetEventListener () {
        return _unlockEventListener;
    }

    public void UnlockHandler (GameObject go) {
        // The id is captured at click time, so a later SetCommanderData does not change which
        // commander the request unlocks.
        _unlockingCommanderId = _showingCommanderId;
        CommanderService.UnlockCommander (_unlockingCommanderId, 
            new CallbackContainer<int> (
                delegate (int id) {
                    OnNetworkActivityComplete ();
                }, 
                delegate (GSError error) {
                    // A failed unlock is only logged with its code and type; the button is still
                    // returned to normal below.
                    Logger.LogUi (
                        LogLevel.ERROR, 
                        string.Format ("Failed to unlock Commander (Code: {0}, Type: {1})",
                            error.Code,
                            error.Type
                        ));
                    OnNetworkActivityComplete ();
                }));
    }

    public void InitWidgetMediator () {
        _mediator = new CommanderUnlockMediator (this);
        // The update interval is set on the MediatedUi base together with the new mediator.
        UpdateInterval = 1f;
    }

    public void DestroyWidgetMediator () {
        RemoveMediator ();
    }
}
