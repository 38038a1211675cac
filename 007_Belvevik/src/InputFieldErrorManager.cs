using UnityEngine;

// Encapsulates common error label functionality between login and rebind UI
public class InputFieldErrorManager : ErrorManager
{
	private Transform _errorField;
    private UILabel _errorFieldLabel;
	
	// used to prevent alert from fading away the when mouse is clicked on input field to return focus
	private bool _errorIsShowing;
	
	// used to prevent alert from fading away when mouse clicked
	public bool IsErrorShowing()
	{
		return _errorIsShowing;
	}
   
    private void Awake()
    {
        // Requires children named "ErrorField" and "ErrorFieldLabel"; otherwise a null reference
        // is thrown here.
        _errorField = transform.FindChild("ErrorField");
        _errorFieldLabel = _errorField.FindChild("ErrorFieldLabel").GetComponent<UILabel>();
        NGUITools.SetActiveChildren(_errorField.gameObject, false);
    }
    
    public override void ShowError(bool show, string localizedErrorString)
    {
        // A null string keeps the previous text, so the error can be shown or hidden without
        // changing it.
        if (localizedErrorString != null)
		{
            _errorFieldLabel.text = localizedErrorString;
		}
        NGUITools.SetActiveChildren(_errorField.gameObject, show);
		_errorIsShowing = show;
    }
}
