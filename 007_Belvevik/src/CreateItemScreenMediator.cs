/*
 * Mediator for the create-item screen. It listens for blacksmith level-up notifications and stores
 * the old level, the new level and the item set ids for the new level in LevelUpData for the
 * screen to read. HasData marks that such an update is waiting. The constructor subscribes through
 * RegisterEvents, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;

public class CreateItemScreenMediator : BaseMediator
{
    CreateItemScreen _ui;

    public class BlacksmithLevelUpData
    {
        public int OldLevel;
        public int NewLevel;
        public bool HasData;
        public List<int> NextItemSetIdList = new List<int>();

        /// <summary>
        /// Returns every field to its empty state, emptying the existing list in place rather than
        /// replacing it.
        /// </summary>
        public void Reset()
        {
            OldLevel = 0;
            NewLevel = 0;
            NextItemSetIdList.Clear();
            HasData = false;
        }
    }

    public BlacksmithLevelUpData LevelUpData;


    public CreateItemScreenMediator(CreateItemScreen ui)
    {
        _ui = ui;
        LevelUpData = new BlacksmithLevelUpData();
        RegisterEvents();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        CraftingEvents.BlacksmithOnLevelUp += OnBlacksmithLevelUp;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        CraftingEvents.BlacksmithOnLevelUp -= OnBlacksmithLevelUp;
    }

    public void OnBlacksmithLevelUp(Notification note)
    {
        // Notifications missing either level are still acknowledged, but LevelUpData is left
        // untouched.
        if (!note.ContainsAttributes("new_level", "old_level"))
        {
            Logger.LogUi(LogLevel.ERROR, string.Format("OnBlacksmithLevelUp does not have required attributes (new_level, old_level) so auto ack"));
            SettlementService.AcknowledgeNotification(note.Uuid);
            return;
        }
        SettlementService.AcknowledgeNotification(note.Uuid);
        LevelUpData.OldLevel = CraftingService.GetBlackSmithLevel();
        LevelUpData.NewLevel = LevelUpData.OldLevel;
        int.TryParse(note.Attributes["old_level"], out LevelUpData.OldLevel);
        // The item set list is replaced only when new_level parses; HasData is set either way.
        if (int.TryParse(note.Attributes["new_level"], out LevelUpData.NewLevel))
        {
            LevelUpData.NextItemSetIdList = new List<int>(CraftingService.GetItemSetsForLevel(LevelUpData.NewLevel));            
        }
        LevelUpData.HasData = true;

    }
}
