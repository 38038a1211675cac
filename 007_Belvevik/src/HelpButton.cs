/*
 * Keeps a help-label toggle and the helpLabels player preference in step. The toggle starts from
 * the saved value, and each toggle change writes the value and saves it. Showing any UI through
 * the state manager sets the preference to 0.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.StateManager.Client;

public class HelpButton : MonoBehaviour {

	[SerializeField]
	private RadioButton _button;
	
	private void Awake()
	{
        // Only a stored 0 starts the toggle unchecked; a missing key reads as -1 and counts as on.
        if (PlayerPrefs.GetInt ("helpLabels", -1) == 0) {
            _button.startsChecked = false;
        } else {
            _button.startsChecked = true;
        }
		_button.onStateChange += ShowHideHelpLabels;
		Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate += UIChanged;
	}
	
	private void OnDestroy()
	{
		Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= UIChanged;
	}

    private void UIChanged ( string resourceId )
    {
        if ( PlayerPrefs.GetInt ( "helpLabels", -1 ) != 0 )
        {
            Logger.LogUi ( LogLevel.DEBUG, "UIChanged::setting help labels to be 0" );
            PlayerPrefs.SetInt ( "helpLabels", 0 );
        }
    }

    private void ShowHideHelpLabels ( bool on, RadioButton button )
    {
        PlayerPrefs.SetInt ( "helpLabels", on ? 1 : 0 );
        PlayerPrefs.Save();
    }
}
