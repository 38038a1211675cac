/*
 * Asks the player to confirm spending gold and remembers their checkbox choice in user
 * preferences. Init writes the amount into the title, ticks the box by default, and then applies
 * any saved preference. The choice is stored only when the alert reports a confirm.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using UnityEngine;

[RequireComponent (typeof (Alert))]
[RequireComponent(typeof (UIController))]
public class ConfirmGoldScreen : MonoBehaviour
{
	[SerializeField]
	private UIToggle _goldCheckbox;
	[SerializeField]
	private UILabel _title;

	public static readonly string RESOURCE_ID = "ConfirmGoldScreen";

	public void Init(int goldAmount)
	{
		_title.text = string.Format(L10NUtils.Localize("confirm_gold_screen_title"), goldAmount);

		// The box defaults to ticked, and CheckSetting then replaces that with the saved value if
		// one exists.
		_goldCheckbox.isChecked = true;

		CheckSetting();

		// Removing the handler before adding it keeps a single subscription when Init runs more
		// than once.
		GetComponent<Alert>().Callback -= OnConfirmClick;
		GetComponent<Alert>().Callback += OnConfirmClick;
	}

	private void OnConfirmClick(Alert.Action action)
	{
		if (action == Alert.Action.confirmed)
		{
			// Saves the checkbox as 1 or 0 and flushes PlayerPrefs to disk at once.
			UserPrefs.SetInt(UserPrefs.KEY_GOLD_CONFIRM, _goldCheckbox.isChecked ? 1 : 0, true);
			PlayerPrefs.Save();
		}
	}

	private void CheckSetting()
	{
		if (PlayerPrefs.HasKey(UserPrefs.KEY_GOLD_CONFIRM))
		{
			_goldCheckbox.isChecked = UserPrefs.GetInt(UserPrefs.KEY_GOLD_CONFIRM, true) == 1 ? true : false;
		}
	}
}
