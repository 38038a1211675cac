/*
 * Drives a scouting-report panel for one enemy district. Awake loads the commander HUD atlas for
 * the portrait. SetDistrict stores the district's resource type, tints the panel and picks the
 * resource icon. It has to run before SetData, because SetData ends in SetResources, which reads
 * that stored type to choose which stock to show. SetData fills the commander, army and wall
 * details, or blanks them when no commander is present, and Reveal and Reset use IsOpen to decide
 * whether a clip may play.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using UnityEngine;


public class DistrictScoutInfo : MonoBehaviour
{
    [SerializeField] private GameObject _foregroundHolder;
    [SerializeField] private GameObject _backgroundHolder;
    [SerializeField] private UISprite _mainBackground;
    [SerializeField] private UISprite _arrow;
    [SerializeField] private UILabel _commanderName;
    [SerializeField] private UILabel _armySize;
    [SerializeField] private GameObject _levelHolder;
    [SerializeField] private UILabel _levelLabel;
    [SerializeField] private UISprite _commanderImage;
    [SerializeField] private GameObject _infantryIcon;
    [SerializeField] private UILabel _infantryPercentage;
    [SerializeField] private GameObject _rangedIcon;
    [SerializeField] private UILabel _rangedPercentage;
    [SerializeField] private GameObject _cavalryIcon;
    [SerializeField] private UILabel _cavalryPercentage;
    [SerializeField] private GameObject _monsterIcon;
    [SerializeField] private UILabel _monsterPercentage;
    [SerializeField] private UILabel _wallsLevel;
    [SerializeField] private UISprite _wallsIcon;
    [SerializeField] private UILabel _resourceCount;
    [SerializeField] private UISprite _resourceIcon;
    [SerializeField] private GameObject _healingIcon;
    [SerializeField] private GameObject _onStreakIcon;

    [SerializeField] private Animation _animation;

    private ResourceTypes _resourceType;
    private UIAtlas _commanderAtlas;

    /// <summary>
    /// Reveal reads this to skip a clip that would leave the panel in the state it is already in;
    /// Reset clears it.
    /// </summary>
    public bool IsOpen;

    void Awake()
    {
        _commanderAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/commander_hud_atlas", typeof (UIAtlas)) as GameObject).GetComponent<UIAtlas>(); 
        _commanderImage.atlas = _commanderAtlas;
    }

    virtual protected string RevealAnimationName
    {
        get
        {
            return "OuterDistrictRevealAnimation";
        }
    }

    virtual protected string HideAnimationName
    {
        get
        {
            return "DistrictScoutHideAnimation";
        }
    }

    /// <summary>
    /// Rewinds the animation to its start and marks the panel closed, so the next Reveal(true)
    /// plays its clip.
    /// </summary>
    public void Reset()
    {
        IsOpen = false;
        _animation.Rewind();
    }

    public void Reveal(bool forward)
    {
        if (_animation != null)
        {
            // Because && binds tighter than ||, this means (forward && !IsOpen) || (!forward &&
            // IsOpen): a clip plays only when forward differs from IsOpen. For example,
            // Reveal(true) while IsOpen is already true does nothing.
            if (forward && !IsOpen || !forward && IsOpen)
            {
                _animation.Play(forward ? RevealAnimationName : HideAnimationName);
            }
        }
    }

    public void SetDistrict(ResourceTypes type)
    {

        _resourceType = type;
        Color c = Utilities.GetResourceColor(_resourceType);
        // The icon name comes from the lower-cased enum name; for example, ResourceTypes.ORE gives
        // icon_18px_ore.
        Utilities.ChangeSprite(_resourceIcon, "icon_18px_" + _resourceType.ToString().ToLower());

        _wallsIcon.color = _mainBackground.color = _arrow.color = c;
    }

    public void SetData(ScoutedDistrict districtData)
    {
        if (districtData.Commander != null) // Commander Assigned
        {
            ScoutedCommander commander = districtData.Commander;
            // The healing icon follows the commander's flag, but the streak icon is only changed
            // in the no-commander branch, so here it keeps its previous state.
            _healingIcon.SetActive(commander.IsHealing);
            _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commander.Id).ToUpperDigit();
            _armySize.gameObject.SetActive(true);
            // Army size is passed to the format string as it is, without LocalizeNumber.
            _armySize.text = string.Format(L10NUtils.Localize("scouting_army_size"), commander.ArmySize);
            _levelHolder.SetActive(true);
            _levelLabel.text = L10NUtils.LocalizeNumber(commander.Level);
            SetCommanderSprite("hud_commander_thumb_" + commander.Id);

            // Each troop type shows its icon and percentage only when its value is above 0;
            // otherwise the icon is hidden and the label shows a dash. A value of 40 shows as the
            // localized 40 followed by %.
            if (commander.ArmyBreakdown.Infantry > 0)
            {
                _infantryIcon.SetActive(true);
                _infantryPercentage.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Infantry) + "%";
            }
            else
            {
                _infantryIcon.SetActive(false);
                _infantryPercentage.text = "-";
            }

            if (commander.ArmyBreakdown.Ranged > 0)
            {
                _rangedIcon.SetActive(true);
                _rangedPercentage.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Ranged) + "%";
            }
            else
            {
                _rangedIcon.SetActive(false);
                _rangedPercentage.text = "-";
            }

            if (commander.ArmyBreakdown.Cavalry > 0)
            {
                _cavalryIcon.SetActive(true);
                _cavalryPercentage.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Cavalry) + "%";
            }
            else
            {
                _cavalryIcon.SetActive(false);
                _cavalryPercentage.text = "-";
            }

            if (commander.ArmyBreakdown.Monster > 0)
            {
                _monsterIcon.SetActive(true);
                _monsterPercentage.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Monster) + "%";
            }
            else
            {
                _monsterIcon.SetActive(false);
                _monsterPercentage.text = "-";
            }
        }
        else // No Commander
        {
            // In the blank layout every commander-specific element is hidden, and all four
            // percentage labels show a dash.
            _healingIcon.SetActive(false);
            _onStreakIcon.SetActive(false);
            _levelHolder.SetActive(false);
            _commanderName.text = L10NUtils.Localize("no_commander");
            SetCommanderSprite("commander_blank");
            _infantryIcon.SetActive(false);
            _rangedIcon.SetActive(false);
            _cavalryIcon.SetActive(false);
            _monsterIcon.SetActive(false);
            _armySize.gameObject.SetActive(false);
            _infantryPercentage.text = _monsterPercentage.text = _cavalryPercentage.text = _rangedPercentage.text = "-";
        }

        // Unlike the defense panel, the walls label is hidden when WallLevel is 0 or less, though
        // its text is still updated.
        _wallsLevel.gameObject.SetActive(districtData.WallLevel > 0);
        _wallsLevel.text = L10NUtils.LocalizeNumber(districtData.WallLevel);

        // Depends on _resourceType, which SetDistrict sets.
        SetResources(districtData.Resources);
    }

    public void HideImmediate()
    {
        _foregroundHolder.SetActive(false);
        _backgroundHolder.SetActive(false);
    }

    /// <summary>
    /// Shows only the stock that matches the district's stored type; a type with no case in the
    /// switch leaves amount at 0. It is virtual so that the keep panel can fill extra labels after
    /// this one.
    /// </summary>
    virtual protected void SetResources(ScoutedResources resources)
    {
        int amount = 0;

        // The keep case is not listed, so for a keep the base label is left at 0 unless a subclass
        // shows the stocks another way.
        switch (_resourceType)
        {
            case ResourceTypes.FOOD:
                amount = resources.Food;
                break;
            case ResourceTypes.ORE:
                amount = resources.Ore;
                break;
            case ResourceTypes.STONE:
                amount = resources.Stone;
                break;
            case ResourceTypes.TIMBER:
                amount = resources.Timber;
                break;
            case ResourceTypes.SILVER:
                amount = resources.Silver;
                break;
        }

        _resourceCount.text = L10NUtils.LocalizeNumber(amount);
    }

    /// <summary>
    /// Uses the same portrait fill settings as the defense panel: an inverted vertical fill at
    /// 0.93, so 93% of the sprite's height is drawn.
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
