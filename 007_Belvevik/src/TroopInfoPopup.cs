/*
 * Info popup for one troop type. SetData takes the unit spec and whether the troop is unlocked. It
 * fills in the name, description, commander level requirement and battle stats, and works out
 * which troop types this one is strong and weak against. Locked troops get grey labels, a lock
 * image and a grayscale picture through IsImageGrayScale. The image path is built in SetData, so
 * GetTexturePath only has a value after SetData has run.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using UnityEngine;

public class TroopInfoPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField] private UILabel _troopType;
    [SerializeField] private UILabel _troopName;
    [SerializeField] private UILabel _troopText;
    [SerializeField] private UILabel _attack;
    [SerializeField] private UILabel _armour;
    [SerializeField] private UILabel _speed;
    [SerializeField] private UILabel _carry;
    [SerializeField] private UILabel _size;
    [SerializeField] private UILabel _good;
    [SerializeField] private UILabel _poor;
    [SerializeField] private GameObject _lockImage;

    private bool _troopUnlocked;

    private string _imagePath;

    /// <summary>
    /// Maps a weight type to its localized troop type name; unmapped values give "-".
    /// </summary>
    private string GetLocaText(WeightType type)
    {
        string s = string.Empty;

        switch (type)
        {
            case WeightType.INF:
                s = L10NUtils.Localize("troop_type_inf");
                break;
            case WeightType.CAV:
                s = L10NUtils.Localize("troop_type_cavalry");
                break;
            case WeightType.RNG:
                s = L10NUtils.Localize("troop_type_range");
                break;
            case WeightType.MON:
                s = L10NUtils.Localize("troop_type_monster");
                break;
            case WeightType.HUN:
                s = L10NUtils.Localize("troop_type_monster_hunter");
                break;
            default:
                s = "-";
                break;
        }

        return s;
    }

    public void SetData(params object[] args)
    {
        // Expects args[1] as the UnitSpec and args[2] as the unlocked flag; args[0] is not read.
        UnitSpec troop = (UnitSpec) args[1];
        _troopUnlocked = (bool)args[2];

        _imagePath = "troopImages/troop_fullsize_" + troop.Id;

        //Set the default color for all labels
        var children = gameObject.GetComponentsInChildren<UILabel>(true);
        foreach (var label in children)
        {
            label.color = Utilities.KOTR_Grey_Color;
        }

        //Set the unlocked color labels
        _troopName.color = Color.white;
        _troopText.color = Color.white;
        _attack.color = Color.white;
        _armour.color = Color.white;
        _speed.color = Color.white;
        _carry.color = Color.white;
        _size.color = Color.white;
        _good.color = Color.white;
        _poor.color = Color.white;

        _lockImage.SetActive(!_troopUnlocked);

        // The commander service is looked up on every call rather than cached.
        CommanderService srv = KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>();
        CommanderLevel level = srv.GetRequiredLevelToCommandTroop(troop.Id);

        // Shows level 0 when the service finds no required commander level.
        _troopType.text =  string.Format(L10NUtils.Localize("unit_commander_level_req"), level != null ? level.Id : 0).ToUpperDigit();
        _troopName.text = L10NUtils.Localize("unit_TRINITY_UNIT_" + troop.Id);
        _troopText.text = L10NUtils.Localize("unit_TRINITY_UNIT_" + troop.Id + "_desc");
        // Attack, armour and carry come from BattleStats cast to AttackStats and are
        // number-localized; size is the unit's ArmyPoints.
        _attack.text = L10NUtils.LocalizeNumber(((AttackStats) troop.BattleStats).Attack);
        _armour.text = L10NUtils.LocalizeNumber(((AttackStats) troop.BattleStats).Armour);
        // Speed is shown as the rounded travel speed out of 100, without number localization.
        _speed.text = string.Empty + ((AttackStats) troop.BattleStats).RoundedTravelSpeed + " / 100";
        _carry.text = L10NUtils.LocalizeNumber(((AttackStats) troop.BattleStats).Carry);
        _size.text = L10NUtils.LocalizeNumber(troop.ArmyPoints);

        List<Weighting> weightings = new List<Weighting>();

        // Troop types not listed below leave the good and poor labels as they were.
        switch (troop.Type)
        {
            case "inf":
            case "range":
            case "cavalry":
                weightings.Add(new Weighting(troop.InfantryWeighting, WeightType.INF));
                weightings.Add(new Weighting(troop.RangeWeighting, WeightType.RNG));
                weightings.Add(new Weighting(troop.CavalryWeighting, WeightType.CAV));
                weightings.Add(new Weighting(troop.MonsterWeighting, WeightType.MON));

                // The ascending sort sets the order in which types are listed. List.Sort is not
                // stable, so equal weights may come out in either order.
                weightings.Sort((x, y) => x.weight.CompareTo(y.weight));

                // Combat counts as even when every weight is 0 or 1. In that case the good label
                // gets the generic text and the poor label shows "-".
                bool isEvenCombat = true;
                foreach (var currentWieght in weightings)
                {
                    if (currentWieght.weight != 1 && currentWieght.weight != 0)
                    {
                        isEvenCombat = false;
                        break;
                    }
                }

                string goodText = string.Empty;
                string badText = string.Empty;

                if (isEvenCombat)
                {
                    goodText = L10NUtils.Localize("troop_type_good_bad");
                    badText = "-";
                }
                else
                {
                    foreach (var currentWieght in weightings)
                    {
                        // Weights above 1 go to the good list and a weight of exactly 1 goes to
                        // the poor list, except for monsters; 0 or below is skipped. Example:
                        // infantry 1, range 2, cavalry 0, monster 3 sorts to cavalry, infantry,
                        // range, monster. That gives good "range, monster" and poor "infantry".
                        if (currentWieght.weight > 0)
                        {
                            if (currentWieght.weight > 1)
                            {
                                bool addComma = goodText.Length > 0;
                                goodText = string.Concat(goodText, addComma ? ", " : string.Empty, GetLocaText(currentWieght.type));
                            }
                            else if (currentWieght.type != WeightType.MON)
                            {
                                bool addComma = badText.Length > 0;
                                badText = string.Concat(badText, addComma ? ", " : string.Empty, GetLocaText(currentWieght.type));
                            }
                        }
                    }
                }

                // If no type qualified, the labels fall back to the generic text and "-", as in
                // the even case.
                if (string.IsNullOrEmpty(goodText))
                {
                    goodText = L10NUtils.Localize("troop_type_good_bad");
                }

                if (string.IsNullOrEmpty(badText))
                {
                    badText = "-";
                }

                _good.text = goodText;
                _poor.text = badText;
                break;
            case "monster": //everyone is good against monsters, only monster hunter has negative against monster
                _good.text = string.Concat(L10NUtils.Localize("troop_type_inf"), ", ", L10NUtils.Localize("troop_type_range"),", ", L10NUtils.Localize("troop_type_cavalry"));
                _poor.text = L10NUtils.Localize("troop_type_monster_hunter");
                break;
            case "monster_hunter": //Monster hunter is positive against monster
                _good.text = L10NUtils.Localize("troop_type_monster");
                _poor.text = "-";
                break;
            case "wagon":
                _good.text = "-";
                _poor.text = "-";
                break;
        }
    }

    public bool IsImageGrayScale()
    {
        return !_troopUnlocked;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public bool ShowImage()
    {
        return true;
    }

    public bool ShowGlow()
    {
        return false;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public float GetBgHeight()
    {
        return 0;
    }

    /// <summary>
    /// One weight value paired with the troop type it applies to, used by SetData for sorting and
    /// labelling.
    /// </summary>
    private class Weighting
    {
        public int weight;
        public WeightType type;

        public Weighting(int weight, WeightType type)
        {
            this.weight = weight;
            this.type = type;
        }
    }

    private enum WeightType
    {
        INF,
        RNG,
        CAV,
        MON,
        HUN
    }
}
