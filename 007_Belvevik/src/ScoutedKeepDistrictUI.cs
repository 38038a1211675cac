using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility.GhettoBuild;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Battle;
using Belvevik.Kotr.Model.Livestock;
using Belvevik.Kotr.Model.Technologies;
using Belvevik.Kotr.Ui;
using Belvevik.Kotr.View;
using Belvevik.Shared.Asset;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller.Network.Event;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Api.Action;
using Logger = Belvevik.Lumberjack.Logger;
using MedalModel = Belvevik.Kotr.Medal;
using AttackDatum = MedalCongratulationsView.AttackDatum;
using Medal = Belvevik.Kotr.Medal;

/// <summary>
/// The keep lists every resource on its own label. Unlike the base class, null resources show as 0
/// here.
/// </summary>
public class ScoutedKeepDistrictUI : ScoutedDistrictUI
{
    [SerializeField]
    private UILabel _silverQty;


    [SerializeField]
    private UILabel _timberQTY, _stoneQTY, _oreQTY, _foodQTY;

    protected override void PopulateResources(ScoutedResources resources)
    {
        _districtNameAndQTY.text = L10NUtils.Localize("defenses_distict_keep");

        _silverQty.text = L10NUtils.LocalizeNumber(resources != null ? resources.Silver : 0);
        _foodQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Food : 0);
        _oreQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Ore : 0);
        _stoneQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Stone : 0);
        _timberQTY.text = L10NUtils.LocalizeNumber(resources != null ? resources.Timber : 0);
    }
}
