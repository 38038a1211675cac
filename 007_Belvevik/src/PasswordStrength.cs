/*
 * This scores a password and updates the strength bar, the arrow colour and the label.
 * CheckPasswordsOk returns true only when the password reaches _minPasswordLength, differs from
 * the localized placeholder, and equals a confirmation that is non-empty and not the placeholder.
 * On success the label shows the strength text; otherwise it shows a prompt for the first rule
 * that failed.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class PasswordStrength : MonoBehaviour {
	/// <summary>
	/// Blank starts at 1, so each score divided by _passwordScoreLength gives the bar fill
	/// directly: Blank fills 1/6 and VeryStrong fills 6/6.
	/// </summary>
	enum PasswordScore {
		Blank = 1,
		TooShort,
		TooWeak,
		Ok,
		Strong,
		VeryStrong
	}

	public UIFilledSprite _stengthBar;
	public UISlicedSprite _arrowSprite;
	public UILabel _stengthLabel;

	public int _minPasswordLength = 6;
	private int _passwordScoreLength = 6;

	private char _charAt = '|';
	
	void Start () {
		_arrowSprite.color = Color.white;
	}

	public bool CheckPasswordsOk (string password, string confirmedPassword) {
		// A trailing '|' is stripped from both strings before any check. TrimEnd removes every
		// trailing one, so "abc||" becomes "abc".
		if (password.EndsWith("" + _charAt)) {
			password = password.TrimEnd(_charAt);
		}

		if (confirmedPassword.EndsWith("" + _charAt)) {
			confirmedPassword = confirmedPassword.TrimEnd(_charAt);
		}

		PasswordScore strength = CheckStrength(password);
		
		// For example, Ok (4) fills 4/6, about 0.67 of the bar.
		_stengthBar.fillAmount = (int)strength / (float)_passwordScoreLength;
		
		if(strength == PasswordScore.Blank || password.Equals(L10NUtils.Localize("login_password_default"))){
			_stengthLabel.text = L10NUtils.Localize("register_password_enter");
			_arrowSprite.color = Color.white;
			return false;
		}
		
		string localizationKey = "register_password_strength_blank";
		switch (strength) {
			case PasswordScore.TooShort:
				localizationKey = "register_password_strength_short";
				_arrowSprite.color = Color.red;
				break;
			
			case PasswordScore.TooWeak:
				localizationKey = "register_password_strength_weak";
				_arrowSprite.color = Color.red;
				break;
			
			case PasswordScore.Ok:
				localizationKey = "register_password_strength_ok";
				_arrowSprite.color = Color.green;
				break;
			
			case PasswordScore.Strong:
				localizationKey = "register_password_strength_strong";
				_arrowSprite.color = Color.green;
				break;
			
			case PasswordScore.VeryStrong:
				localizationKey = "register_password_strength_vstrong";
				_arrowSprite.color = Color.green;
				break;
		}
		
		if(strength == PasswordScore.TooShort){
			_stengthLabel.text = L10NUtils.Localize("register_password_strength_short");
			_arrowSprite.color = Color.red;
			return false;
		}
		
		// Blank and TooShort have already returned by this point, so every remaining score needs a
		// matching confirmation, and even TooWeak passes once confirmed.
		if(strength >= PasswordScore.TooWeak) {
			if(confirmedPassword.Length < 1 || confirmedPassword.Equals(L10NUtils.Localize("login_password_default"))) {
				_stengthLabel.text = L10NUtils.Localize("register_password_confirm");
				_arrowSprite.color = Color.white;
				return false;
			}
			
			if(!password.Equals(confirmedPassword)){
				_stengthLabel.text = L10NUtils.Localize("register_password_nomatch");
				_arrowSprite.color = Color.red;
				return false;
			}
		}
		
		_stengthLabel.text = L10NUtils.Localize(localizationKey);
		
		return true;
	}

	/// <summary>
	/// Example traces with a minimum length of 6: "abcdef" scores 3 (TooWeak), "abcde1" scores 4
	/// (Ok), "Abcde1" scores 5 (Strong), and "Abcde1!" scores 6 (VeryStrong). The case and symbol
	/// bonuses count only when a digit is present, so "Abcdef!" scores 3.
	/// </summary>
	private PasswordScore CheckStrength(string password) {
		if(password.Length < 1) {
			return PasswordScore.Blank;
		}

		if (password.Length < _minPasswordLength) {
			return PasswordScore.TooShort;
		}

		int score = 2;
		
		// Shorter passwords have already returned, so this condition always holds here.
		if(password.Length >= _minPasswordLength){
			score ++;
		}

		if(CrossPlatformRegEx.Matches(password, "(?=.*\\d).*", false)){
			score ++;
			
			if(CrossPlatformRegEx.Matches(password, ".*[a-z].*", false) && CrossPlatformRegEx.Matches(password, ".*[A-Z].*", false)){
				score ++;
			}

			if(CrossPlatformRegEx.Matches(password, ".*[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)].*", false)){
				score ++;
			}

		}

		return (PasswordScore)score;
	}
}
