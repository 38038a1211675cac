/*
 * Drives a commander card's bottom strip, which shows one of four layouts: empty, a status line, a
 * blue button or a green button. Setting the state property switches on the widgets for that
 * layout and switches off the others. Both buttons receive hover and press from one shared touch
 * area, and both show the same caption. A small district icon tracks the district being defended
 * and is hidden by the two button layouts.
 */
using UnityEngine;

[RequireComponent(typeof(StatusButton))]
public class CommanderBottom : MonoBehaviour
{
	public enum State
	{
		Empty,
		Status,
		ButtonBlue,
		ButtonGreen,
	}

	/// <summary>
	/// Nothing assigns this in Awake, so until the setter first runs the widgets keep whatever
	/// visibility the scene gave them, even though the getter reports Empty.
	/// </summary>
	private State _state;
	[SerializeField]
	private GameObject _bottomTextBG = null;
	[SerializeField]
	private UIImageButton _buttonBlue = null;
	[SerializeField]
	private UIImageButton _buttonGreen = null;
	[SerializeField]
	private UILabel _blueButtonLabel = null;
	[SerializeField]
	private UILabel _greenButtonLabel = null;
	[SerializeField]
	private UILabel _statusLabel = null;
	[SerializeField]
	private GameObject _topText = null;
	[SerializeField]
	private UIEventListener _touchEventListener = null;
	[SerializeField]
	private UILabel _xpGainedLabel = null;
	[SerializeField]
	private GameObject _commanderLevelBg = null;
	[SerializeField]
	private UILabel _commanderLevel = null;
	[SerializeField]
	private UISprite _defendingDistrict = null;
	/// <summary>
	/// Name last passed to SetDistrictDefending, used to skip swapping the sprite when the district
	/// has not changed.
	/// </summary>
	private string _defendingDistrictName;

	/// <summary>
	/// Forwards hover and press from the one touch area to both buttons, so whichever button is
	/// showing reacts to touches anywhere on that area.
	/// </summary>
	private void Awake()
	{
		_touchEventListener.onHover += _buttonBlue.SimulateHover;
		_touchEventListener.onPress += _buttonBlue.SimulatePress;
		_touchEventListener.onHover += _buttonGreen.SimulateHover;
		_touchEventListener.onPress += _buttonGreen.SimulatePress;
	}

	public void SetDistrictDefending(string district)
	{
		// The whole method does nothing when no district sprite is assigned. A district that
		// matches none of the five constants keeps the previous icon, but it is still shown.
		if (_defendingDistrict != null)
		{
			/*Last defended is different than the district we have to defend know. Change the icon fam*/
			if(district != _defendingDistrictName)
			{
				_defendingDistrictName = district;
				if(!string.IsNullOrEmpty(_defendingDistrictName))
				{
					if(_defendingDistrictName.Equals(Belvevik.Shared.Utility.Utilities.DISTRICT_KEEP))
					{
						Belvevik.Shared.Utility.Utilities.ChangeSprite(_defendingDistrict, "icon_18px_silver");
					}
					else if(_defendingDistrictName.Equals(Belvevik.Shared.Utility.Utilities.DISTRICT_TIMBER_PRODUCTION))
					{
						Belvevik.Shared.Utility.Utilities.ChangeSprite(_defendingDistrict, "icon_18px_timber");
					}
					else if(_defendingDistrictName.Equals(Belvevik.Shared.Utility.Utilities.DISTRICT_STONE_PRODUCTION))
					{
						Belvevik.Shared.Utility.Utilities.ChangeSprite(_defendingDistrict, "icon_18px_stone");
					}
					else if(_defendingDistrictName.Equals(Belvevik.Shared.Utility.Utilities.DISTRICT_ORE_PRODUCTION))
					{
						Belvevik.Shared.Utility.Utilities.ChangeSprite(_defendingDistrict, "icon_18px_ore");
					}
					else if(_defendingDistrictName.Equals(Belvevik.Shared.Utility.Utilities.DISTRICT_FOOD_PRODUCTION))
					{
						Belvevik.Shared.Utility.Utilities.ChangeSprite(_defendingDistrict, "icon_18px_food");
					}
				}
			}
			/*Show defending thingy, when not empty*/
			_defendingDistrict.gameObject.SetActive(!string.IsNullOrEmpty(_defendingDistrictName));
		}
	}

	public void SetLevel(string level)
	{
		if (_commanderLevel != null)
		{
			_commanderLevel.text = level;
		}
	}

	public void ShowLevel(bool visible)
	{
		if (_commanderLevelBg != null)
		{
			_commanderLevelBg.SetActive(visible);
			_commanderLevel.gameObject.SetActive(visible);
		}
	}

	public void ShowBottomTextBg(bool visible)
	{
		_bottomTextBG.SetActive(visible);
	}

	public void SetStatusText(string text)
	{
		_statusLabel.text = text;
	}

	/// <summary>
	/// Both labels get the same text, so switching between the blue and green states keeps the
	/// caption.
	/// </summary>
	public void SetButtonText(string text)
	{
		_blueButtonLabel.text = text;
		_greenButtonLabel.text = text;
	}

	public void SetXPGained(string xpGained)
	{
		_xpGainedLabel.text = xpGained;
	}

	public State state
	{
		get { return _state; }
		// Each case sets the visibility of every button, its label and the status label. The two
		// button states also hide the district icon and the level, but only when a district sprite
		// is assigned. ButtonGreen is the only state that hides the top text. Empty and Status
		// leave the district and level widgets as they were.
		set
		{
			_state = value;

			switch (_state)
			{
			case State.Empty:
				_buttonBlue.gameObject.SetActive(false);
				_buttonGreen.gameObject.SetActive(false);
				_blueButtonLabel.gameObject.SetActive(false);
				_greenButtonLabel.gameObject.SetActive(false);
				_statusLabel.gameObject.SetActive(false);
				_topText.gameObject.SetActive(true);
				break;
			case State.Status:
				_buttonBlue.gameObject.SetActive(false);
				_buttonGreen.gameObject.SetActive(false);
				_blueButtonLabel.gameObject.SetActive(false);
				_greenButtonLabel.gameObject.SetActive(false);
				_statusLabel.gameObject.SetActive(true);
				_topText.gameObject.SetActive(true);
				break;
			case State.ButtonBlue:
				_buttonBlue.gameObject.SetActive(true);
				_blueButtonLabel.gameObject.SetActive(true);
				_greenButtonLabel.gameObject.SetActive(false);
				_buttonGreen.gameObject.SetActive(false);
				_statusLabel.gameObject.SetActive(false);
				if(_defendingDistrict != null)
				{
					_defendingDistrict.gameObject.SetActive(false);
					if(_commanderLevelBg != null) _commanderLevelBg.SetActive(false);
					if(_commanderLevel != null) _commanderLevel.gameObject.SetActive(false);
				}
				_topText.gameObject.SetActive(true);
				break;
			case State.ButtonGreen:
				_buttonBlue.gameObject.SetActive(false);
				_buttonGreen.gameObject.SetActive(true);
				_blueButtonLabel.gameObject.SetActive(false);
				_greenButtonLabel.gameObject.SetActive(true);
				_statusLabel.gameObject.SetActive(false);
				if(_defendingDistrict != null)
				{
					if(_commanderLevelBg != null) _commanderLevelBg.SetActive(false);
					if(_commanderLevel != null) _commanderLevel.gameObject.SetActive(false);
					_defendingDistrict.gameObject.SetActive(false);
				}
				_topText.gameObject.SetActive(false);
				break;
			}
		}
	}
}
