using UnityEngine;
using Belvevik.Shared.Utility;

/// <summary>
/// class showing player level on the world view.
/// </summary>
public class PlayerLevelWidget : MonoBehaviour
{
	[SerializeField]
	private DigitWidgetContainerBounds _bounds;
	[SerializeField]
	private UISprite _circle;
	[SerializeField]
	private UILabel _levelLabel;
	[SerializeField]
	private SigilSpriteController _sigil;
	[SerializeField]
	private TweenGroup _alphaGroup;
	[SerializeField]
	private Rect _showLevelRect;
	[SerializeField]
	private Rect _onlySigilRect;
	
	private static readonly string SPRITENAME_BLUE = "pip_20px-blue";
	private static readonly string SPRITENAME_GREY = "pip_20px-grey";
	
	public int PlayerLevel
	{
		// A level of zero or below shows an empty label instead of a number.
		set{_levelLabel.text = value <= 0 ? string.Empty : Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(value); }
	}
	
	public string SigilUserId
	{
		get {return _sigil.UserId;}
	}
	
	/// <summary>
	/// how the player widget should be when showing sigil.
	/// it means, the widget shows level together with the sigil or shows only the sigil 
	/// with the bounds set accordingly.
	/// </summary>
	public bool UseLevel
	{
		// Whether the circle is shown is the state itself, so the getter needs no separate field.
		get{return _circle.gameObject.activeSelf;}
		set
		{
			_circle.gameObject.SetActive(value);
			// The bounds are switched along with the circle so the container lays out the smaller
			// sigil-only size.
			_bounds.Extents = value ? _showLevelRect : _onlySigilRect;
		}
	}
	
	public void SetData(int level, string userId, bool canAttack = true)
	{
		// A grey pip marks a player who cannot be attacked.
		Utilities.ChangeSprite(_circle, canAttack ? SPRITENAME_BLUE : SPRITENAME_GREY);
		PlayerLevel = level;
		_sigil.SetupSigilOwner(userId, string.Empty);
	}
	
	public void Show()
	{
		// Turn levels on - show for all
		if(!Mathf.Approximately(_sigil.Sprite.alpha, 1.0f))
		{
			_alphaGroup.Play(true);
		}
	}
	
	public void Hide()
	{
		// Alpha is set to 0 at once so the sigil disappears even before the fade-out tween starts.
		_sigil.Sprite.alpha = 0.0f;
		_alphaGroup.Play(false);
	}
}
