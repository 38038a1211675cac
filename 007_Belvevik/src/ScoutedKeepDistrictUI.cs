/*
 * Variant of the district panel for the keep. It overrides resource filling to show the keep title
 * and all five resource amounts in separate labels, and leaves wall and commander handling to the
 * base Populate.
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

public class ScoutedKeepDistrictUI : ScoutedDistrictUI
{
    [SerializeField]
    private UILabel _silverQty;


    [SerializeField]
    private UILabel _timberQTY, _stoneQTY, _oreQTY, _foodQTY;

    protected override void PopulateResources(ScoutedResources resources)
    {
        _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_keep");

        // A null resources object shows zeros here, unlike the base panel's none text.
        _silverQty.text = L10NUtils.LocalizeNumber(resources != null ? resources.Silver : 0);
        _foodQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Food : 0);
        _oreQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Ore : 0);
        _stoneQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Stone : 0);
        _timberQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Timber : 0);
    }
}
