using System.Linq;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class EquipTests
    {
        readonly ItemsGame _g;
        public EquipTests(ItemsGame g) { _g = g; }

        // On the items tab the player's sword is shown (the first item) and the player assigns it: the assign tab opens on the first rostered commander, and
        // equipping puts the sword in the commander's first hand slot (slot 1).
        [Fact]
        public void AssignASwordToTheCommander()
        {
            lock (_g.World.Lock) _g.Player.AddItem('I', 1, 1, 1);
            GameObject crafting = _g.OpenCrafting();
            Assert.True(_g.Run(() => Game.Service<CraftingService>().GetMyItems().Any(i => i.ItemId == 1)), "the sword did not reach the game");

            _g.Tap("_itemsButton", crafting);
            GameObject tab = ItemsGame.Shown("CraftItemsTab(Clone)", crafting);
            // The tab opens with its first item (the sword) selected.
            Assert.Equal(1, tab.GetComponentInChildren<ItemInfoGrid>().SelectedItemInfo.ItemId);
            _g.Tap("_assignButton", tab);
            GameObject assign = ItemsGame.Shown("AssignCommanderItemsTab(Clone)", crafting);
            // The tab's filter, starting as it first shows, clears the grid's selection: the player picks the sword there.
            Assert.True(_g.Run(() => ItemsGame.Cell(assign, ItemType.ITEM, 1, 1) != null), "the sword is not in the commander's grid");
            _g.Tap(ItemsGame.Cell(assign, ItemType.ITEM, 1, 1));
            _g.Tap("_swapButton", ItemsGame.Shown("_leftItemsStatsHolder", assign));

            Assert.True(_g.Run(() => _g.Count('I', 1, 1) == 0), "the sword was not equipped");
            lock (_g.World.Lock) Assert.Equal(1, J.I(_g.Player.Inventory["commander_inventories"]["1"]["slots"][1]["item_id"]));
            Assert.True(_g.Run(() => Game.Service<CommanderService>().GetCommander(1).CommanderEquipment.Any(i => i != null && i.ItemId == 1)));
            Assert.Contains(ItemsGame.Shown("_equipmentSlotsHolder", assign).GetComponentsInChildren<EquipItemWidget>(),
                w => w.Item?.ItemId == 1 && w.GetComponentInChildren<CraftSpriteController>()?.Item?.ItemId == 1);
        }
    }
}
