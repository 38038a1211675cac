/*
 * Shows a map commander's details in a panel: name, army size, level, thumbnail, sigil and the
 * share of each troop type. It also plays the panel's reveal and hide animations. Reveal stores
 * the wish to show in _shouldShow, and SetData stores the commander in _data. Because they share
 * this state, a Reveal(true) that comes before any data plays nothing, and the reveal animation
 * starts later when SetData supplies non-null data. Every animation choice is also gated on the
 * public IsOpen flag, so a reveal plays only while closed and a hide only while open.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class DistrictAttackInfo : MonoBehaviour
{
	#region Members
    [SerializeField]
    private GameObject			_foregroundHolder;
    [SerializeField]
    private GameObject			_backgroundHolder;
	[SerializeField]
	private UISprite			_mainBackground;
	[SerializeField]
	private UISprite			_arrow;
	[SerializeField]
	private UILabel 			_commanderName;
	[SerializeField]
    private UILabel 			_armySize;
	[SerializeField]
	private GameObject 			_levelHolder;
    [SerializeField]
	private UILabel 			_levelLabel;
    [SerializeField]
	private UISprite			_commanderImage;
	[SerializeField]
	private SigilSpriteController 	_sigil;
	[SerializeField]
	private GameObject			_infantryIcon;
	[SerializeField]
	private UILabel				_infantryPercentage;
	[SerializeField]
	private GameObject			_rangedIcon;
	[SerializeField]
	private UILabel				_rangedPercentage;
	[SerializeField]
	private GameObject			_cavalryIcon;
	[SerializeField]
	private UILabel				_cavalryPercentage;
	[SerializeField]
	private GameObject			_monsterIcon;
	[SerializeField]
	private UILabel				_monsterPercentage;
	[SerializeField]
	private Animation 			_animation;
    private bool				_shouldShow = false;
	private CommanderMapData	_data = null;
	private UIAtlas				_commanderAtlas;

    public bool IsOpen = false;
	#endregion

	#region Unity Methods

	void Awake()
	{		
		// Loads the commander HUD atlas from the asset bundle once and gives it to the thumbnail
		// sprite, so the sprite names set later by SetCommanderSprite resolve against it. If the
		// loaded asset is not a GameObject, the "as" cast yields null and GetComponent throws.
		_commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_hud_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>(); 
		_commanderImage.atlas = _commanderAtlas;
		
		Color c = Utilities.KOTR_Red_Color;
		_mainBackground.color = _arrow.color = c;
		
		// Starts with no data and no pending reveal, so nothing animates until both Reveal(true)
		// and SetData(non-null) have happened.
		_shouldShow = false;
		_data = null;
	}
	#endregion

    #region Animations

    /// <summary>
    /// Virtual so a subclass can use other clip names; Reveal and SetData both pick clips through
    /// these two properties.
    /// </summary>
    protected virtual string RevealAnimationName
    {
        get { return "AttackDistrictRevealAnimation"; }
    }

    protected virtual string HideAnimationName
    {
        get { return "DistrictAttackHideAnimation"; }
    }

    /// <summary>
    /// With a null _animation nothing is recorded, not even _shouldShow. Reveal(false) only plays
    /// the hide clip when IsOpen is true, and Reveal(true) needs both data and a closed panel.
    /// </summary>
    public void Reveal(bool forward)
    {
        if (_animation != null)
        {
            _shouldShow = forward;

            if ((_data != null && forward && !IsOpen) || (!forward && IsOpen))
                _animation.Play(forward ? RevealAnimationName : HideAnimationName);
        }
    }

    #endregion

    #region Public Members

    public void SetData(CommanderMapData data)
    {
		_data = data;
		
		if (data != null)
		{
			// Finishes a reveal that an earlier Reveal(true) asked for while no data was set.
			if (_shouldShow && !IsOpen)
				_animation.Play(RevealAnimationName);


			CommanderInfoModel commander = data.Commander;
			// The key is built from the commander id, so id 12 looks up "commander_name_CMD_12";
			// the thumbnail below uses the same id as "hud_commander_thumb_12".
			_commanderName.text = ("commander_name_CMD_" + commander.CommanderId).Localize().ToUpperDigit();
			
            _armySize.gameObject.SetActive(true);
			// The localized text is used as a composite format string, with ArmySize as its only
			// argument.
			_armySize.text = string.Format("scouting_army_size".Localize(), data.Commander.ArmySize);
			
            _levelHolder.SetActive(true);
			_levelLabel.text = data.Commander.Level.LocalizeNumber();
			
			SetCommanderSprite("hud_commander_thumb_" + commander.CommanderId);

			_sigil.gameObject.SetActive(true);
			_sigil.SetupSigilOwner(data.Commander.UserId, data.Kingdom.Name, true);

			// Each of the four troop types follows the same rule: a positive share shows its icon
			// and a "%" text, e.g. Infantry 40 gives "40%" in localized digits, while zero or a
			// negative value hides the icon and shows "-".
			if (commander.Breakdown.Infantry > 0)
			{
				_infantryIcon.SetActive(true);
				_infantryPercentage.text = commander.Breakdown.Infantry.LocalizeNumber() + "%";
			}
			else
			{
				_infantryIcon.SetActive(false);
				_infantryPercentage.text = "-";
			}
			
			if (commander.Breakdown.Ranged > 0)
			{
				_rangedIcon.SetActive(true);
				_rangedPercentage.text = commander.Breakdown.Ranged.LocalizeNumber() + "%";
			}
			else
			{
				_rangedIcon.SetActive(false);
				_rangedPercentage.text = "-";
			}
			
			if (commander.Breakdown.Cavalry > 0)
			{
				_cavalryIcon.SetActive(true);
				_cavalryPercentage.text = commander.Breakdown.Cavalry.LocalizeNumber() + "%";
			}
			else
			{
				_cavalryIcon.SetActive(false);
				_cavalryPercentage.text = "-";
			}
			
			if (commander.Breakdown.Monster > 0)
			{
				_monsterIcon.SetActive(true);
				_monsterPercentage.text = commander.Breakdown.Monster.LocalizeNumber() + "%";
			}
			else
			{
				_monsterIcon.SetActive(false);
				_monsterPercentage.text = "-";
			}
		}
		else
		{
			// The null-data branch puts the panel into its blank state, and only plays the hide
			// clip if the panel is currently open.
			if (IsOpen)
				_animation.Play(HideAnimationName);

			_sigil.gameObject.SetActive(false);
			
			_levelHolder.SetActive(false);
			
			_commanderName.text = "no_commander".Localize();
			
			SetCommanderSprite("commander_blank");
			
			_infantryIcon.SetActive(false);
			_rangedIcon.SetActive(false);
			_cavalryIcon.SetActive(false);
			_monsterIcon.SetActive(false);
            _armySize.gameObject.SetActive(false);
			_infantryPercentage.text = _monsterPercentage.text = _cavalryPercentage.text = _rangedPercentage.text = "-";
		}		
    }
	
	/// <summary>
	/// Deactivates both holders at once with no animation, and leaves _shouldShow, _data and IsOpen
	/// unchanged.
	/// </summary>
	public void HideImmediate()
	{
		_foregroundHolder.SetActive(false);
		_backgroundHolder.SetActive(false);
	}

	/// <summary>
	/// After the sprite is swapped, every call (real or blank thumbnail) sets the image to a
	/// vertical, inverted fill at 0.93, so only 93% of its height is drawn.
	/// </summary>
	private void SetCommanderSprite(string spriteName)
	{
		Utilities.ChangeSprite(_commanderImage, spriteName);

		_commanderImage.type = UISprite.Type.Filled;
		_commanderImage.fillDirection = UISprite.FillDirection.Vertical;
		_commanderImage.invert = true;
		_commanderImage.fillAmount = .93f;
	}
	#endregion
}
