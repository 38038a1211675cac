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

    public class AssignTabCommanderTests
    {
        // In a game of its own past the tutorial, with a sword and commander 2 enlisted and on the roster: the assign tab opens on
        // commander 1; the player taps its right arrow and at once the materials tab, which hides the assign tab before the bust
        // has faded back. Back on the assign tab, its right arrow still turns it to commander 2.
        [Fact]
        public void TheCommanderArrowsStillTurnAfterTheAssignTabWasLeftMidFade()
        {
            using (Game g = new Game(true))
            {
                lock (g.World.Lock) { g.Player.AddItem('I', 1, 1, 1); g.Player.UnlockCommander(2); g.Player.Activate(2, 1, false); }
                Game.Service<GameService>().ForceSyncWithGameServer(new Belvevik.Kotr.Utility.CallbackContainer<int>(r => { }, e => { }));
                Assert.True(g.Run(() => Game.Service<CommanderService>().CommanderIsRostered(2) && Game.Service<CraftingService>().GetMyItems().Any(i => i.ItemId == 1)),
                    "the sword or commander 2 did not reach the game");
                GameObject crafting = null;
                Assert.True(g.Tap("CraftingButton", () => (crafting = ItemsGame.Shown("CraftingScreen(Clone)")) != null, 20), "the crafting screen did not open");
                CommanderItemSelection commanders = OpenAssign(g, crafting);
                UIEventListener right = Belvevik.Tests.WorldMap.MapGame.Field<UIEventListener>(commanders, "_rightArrowButton");
                Assert.True(g.Run(() => right.gameObject.activeInHierarchy), "no right arrow");
                right.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                g.Tap(ItemsGame.Shown("_materialsButton", crafting));

                Assert.Same(commanders, OpenAssign(g, crafting));
                g.Tap(right.gameObject);
                string second = Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_name_CMD_2");
                Assert.True(g.Run(() => Belvevik.Tests.WorldMap.MapGame.Field<UILabel>(commanders, "_commanderNameLabel").text == second, 5), "the arrow did not turn to commander 2");
            }
        }

        // The items tab, then its assign button on the selected item (the sword): the assign tab's commander widget.
        static CommanderItemSelection OpenAssign(Game g, GameObject crafting)
        {
            g.Tap(ItemsGame.Shown("_itemsButton", crafting));
            g.Tap(ItemsGame.Shown("_assignButton", ItemsGame.Shown("CraftItemsTab(Clone)", crafting)));
            return ItemsGame.Shown("AssignCommanderItemsTab(Clone)", crafting).GetComponentInChildren<CommanderItemSelection>();
        }
    }
}
