/*
 * Shows either an out-of-date message with an app-store button or a maintenance message, chosen in
 * Start by the serialized _maintenanceMode flag. Start hides the update button first and reveals
 * it only in the out-of-date case. A separate listener opens the community URL, with the session
 * id added when a signed-in account exists.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;

public class AppVersionChange : MediatedUi
{
	[SerializeField]
    private GameObject _updateButton;
	[SerializeField]
    private UIEventListener _updateButtonEL;
    [SerializeField]
    private UILabel _messageLabel;
	[SerializeField]
	private bool _maintenanceMode;
	[SerializeField]
	private UIEventListener _viewForums;
	
	private void Start()
	{
		if(_viewForums != null)
		{
			// Removing the handler before adding it leaves exactly one subscription, even if this
			// handler was already attached to the listener.
			_viewForums.onClick -= OnViewForumsClick;
			_viewForums.onClick += OnViewForumsClick;
		}
		
		if(_updateButtonEL != null)
		{
			_updateButtonEL.onClick -= GoToAppStore;
			_updateButtonEL.onClick += GoToAppStore;
		}
		
		if(_updateButton != null)
		{
			_updateButton.SetActive(false);	
		}

		if(!_maintenanceMode)
		{
			_messageLabel.text = L10NUtils.Localize("outofdate_other");
			_updateButton.SetActive(true);
		}
		else
		{
			_messageLabel.text = L10NUtils.Localize("maintenance_mode");
		}
	}

	private void GoToAppStore(GameObject obj)
	{
		CrossComs.GoToAppStore();
	}
    private void OnViewForumsClick(GameObject go)
    {

        // For example, a base URL U with an account whose session id is S opens "U?sid=S"; with no
        // service or no account, the bare URL opens.
        string url = ClientSingleton.Instance.GameConfig.CommunityURL;
        if(AccountsService != null)
        {
            var account = AccountsService.GetUserAccount();
            if(account != null)
            {
                url = url + "?sid=" + account.MasterSessionId;
            }
        }

        Application.OpenURL(url);
    }
}
