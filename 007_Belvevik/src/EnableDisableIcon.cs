using UnityEngine;

/// <summary>
/// Fades out an icon when disabled, stays normal when enabled.
/// </summary>
public class EnableDisableIcon : MonoBehaviour 
{
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private Color _enabledColor = Color.white;
	[SerializeField]
	private Color _disabledColor = Color.grey;

	/// <summary>
	/// Colour follows the GameObject's active state, so toggling the object is the only switch
	/// needed.
	/// </summary>
	private void OnEnable()
	{
		_icon.color = _enabledColor;
	}

	private void OnDisable()
	{
		_icon.color = _disabledColor;
	}
}
