/*
 * Connects ChangeNameButton to the account service. It sends rename requests and listens on the
 * static AccountEvents for the result, then shows a success or error alert and, on success,
 * updates the button. RegisterEvents must run before a request for the reply to be handled, and
 * OnDestroy removes both handlers.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;

public class ChangeNameButtonMediator : BaseMediator {

    protected ChangeNameButton _ui;

	public ChangeNameButtonMediator(ChangeNameButton ui) {
        this._ui = ui;
	}

    public override void RegisterEvents() {
        base.RegisterEvents();
        Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChanged += this.NameChanged;
        Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChangeError += this.HandleOnNameChangeError;
    }

    /// <summary>
    /// Dismissing any result alert also closes the InputDialog found on the UI stack.
    /// </summary>
    private void AlertDismissedCallback(Alert.Action action) {
        ClientSingleton.Instance.UIStateManager.HideUI(ClientSingleton.Instance.UIStateManager.GetFromStack("InputDialog"));
    }

    private void HandleOnNameChangeError(List<KOTRError> errors, int code) {
        // Looping through the error log produced some cryptic error messages
        // These hard coded checks produce a friendlier error message
        if (code == 108) {  // Attempting to change to same name
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"),
                L10NUtils.Localize("player_change_name_result_error_body_already"), new Alert.AlertDismissedCallBack(AlertDismissedCallback));
        } else if (code == 19) { // Name already taken
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"),
                L10NUtils.Localize("player_change_name_result_error_body_name_taken"), new Alert.AlertDismissedCallBack(AlertDismissedCallback));
        } else {    // Invalid
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"),
                L10NUtils.Localize("player_change_name_result_error_body_invalid"), new Alert.AlertDismissedCallBack(AlertDismissedCallback));
        }
    }

    /// <summary>
    /// The events are static, so the handlers must be removed here. Without this, the events would
    /// keep calling this mediator and its button after destruction.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChanged -= this.NameChanged;
        Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChangeError -= this.HandleOnNameChangeError;
    }

    /// <summary>
    /// The success alert is shown first, then the button hides itself, persists the flag and shows
    /// the new name.
    /// </summary>
    private void NameChanged(string newName) {
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_ok_title"),
            L10NUtils.Localize("player_change_name_result_ok_body"), new Alert.AlertDismissedCallBack(AlertDismissedCallback));
        this._ui.SuccessfulNameChange(newName);
    }

    public void RequestNameChange(string newName) {
        this.AccountsService.ChangeName(newName);
    }
}
