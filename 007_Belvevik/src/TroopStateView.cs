/*
 * Drives a troop slot's StatusButton and TroopBottom from a UnitSlot. It sets the top and bottom
 * texts, the thumbnail, the injury overlay and progress, and whether the bottom shows an add,
 * remove or no button. ActionState mirrors the button state last pushed to TroopBottom, so callers
 * can tell which action a tap means. ShowLockedState replaces all of this with a locked look and
 * no button.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

[RequireComponent(typeof(StatusButton))]
[RequireComponent(typeof(TroopBottom))]
public class TroopStateView : MonoBehaviour
{
    public enum State
    {
        Normal,
        GridView
    }

    public enum ButtonState
    {
        NoButton,
        Add,
        Remove
    }
    
    /// <summary>
    /// Holds -2 until SetTroopData copies the slot's unit id.
    /// </summary>
    public int TroopId = -2;
    private State _state;
    private ButtonState _buttonState;

    private StatusButton _statusButton;
    private TroopBottom _troopBottom;

    private void Awake()
    {
        _statusButton = GetComponent<StatusButton>();
        _troopBottom = GetComponent<TroopBottom>();
    }


    public State ViewState
    {
        get { return _state; }
    }

    public ButtonState ActionState
    {
        get { return _buttonState; }
    }
    
    public void SetState(State state)
    {
        _state = state;
    }

    public string GetTroopName()
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + TroopId);
    }

    private void SetBottomInternals(bool disbanding, int assigned, int reserve)
    {
    }

    public void SetTroopData(UnitSlot slot, bool interactable)
    {
        TroopId = slot.UnitId;
        _statusButton.SetBottomTextColor(slot.Modified ? Utilities.KOTR_Green_Color : Color.white);
        // A slot with a UnitId of 0 or below counts as empty: it shows no number at the bottom and
        // the empty caption on top.
        _statusButton.SetBottomText(slot.UnitId > 0 ? "" + slot.Count : "");
        _statusButton.SetTopText(slot.UnitId > 0 ? L10NUtils.Localize("unit_TRINITY_UNIT_short_" + slot.UnitId).ToUpperDigit() : L10NUtils.Localize("troop_button_empty").ToUpperDigit());

        // Interactable slots get Remove when occupied and Add when empty. Non-interactable ones
        // are set to no button at the end, after the injury code has run.
        if (interactable)
        {
            if (slot.UnitId > 0)
            {
                ShowRemoveButton();
            }
            else
            {
                ShowAddButton();
            }
        }

        if (slot.Count > 0)
        {
             if (slot.Injured > 0f)
             {
                   // Progress is the injured share of the slot. When every unit is injured, the
                   // status text reads out of action instead of injured.
                   _statusButton.Progress = slot.Injured / slot.Count;
                     _troopBottom.SetStatusText(slot.Injured == slot.Count ? L10NUtils.Localize("commander_state_out_of_action") : L10NUtils.Localize("commander_state_injured"));
                    // This runs after the add or remove button above, so an injured interactable
                    // slot shows the status text in place of the button, while ActionState still
                    // reports that button.
                    _troopBottom.state = TroopBottom.State.Status;
                     _statusButton.EnableOverlaySprite(true);
             }
             else
             {
                 _statusButton.EnableOverlaySprite(false);
                 _troopBottom.SetStatusText(string.Empty);
                 _statusButton.Progress = 0f;
             }
            _statusButton.SetImageSprite("troop_thumb_110px_" + slot.UnitId);
        }
        else
        {
            _statusButton.EnableOverlaySprite(false);
            _statusButton.Progress = 0f;
            // With no units, the empty thumbnail is used and the injury overlay is cleared.
            _statusButton.SetImageSprite("110_thumb_empty");
        }

        if(!interactable)
        {
            ShowNoButton();
        }
    }

    public void ShowRemoveButton()
    {
        _troopBottom.CurrentButtonState = TroopBottom.ButtonState.Remove;
        _troopBottom.state = TroopBottom.State.Button;
        _troopBottom.SetButtonText(L10NUtils.Localize("commander_button_remove"));
        _buttonState = ButtonState.Remove;
    }

    public void ShowAddButton()
    {
        _troopBottom.CurrentButtonState = TroopBottom.ButtonState.Add;
        _troopBottom.state = TroopBottom.State.Button;
        _troopBottom.SetButtonText(L10NUtils.Localize("commander_button_add"));
        _buttonState = ButtonState.Add;
    }

    public void ShowNoButton()
    {
        _troopBottom.CurrentButtonState = TroopBottom.ButtonState.No;
        _troopBottom.state = TroopBottom.State.Empty;
        _buttonState = ButtonState.NoButton;
    }

    /// <summary>
    /// Returns the same sprite name whatever the troop.
    /// </summary>
    public string GetCommanderSprite()
    {
        return "commander00";
    }

    public void ShowLockedState()
    {
        _statusButton.SetImageSprite("110_thumb_locked");
        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0f;
        _statusButton.SetBottomText(string.Empty);
        _statusButton.SetTopText(L10NUtils.Localize("troop_button_locked").ToUpperDigit());
        _troopBottom.state = TroopBottom.State.Empty;
        ShowNoButton();
    }
}
