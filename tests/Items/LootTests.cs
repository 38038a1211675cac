using System.Linq;
using System.Text.Json.Nodes;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class LootTests
    {
        readonly ItemsGame _g;
        public LootTests(ItemsGame g) { _g = g; }

        // Job 27: commander 1 is back with loot in his two open slots and in his locked third one. His HUD button offers the loot
        // chest; it opens the loot collection, where the player rents the locked slot for gold and collects all three.
        [Fact]
        public void RentALootSlotAndCollectTheLoot()
        {
            lock (_g.World.Lock)
            {
                _g.Player.Commander(1)["state"] = 7; // LOOT_IDLE
                JsonArray slots = (JsonArray)_g.Player.Inventory["commander_loot_slots"]["1"]["slots"];
                for (int i = 0; i < 3; i++) slots[i]["loot_item"] = new JsonObject { ["item_id"] = 2 + i, ["item_type"] = "M", ["item_level"] = 1 };
            }
            int gold = _g.Player.Res("premium_currency"), ores = _g.Count('M', 2, 1);
            _g.BackToSettlement();
            // At the next sync the HUD's button of commander 1 (his alone) shows the loot chest; its loot button opens the collection.
            GameObject Loot(HUDCommanderStatusButton b) { return ItemsGame.Shown("_lootButton", b.gameObject); }
            HUDCommanderStatusButton hud = null;
            Assert.True(_g.Run(() => (hud = Object.FindObjectsOfType<HUDCommanderStatusButton>().FirstOrDefault(b => Loot(b) != null)) != null), "the HUD offers no loot");
            Assert.Equal(1, hud.CommanderId);
            Assert.Single(Object.FindObjectsOfType<HUDCommanderStatusButton>(), b => Loot(b) != null);
            _g.Tap(Loot(hud));

            GameObject screen = null;
            Assert.True(_g.Run(() => (screen = ItemsGame.Shown("CollectLootScreen(Clone)")) != null), "the loot collection did not open");
            CollectLootWidget locked = screen.GetComponentsInChildren<CollectLootWidget>().Single(w => w.CurrentState == CollectLootWidget.State.PremiumLocked);
            Assert.Equal(2, locked.Index);
            _g.Tap("_eventListener", locked.gameObject);
            _g.Tap("_confirmButton", ItemsGame.Shown("ConfirmGoldScreen(Clone)"));
            Assert.True(_g.Run(() => { lock (_g.World.Lock) return !J.B(_g.Player.Inventory["commander_loot_slots"]["1"]["slots"][2]["is_locked"]); }),
                "the slot was not rented");
            Assert.True(_g.Player.Res("premium_currency") < gold);
            Assert.True(_g.Run(() => locked.CurrentState == CollectLootWidget.State.Accepted), "the rented slot's loot is not kept");

            _g.Tap("_collectButton", screen);
            Assert.True(_g.Run(() => _g.Count('M', 2, 1) == ores + 1 && _g.Count('M', 4, 1) >= 1), "the loot was not collected");
            Assert.True(_g.Run(() => ItemsGame.Shown("CollectLootScreen(Clone)") == null), "the loot collection did not close");
            // The yard's scene exits to the commanders screen; the player closes it.
            GameObject commanders = null;
            Assert.True(_g.Run(() => (commanders = ItemsGame.Shown("CommandersScreen(Clone)")) != null), "the commanders screen did not come back");
            _g.Tap(commanders.transform.Find("_closeButton").gameObject);
        }
    }
}
