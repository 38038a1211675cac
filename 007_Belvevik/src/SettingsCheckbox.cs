/*
 * Gives access to the settings checkbox's toggle.
 */
using UnityEngine;

public class SettingsCheckbox : MonoBehaviour 
{
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UIToggle _checkbox;

	public UIToggle GetCheckbox()
	{
		return _checkbox;
	}
}
