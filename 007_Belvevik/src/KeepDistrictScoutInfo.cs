/*
 * Keep version of the scout panel. It plays its own reveal clip but keeps the base hide clip. It
 * also fills four extra labels with the ore, food, stone and timber stocks, formatted in
 * thousands.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Kotr.Model;

public class KeepDistrictScoutInfo : DistrictScoutInfo
{

    [SerializeField] private UILabel _keepOre;
    [SerializeField] private UILabel _keepFood;
    [SerializeField] private UILabel _keepStone;
    [SerializeField] private UILabel _keepTimber;

    override protected string RevealAnimationName
    {
        get
        {
            return "KeepDistrictRevealAnimation";
        }
    }

    override protected void SetResources(ScoutedResources resources)
    {
        // The base call runs first, so the single resource label is still set from the stored type
        // before the keep labels are filled.
        base.SetResources(resources);

        _keepOre.text = L10NUtils.LocalizeNumberToThousands(resources.Ore);
        _keepFood.text = L10NUtils.LocalizeNumberToThousands(resources.Food);
        _keepStone.text = L10NUtils.LocalizeNumberToThousands(resources.Stone);
        _keepTimber.text = L10NUtils.LocalizeNumberToThousands(resources.Timber);
    }
}
