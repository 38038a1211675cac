/*
 * Connects the chests tab view to CraftingService. The constructor subscribes to chest-definition
 * status, and OnDestroy unsubscribes and drops the view. Loaded definitions push the chest list to
 * the view; otherwise the view shows its waiting error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Server.Api;
using Belvevik.Kotr.Service;

public class CraftChestsTabMediator : BaseMediator
{
    private CraftChestsTab _ui;

    public CraftChestsTabMediator(CraftChestsTab ui)
    {
        _ui = ui;
        RegisterEvents();
        CraftingService.RegisterChestListener(HandleChestDefinitionStatus);
    }

    private void HandleChestDefinitionStatus(bool chestDefinitionsLoaded)
    {
        if (chestDefinitionsLoaded)
            UpdateItems();
        else
            _ui.NotifyWaitingError();
    }

    public override void OnDestroy()
    {
        _ui = null;
        CraftingService.UnRegisterChestListener(HandleChestDefinitionStatus);
        base.OnDestroy();
    }

    /// <summary>
    /// Updates the Chests lists
    /// Needed when the player gets a chests or open's a chest
    /// </summary>
    public void UpdateItems()
    {
        int userChestsCount = CraftingService.GetUserChestCount();
        List<Chest> allChests = CraftingService.GetAllChests();

        // The third argument is true when the user's chest count equals the total number of
        // chests.
        _ui.SetChestsList(allChests, userChestsCount, userChestsCount == allChests.Count);
    }

    /// <summary>
    /// Opens a Chests
    /// </summary>
    /// <param name="uuid"></param>
    public void OpenChest(string uuid)
    {
        CraftingService.OpenChest(
            uuid, 
            new CallbackContainer<int>(
            new OnSuccess<int>(
                item => 
                    {
                        // _ui is null after OnDestroy, so a reply that arrives later is ignored.
                        if (_ui != null) _ui.ChestOpeningSuccess();
                    }
            ),
            new OnError(
                error => 
                    {
                        if (_ui != null) _ui.ChestOpeningFailed();
                    }
            )
            )
        );
    }

    public void ReSyncToGetLatestChests()
    {
        // Only schedules a sync; this method does not call UpdateItems itself.
        KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().ScheduleSync();
    }
}
