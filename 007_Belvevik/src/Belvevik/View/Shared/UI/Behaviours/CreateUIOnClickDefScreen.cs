/*
 * Opens a screen the same way CreateUIOnClick does, except for the "DefensesScreen" prefab: there
 * an empty commander roster blocks opening and shows a confirm-only alert with localized text
 * instead.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.View.Shared.UI.Behaviours
{
	public class CreateUIOnClickDefScreen : CreateUIOnClick
	{

		protected override void OnClickButton(GameObject go)
		{
			if(_prefabName == "DefensesScreen")
			{
				if(KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>().IsRosterEmpty()){
					Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_empty_roster_title"), L10NUtils.Localize("error_empty_roster_body_defense"), 0);
                    return;
				}
			}
			
			StartCoroutine(ShowUICoroutine());
		}
	}
}
