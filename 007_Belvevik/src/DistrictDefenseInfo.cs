/*
 * Drives the defense panel for one district. Awake loads the commander HUD atlas and gives it to
 * the portrait sprite. SetDistrict tints the panel with the resource's color. SetData fills the
 * commander, attack, health and wall labels from a DistrictDefenseData. Reveal plays the reveal or
 * hide clip named by two virtual properties, which subclasses can override to play other clips,
 * while HideImmediate turns off both holders without animating.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class DistrictDefenseInfo : MonoBehaviour
{
    [SerializeField] private GameObject _foregroundHolder;
    [SerializeField] private GameObject _backgroundHolder;
    [SerializeField] private UISprite _mainBackground;
    [SerializeField] private UISprite _arrow;
    [SerializeField] private UILabel _commanderName;
    [SerializeField] private UILabel _attack;
    [SerializeField] private UILabel _defense;
    [SerializeField] private GameObject _levelHolder;
    [SerializeField] private UILabel _levelLabel;
    [SerializeField] private UISprite _commanderImage;
    [SerializeField] private UILabel _wallsLevel;
    [SerializeField] private UISprite _wallsIcon;

    [SerializeField] private Animation _animation;

    private ResourceTypes _resourceType;
    private UIAtlas _commanderAtlas;

    public bool IsOpen;

    /// <summary>
    /// Input to SetData: a null Commander selects the no-commander layout, and WallHealth is part
    /// of the health figure in both layouts.
    /// </summary>
    public class DistrictDefenseData
    {
        public CommanderData Commander;
        public int WallLevel;
        public int WallHealth;
    }

    private void Awake()
    {
        // The loaded asset must be a GameObject carrying a UIAtlas, since the result is cast with
        // as and then used directly.
        _commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_hud_atlas", typeof (UIAtlas)) as GameObject).GetComponent<UIAtlas>(); 
        _commanderImage.atlas = _commanderAtlas;
    }

    virtual protected string RevealAnimationName
    {
        get
        {
            return "DefenseDistrictRevealAnimation";
        }
    }

    virtual protected string HideAnimationName
    {
        get
        {
            return "DistrictDefenseHideAnimation";
        }
    }

    public void Reveal(bool forward)
    {
        if (_animation != null)
        {
            // With forward true the reveal clip plays, and with false the hide clip plays; if no
            // Animation is assigned the call does nothing.
            _animation.Play(forward ? RevealAnimationName : HideAnimationName);
        }
    }

    public void SetDistrict(ResourceTypes type)
    {
        _resourceType = type;
        Color c = Utilities.GetResourceColor(_resourceType);

        // The chained assignment gives the walls icon, background and arrow the same color.
        _wallsIcon.color = _mainBackground.color = _arrow.color = c;
    }

    public void SetData(DistrictDefenseData districtData)
    {
        if (districtData.Commander != null) // Commander Assigned
        {
            CommanderData commander = districtData.Commander;
            _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commander.Id).ToUpperDigit();
            _levelHolder.SetActive(true);
            _levelLabel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
            SetCommanderSprite("hud_commander_thumb_" + commander.Id);
            _attack.text = string.Format(L10NUtils.Localize("def_attack"), L10NUtils.LocalizeNumber(commander.CommanderStats.TotalAttack));
            // Shown health is armour plus wall health; for example, armour 120 and wall health 300
            // display as 420.
            int totalHealth = commander.CommanderStats.TotalArmour + districtData.WallHealth;
            _defense.text = string.Format(L10NUtils.Localize("def_health"), L10NUtils.LocalizeNumber(totalHealth));
        }
        else // No Commander
        {
            _levelHolder.SetActive(false);
            _commanderName.text = L10NUtils.Localize("no_commander");
            SetCommanderSprite("commander_blank");
            // With no commander, attack is a plain 0 passed straight to the format string instead
            // of going through LocalizeNumber.
            _attack.text = string.Format(L10NUtils.Localize("def_attack"), 0);
            _defense.text = string.Format(L10NUtils.Localize("def_health"), L10NUtils.LocalizeNumber(districtData.WallHealth));
        }

        // The walls icon is switched on in both branches, even when WallLevel is 0.
        _wallsIcon.gameObject.SetActive(true);
        _wallsLevel.text = L10NUtils.LocalizeNumber(districtData.WallLevel);
    }

    public void HideImmediate()
    {
        _foregroundHolder.SetActive(false);
        _backgroundHolder.SetActive(false);
    }

    /// <summary>
    /// Swaps the portrait sprite and sets it to an inverted vertical fill at 0.93, so only 93% of
    /// its height is drawn.
    /// </summary>
    void SetCommanderSprite(string spriteName)
    {
        Utilities.ChangeSprite(_commanderImage, spriteName);
        _commanderImage.type = UISprite.Type.Filled;
        _commanderImage.fillDirection = UISprite.FillDirection.Vertical;
        _commanderImage.invert = true;
        _commanderImage.fillAmount = 0.93f;
    }
}
