/*
 * Wraps a leaderboard row button. Choosing its type swaps the normal, hover and pressed sprites
 * between a beige view-on-map set and a blue view-members set. The label, the click listener and
 * the required ProvinceMapButton are exposed to the row that owns it.
 */
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using UnityEngine;

/// <summary>
/// RequireComponent ensures that GetComponent in Awake finds a ProvinceMapButton.
/// </summary>
[RequireComponent(typeof(ProvinceMapButton))]
public class LeaderboardButtonWidget : MonoBehaviour
{
	public enum ButtonType
	{
        VIEW_ON_MAP, VIEW_MEMBERS
	}

    private static readonly string VIEW_ON_MAP_NORMAL	= "button_30px_beige_normal";
    private static readonly string VIEW_ON_MAP_HOVER	= "button_30px_beige_hover";
    private static readonly string VIEW_ON_MAP_PRESSED	= "button_30px_beige_pressed";
    private static readonly string VIEW_MEMBERS_NORMAL  = "button_30px_blue_normal";
    private static readonly string VIEW_MEMBERS_HOVER   = "button_30px_blue_hover";
    private static readonly string VIEW_MEMBERS_PRESSED = "button_30px_blue_pressed";

	[SerializeField]
	private UIImageButton _button;

	[SerializeField]
	private UIEventListener _buttonListener;

	[SerializeField]
	private UILabel _label;
	
	private ProvinceMapButton _provinceMapButton;

    void Awake()
    {
		_provinceMapButton = GetComponent<ProvinceMapButton>();
    }

	private ButtonType _type;
	public ButtonType Button
	{
		get
		{
            return _type;
		}
		// The stored type and the sprite names change together, so the button's look always
		// matches Button.
		set
		{
            _type = value;
			if (_type == ButtonType.VIEW_MEMBERS)
            {
                _button.normalSprite = VIEW_MEMBERS_NORMAL;
                _button.hoverSprite  = VIEW_MEMBERS_HOVER;
                _button.pressedSprite = VIEW_MEMBERS_PRESSED;
            }
            else if (_type == ButtonType.VIEW_ON_MAP)
            {
                _button.normalSprite = VIEW_ON_MAP_NORMAL;
                _button.hoverSprite  = VIEW_ON_MAP_HOVER;
                _button.pressedSprite = VIEW_ON_MAP_PRESSED;
			}
		}
	}	
	
	public string Label
	{
		set
		{
			_label.text = value;
		}
	}

	public UIEventListener GetEventListener()
	{
		return _buttonListener;
	}

	/// <summary>
	/// Null until Awake has run.
	/// </summary>
	public ProvinceMapButton ProvinceMapButton
    {
        get { return _provinceMapButton; }
    }
}
