/*
 * Shows a scope header whose title is localized from the mode name (GLOBAL gives key
 * "leaderboards_screen_GLOBAL") and, only in REALM mode, a realm-number input prefilled by Init.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RealmGlobalWidget : MonoBehaviour
{
	public enum Mode
	{
		REALM,
		GLOBAL
	}

	[SerializeField]
	private UIInput _realmInput;

	[SerializeField]
	private UILabel _title;

	public Mode ScopeMode { get; protected set; }

	private void Awake()
	{
		_realmInput.text = string.Empty;
		_realmInput.defaultText = string.Empty;
		_realmInput.onDeselect -= OnInputDeselect;
		_realmInput.onDeselect += OnInputDeselect;
		_realmInput.onSelect -= OnInputSelect;
		_realmInput.onSelect += OnInputSelect;
	}

	/// <summary>
	/// Selecting the input empties it, so the user types a new value from scratch.
	/// </summary>
	private void OnInputSelect(string str)
	{
		_realmInput.text = string.Empty;
	}

	private void OnInputDeselect(string str)
	{
		string text = _realmInput.text;
		// Strips any trailing '|' characters from the entered text when the input loses focus.
		_realmInput.text = text.TrimEnd('|');
	}

	public void Init(Mode mode, int realmId = 0)
	{
		ScopeMode = mode;
		_title.text = L10NUtils.Localize(string.Format("leaderboards_screen_{0}", ScopeMode));
		_realmInput.gameObject.SetActive(ScopeMode == Mode.REALM);
		if (ScopeMode == Mode.REALM)
		{
			_realmInput.defaultText = L10NUtils.LocalizeNumber(realmId);
			_realmInput.text = L10NUtils.LocalizeNumber(realmId);
		}
	}

	public UIInput GetRealmInput()
	{
		return _realmInput;
	}
}
