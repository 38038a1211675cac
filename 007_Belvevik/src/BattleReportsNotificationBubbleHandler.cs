/*
 * Shows the unread battle report count in a bubble on a radio button, and clears the count when
 * the button is clicked. Update redraws only when the count differs from the stored previous
 * count. The bubble is hidden while the button is checked or the count is zero.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;

public class BattleReportsNotificationBubbleHandler : MonoBehaviour 
{
	[SerializeField]
	private UILabel _reportsLabel;

	[SerializeField]
	private GameObject _groupHolder;

	private UiModel _uiModel;
	private RadioButton _radioButton;

	private const float MESSAGE_DISPLAY_TIME = 4.0f; 

	void Start () 
	{
		_uiModel = ClientSingleton.Instance.UiModel;		
		_radioButton = gameObject.GetComponent<RadioButton>();

		// Removing before adding keeps the handler from being registered twice on the shared
		// listener.
		UIEventListener.Get(gameObject).onClick -= HandleButtonClicked;
		UIEventListener.Get(gameObject).onClick += HandleButtonClicked;
	}

	private void HandleButtonClicked(GameObject go) 
	{
		_uiModel.NumUnreadBattleReports = 0;
	}
	
	void Update () 
	{
		if(_uiModel.NumUnreadBattleReports != _uiModel.PrevNumUnreadBattleReports)
		{
			if(_uiModel.NumUnreadBattleReports > 0 && !_radioButton.isChecked)
			{
				_reportsLabel.text = L10NUtils.LocalizeNumber(_uiModel.NumUnreadBattleReports);
				_groupHolder.SetActive(true);
			}
			else 
			{
				_groupHolder.SetActive(false);
			}

			_uiModel.PrevNumUnreadBattleReports = _uiModel.NumUnreadBattleReports;
		}
	}
}
