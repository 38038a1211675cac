using UnityEngine;

// Abstract base class that defines interface where error is between submit button and
// the last input field. Used for the popout login panel for now.
public abstract class ErrorManager : MonoBehaviour
{
	public abstract void ShowError(bool show, string localizedErrorString);
}
