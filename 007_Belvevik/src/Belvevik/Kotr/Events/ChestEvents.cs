/*
 * Static relay for chest purchase outcomes: OnChestBought carries the order and its definition,
 * and OnChestFailBought carries nothing. Each add accessor removes the handler before adding it,
 * so subscribing the same handler twice leaves one registration. The Trigger methods call whatever
 * handlers are registered, and do nothing when none are.
 */
using Belvevik.Kotr.Model.Items;

namespace Belvevik.Kotr.Events
{
  internal class ChestEvents
  {
    private static ChestEvents.BoughtChestEvent OnChestBoughtDelegate;
    private static ChestEvents.VoidEvent OnChestFailBoughtDelegate;

    public static event ChestEvents.BoughtChestEvent OnChestBought
    {
      add
      {
        // A removal of a handler that is not registered changes nothing, so this step only
        // prevents a duplicate entry.
        ChestEvents.OnChestBoughtDelegate -= value;
        ChestEvents.OnChestBoughtDelegate += value;
      }
      remove
      {
        ChestEvents.OnChestBoughtDelegate -= value;
      }
    }

    public static event ChestEvents.VoidEvent OnChestFailBought
    {
      add
      {
        ChestEvents.OnChestFailBoughtDelegate -= value;
        ChestEvents.OnChestFailBoughtDelegate += value;
      }
      remove
      {
        ChestEvents.OnChestFailBoughtDelegate -= value;
      }
    }

    /// <summary>
    /// def may be null, for example when ChestsList cannot find the bought chest's definition;
    /// handlers must cope with that.
    /// </summary>
    public static void TriggerBoughtChest(ChestOrder order, ChestDefinition def)
    {
      if (ChestEvents.OnChestBoughtDelegate == null)
        return;
      ChestEvents.OnChestBoughtDelegate(order, def);
    }

    public static void TriggerFailedToBuyChest()
    {
      if (ChestEvents.OnChestFailBoughtDelegate == null)
        return;
      ChestEvents.OnChestFailBoughtDelegate();
    }

    public delegate void BoughtChestEvent(ChestOrder order, ChestDefinition def);

    public delegate void VoidEvent();
  }
}
