/*
 * Mediates between the options panel and the account services. It subscribes to name-change
 * success and error events, shows a localized confirm-only alert for each result and passes alert
 * dismissal back to the panel. A successful change also updates the shown name. The panel can read
 * the account id and name-change count, request a name change and reset the account through it.
 */
using System.Collections.Generic;
using static Alert;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class OptionWindowMediator : Belvevik.Kotr.View.Mediators.BaseMediator
{
	protected OptionsPanel _ui;

	public double? lifeTimeSpend;

	public OptionWindowMediator(OptionsPanel ui)
	{
		_ui = ui;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		// Removing each handler before adding it keeps at most one subscription even if
		// RegisterEvents runs more than once. OnDestroy removes both handlers.
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChanged -= NameChanged;
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChanged += NameChanged;
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChangeError -= HandleOnNameChangeError;
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChangeError += HandleOnNameChangeError;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChanged -= NameChanged;
		Belvevik.Kotr.Events.Platform.AccountEvents.OnNameChangeError -= HandleOnNameChangeError;
	}

	private void AlertDismissedCallback(Alert.Action action)
	{
		_ui.AlertDismissedCallback(action);
	}
	
	private void NameChanged(string newName)
	{
		Utilities.ShowAlert(AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_ok_title"), L10NUtils.Localize("player_change_name_result_ok_body"), AlertDismissedCallback);
		_ui.SetName(newName);
	}

	private void HandleOnNameChangeError(List<KOTRError> errors, int code)
	{
		// Code 108 selects the "already" body, 19 the "name taken" body, and any other code the
		// invalid-name body. The error list is not read.
		if (code == 108)
		{
			Utilities.ShowAlert(AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"), L10NUtils.Localize("player_change_name_result_error_body_already"), AlertDismissedCallback);
		}
		else if (code == 19)
		{
			Utilities.ShowAlert(AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"), L10NUtils.Localize("player_change_name_result_error_body_name_taken"), AlertDismissedCallback);
		}
		else
		{
			Utilities.ShowAlert(AlertType.confirmOnly, L10NUtils.Localize("player_change_name_result_error_title"), L10NUtils.Localize("player_change_name_result_error_body_invalid"), AlertDismissedCallback);
		}
	}

	public string GetAccountId()
	{
		return AccountsService.GetUserAccount().InstanceAccountId;
	}

	public int GetTimesNameChanged()
	{
		// The count is read from the Kingdom model held by the server context, not from the
		// account service.
		return KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().NameChangeCount;
	}

	public void RequestNameChange(string newName)
	{
		AccountsService.ChangeName(newName);
	}

	/// <summary>
	/// Casts to the concrete AccountsService to reach the reset and update-behaviour members. The
	/// data is reset first, then the update behaviour is set to LocalAccount.
	/// </summary>
	public void ResetAccount()
	{
		(AccountsService as AccountsService).GetUserAccount().ResetAccountData();
		(AccountsService as AccountsService).SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
	}
}
