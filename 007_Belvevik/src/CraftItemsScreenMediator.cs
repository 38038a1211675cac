/*
 * Connects the crafting recipe screen to game events and services. It subscribes to model,
 * research and task events on construction and unsubscribes in OnDestroy, and each handler asks
 * the screen to refresh its recipes. GetRecipes fetches a filtered recipe view from
 * CraftingService, orders it with RecipeViewSorter.Compare, and passes the recipes and counts to
 * the screen. Research is started through CraftingService and sped up through SettlementService,
 * with a localized alert when premium currency falls short.
 */
using System;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using static Belvevik.Kotr.Model.QueueData;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Server.Api;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class CraftItemsScreenMediator : BaseMediator
{
    private CraftItemsScreen _ui;

    /// <summary>Initializes a new instance of the <see cref="CraftItemsScreenMediator"/> class.</summary>
    /// <param name="ui">The ui.</param>
    public CraftItemsScreenMediator(CraftItemsScreen ui)
    {
        _ui = ui;
        // The constructor subscribes, so each instance has to reach OnDestroy, or its handlers
        // stay attached to these events.
        RegisterEvents();
    }

    /// <summary>Registers the events.</summary>
    public override void RegisterEvents()
    {
        base.RegisterEvents();

        GameEvents.OnModelUpdated += ModelUpdate;
        CraftingEvents.OnItemResearched += ResearchComplete;
        TaskEvents.OnTaskCollected += ResearchResponse;
        TaskEvents.OnTaskStarted += ResearchResponse;
    }

    /// <summary>
    /// Unregisters the event.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        TaskEvents.OnTaskCollected -= ResearchResponse;
        TaskEvents.OnTaskStarted -= ResearchResponse;
        CraftingEvents.OnItemResearched -= ResearchComplete;
        GameEvents.OnModelUpdated -= ModelUpdate;
    }

    public void GetRecipes(RecipeFilter filter, bool forceModeRefresh)
    {
        RecipeView view = CraftingService.GetRecipeView(filter);
        // The order is researched recipes first, then recipes with any available item level, then
        // set id, slot priority and finally the localized set and item name.
        view.Sort(RecipeViewSorter.Compare);

        _ui.SetData(view.Recipes, view.TotalAvailableRecipes, view.TotalNumRecipies, forceModeRefresh);
    }

    /// <summary>Updates the interval.</summary>
    public override void PeriodicUpdate()
    {
        base.PeriodicUpdate();

        _ui.RefreshRecipes();
    }

    public void CraftItem(int itemId, int itemLevel, int craftingStoneLevel)
    {
    }

    private void ResearchComplete(Belvevik.Kotr.Model.Notification note)
    {
        int equipmentId = 0;
        // The id stays 0 when the attribute is absent, so an absent id and an explicit zero both
        // force a refresh, while any nonzero id skips it.
        if (note.ContainsAttributes("equipment_id"))
        {
            equipmentId = int.Parse(note.Attributes["equipment_id"]);
        }
        if (equipmentId == 0)
        {
            _ui.RefreshRecipes(true);
        }
    }

    private void ModelUpdate()
    {
        _ui.RefreshRecipes();
    }

    private void ResearchResponse(QueueType type)
    {
        // The same handler serves task started and task collected events, and only
        // researcher-queue tasks force a refresh.
        if (type == QueueType.RESEARCHER)
        {
            _ui.RefreshRecipes(true);
        }
    }

    public void DoResearch(Recipe recipe)
    {
        CraftingService.ResearchRecipe(
            recipe.Item.ItemId,
            new CallbackContainer<int>(
                (result) =>
                {
                    _ui.RefreshRecipes();
                },
                (error) =>
                {
                }
            )
        );
    }

    public void SpeedUpResearch(Recipe recipe)
    {
        // An equal balance is enough to proceed: with 50 premium currency and a cost of 50 the
        // speedup is requested, while 49 shows the alert.
        if (SettlementService.GetCurrentResources().PremiumCurrency < recipe.GetSpeedupCost())
        {
            Belvevik.Shared.Utility.Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"),
                L10NUtils.Localize("get_gold_body"), 0);
        }
        else
        {
            SettlementService.SpeedupQueueItem(QueueType.RESEARCHER, recipe.ResearchTask.TaskId);
        }
    }
}
