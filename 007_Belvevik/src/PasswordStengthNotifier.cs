/*
 * Whenever a watched input changes, this re-runs the registration form's password checks, whatever
 * the input was.
 */
using UnityEngine;

public class PasswordStengthNotifier : MonoBehaviour {
	public RegistrationNGUI _registrationForm;
	
	public void OnInputChanged (UIInput changed) {
		_registrationForm.CheckPasswordsOk();
	}
}
