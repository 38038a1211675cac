/*
 * Debug-only login shortcuts. Awake builds one fixed account per button, in _buttons order, and
 * hooks the clicks. Start hides the object unless GameConfig reports debug. A click copies that
 * account's email and password into the login form and submits it, and a separate button wipes all
 * PlayerPrefs.
 */
using Belvevik.Kotr.Services;
using UnityEngine;
using System.Collections.Generic;

public class DebugAccountLogin : MonoBehaviour
{
	public class DebugAccountData
	{
		public string email;
		public string name;
		public string password;
	}

	public List<UIImageButton> _buttons;
	private List<DebugAccountData> _data = new List<DebugAccountData>(5);

	public UIInput _nick;
	public UIInput _password;
	public UIImageButton _resetPrefs;
	public LoginNGUI _login;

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

		UIEventListener.Get (_resetPrefs.gameObject).onClick += OnResetPrefsClick;
	}

	public void OnResetPrefsClick (GameObject obj)
	{
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();
	}

	/**
	 * Handle login button clicks.
	 */
	public void OnClick (GameObject obj)
	{
		var button = obj.GetComponent<UIImageButton> ();
		var id = _buttons.IndexOf (button);
		var data = _data [id];
		_nick.text = data.email;
		_password.text = data.password;
		_login.Submit ();
	}
}
