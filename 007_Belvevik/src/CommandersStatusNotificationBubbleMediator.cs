using Belvevik.Kotr.Model;using Belvevik.Kotr.View.Mediators;
public class CommandersStatusNotificationBubbleMediator : BaseMediator
{
    private CommandersStatusNotificationBubble _ui;

    public CommandersStatusNotificationBubbleMediator(CommandersStatusNotificationBubble ui)
 
    {

        _ui = ui;
        RegisterEvents();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

    /// <summary>
    /// Refreshes the UI on demand.
    /// </summary>
    public void UpdateUI()
    {
        PeriodicUpdate();

    }

    /// <summary>
    /// Counts the injured, idle commanders in the roster that are not healing yet.
    /// </summary>
    public override void PeriodicUpdate()
    {
        int availableCommanders = 0;

        var commanderRoster = CommanderService.GetCommanderRoster();
        
        // Only the first six roster slots are counted; a roster shorter than six is bounded by its
        // Count.
        for (int i = 0; i < 6 && i < commanderRoster.Count; i++)
        {
            // A CommanderId of zero or less marks an empty slot and is skipped before any lookup.
            if (commanderRoster[i].CommanderId > 0)
            {
                var commander = CommanderService.GetCommander(commanderRoster[i].CommanderId);

                if (commander.Commander.IsInjured && !commander.Commander.IsHealing)
                {
                    // LOOT_IDLE commanders count alongside IDLE ones; any other state is
                    // excluded even when injured.
                    if (commander.Commander.State == CommanderState.IDLE || commander.Commander.State == CommanderState.LOOT_IDLE)
                    {
                        availableCommanders++;
                    }
                }
            }
        }

        // Pushes the count to the bubble every tick, including zero.
        _ui.SetData(availableCommanders);
    }
}
