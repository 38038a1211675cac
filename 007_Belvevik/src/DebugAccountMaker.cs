/*
 * Debug registration shortcuts that mirror the login helper. Each button in _buttons fills the
 * registration form with its precomputed account, while the random button fills it with an
 * eight-letter name. Both paths tick the checkbox and submit through _reg, and Start hides the
 * object outside debug.
 */
using System;
using Belvevik.Kotr.Services;
using UnityEngine;
using System.Collections.Generic;

public class DebugAccountMaker : MonoBehaviour
{
	public class DebugAccountData
	{
		public string email;
		public string name;
		public string password;
	}

	public List<UIImageButton> _buttons;
	private List<DebugAccountData> _data = new List<DebugAccountData>(5);

	public UIInput _email;
	public UIInput _nick;
	public UIInput _password;
	public UIInput _password2;
	public UIToggle _checkbox;
	public UIImageButton _rndButton;

	public RegistrationNGUI _reg;

	void Start()
	{
		// is is safe to assume GameConfig has been set by now?
		if (!ClientSingleton.Instance.GameConfig.IsDebug) {
			gameObject.SetActive (false);
		}
	}

	void Awake ()
	{
		int index = 0;
		foreach (UIImageButton b in _buttons) {
			UIEventListener.Get (b.gameObject).onClick += OnClick;
			DebugAccountData data = new DebugAccountData ();
			data.email = "blabla" + index + "@bla.com";
			data.name = "Player" + char.ConvertFromUtf32 (65 + index);
			data.password = "DEBUG_ACCOUNT_PASSWORD";
			_data.Add (data);

			++index;
		}

		UIEventListener.Get (_rndButton.gameObject).onClick += OnRndClick;
	}

	/**
	 * Handle registration button clicks.
	 */
	public void OnClick (GameObject obj)
	{
		var button = obj.GetComponent<UIImageButton> ();
		// Position in _buttons selects the account; a clicked object not in the list gives -1, and
		// the indexer then throws.
		var id = _buttons.IndexOf (button);
		var data = _data [id];
		_email.text = data.email;
		_nick.text = data.name;
		_password.text = data.password;
		_password2.text = data.password;
		_checkbox.isChecked = true;
		_reg.Submit ();
	}

	string GenerateRandomString(int length) {
		string s = string.Empty;
		for(int i = 0; i < length; i++){
			// Scales a 0–1 draw to 65 upward and floors it to a character code; a draw of 0.5
			// gives 78, which is 'N'.
			s = s + System.Convert.ToChar( System.Convert.ToInt32( Mathf.Floor( 26 * UnityEngine.Random.Range(0.0f, 1.0f) + 65 )));
		}
		return s;
	}

	public void OnRndClick (GameObject go)
	{
		var email = GenerateRandomString (8);
		_email.text = email + "@t.com";
		// The same random string serves as both the nickname and the email's local part.
		_nick.text = email;
		_password.text = "DEBUG_ACCOUNT_PASSWORD";
		_password2.text = "DEBUG_ACCOUNT_PASSWORD";
		_checkbox.isChecked = true;
		_reg.Submit ();
	}
}
