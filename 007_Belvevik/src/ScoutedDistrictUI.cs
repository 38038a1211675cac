/*
 * Fills one scouted-district panel from a ScoutedDistrict: a resource line, the wall level and the
 * commander block. Populate calls the overridable PopulateResources first, then shows either the
 * commander details or the no-commander group. A null district still fills the panel, with no
 * resources, an empty wall level and the no-commander group. The commander sprite uses the atlas
 * given to SetCommanderAtlas, which has to be set before Populate.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using Logger = Belvevik.Lumberjack.Logger;

public class ScoutedDistrictUI : MonoBehaviour
{
    [SerializeField]
    private ResourceTypes _resourceType;

    [SerializeField]
    private GameObject _commanderGroup, _noCommanderGroup;

    [SerializeField]
    protected UILabel _districtNameAndQTY;

    [SerializeField]
    private UILabel _commanderName, _commanderArmyPoints, _commanderLevel;
    [SerializeField]
    private UILabel _commanderInfantry, _commanderRanged, _commanderMounted;
    [SerializeField]
    private UILabel _wallLevelLabel;
    [SerializeField]
    private UISprite _commanderSprite;

    private UIAtlas _commanderAtlas;

    public void SetCommanderAtlas(UIAtlas atlas)
    {
        _commanderAtlas = atlas;
    }

    protected virtual void PopulateResources(ScoutedResources resources)
    {
        int value = 0;
        // Without resources, the quantity reads as the localized none text rather than zero.
        string qtyString = L10NUtils.Localize("none_resources");
        if (_resourceType == ResourceTypes.FOOD)
        {
            if (resources != null)
            {
                value = resources.Food;
                qtyString = L10NUtils.LocalizeNumber(value);                    
            }     
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_food") + ": " + qtyString;
        }
        else if (_resourceType == ResourceTypes.ORE)
        {
            if (resources != null)
            {
                value = resources.Ore;
                qtyString = L10NUtils.LocalizeNumber(value);                    
            }     
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_ore") + ": " + qtyString;
        }
        else if (_resourceType == ResourceTypes.STONE)
        {
            if (resources != null)
            {
                value = resources.Stone;
                qtyString = L10NUtils.LocalizeNumber(value);                    
            }     
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_stone") + ": " + qtyString;
        }
        else if (_resourceType == ResourceTypes.TIMBER)
        {
            if (resources != null)
            {
                value = resources.Timber;                     
                qtyString = L10NUtils.LocalizeNumber(value);                    
            }     
            _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_timber") + ": " + qtyString;
        }

    }

    public void Populate(ScoutedDistrict district)
    {
        PopulateResources(district != null ? district.Resources : null);
        if (district != null)
        {
            _wallLevelLabel.text = L10NUtils.LocalizeNumber(district.WallLevel);

            ScoutedCommander commander = district.Commander;

            // A commander id of zero counts as no commander, the same as a null commander.
            if (commander != null && commander.Id != 0)
            {
                _commanderGroup.SetActive(true);
                _noCommanderGroup.SetActive(false);

                _commanderSprite.atlas = _commanderAtlas;
                // Sprite and name keys are built from the id; for example, id 12 gives sprite
                // commander_65_thumb_12 and name key commander_name_CMD_12.
                Utilities.ChangeSprite(_commanderSprite,
                                        string.Format("commander_65_thumb_{0}",
                                        commander.Id)
                                        );
                _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commander.Id);

                _commanderArmyPoints.text = string.Format(L10NUtils.Localize("army_size"), commander.ArmySize);
                _commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level);
                // Breakdown values are shown as given, with a percent sign appended; the cavalry
                // value fills the mounted label.
                _commanderInfantry.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Infantry) + "%"; 
                _commanderRanged.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Ranged) + "%"; 
                _commanderMounted.text = L10NUtils.LocalizeNumber(commander.ArmyBreakdown.Cavalry) + "%"; 
            }
            else
            {
                _commanderGroup.SetActive(false);
                _noCommanderGroup.SetActive(true);
            }
        }
        else
        {
            // A null district clears the wall level, so no value from a previously shown district
            // remains.
            _wallLevelLabel.text = string.Empty;
            _commanderGroup.SetActive(false);
            _noCommanderGroup.SetActive(true);
        }
    }
}
