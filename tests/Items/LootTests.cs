using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    public class LootTests
    {
        // In a game of its own past the tutorial (the HUD shows the world map's button): from the world map the player sends
        // commander 1 on the nearest camp; he wins it and comes home with its loot (loot idle). The map's commanders bar offers his
        // loot chest; it opens the loot collection, where the player rents the locked slot for the gold its button shows and collects
        // the loot of all three. Once the rental has run out, the next camp's loot collection offers the slot for rent again.
        [Fact]
        public void ACampsLootIsCollected()
        {
            using (Game g = new Game(true))
            {
                ReportsList news = null; // (the welcome news, once the login shows them: the game waits for them)
                if (g.Run(() => (news = Object.FindObjectOfType<ReportsList>()) != null && !news.GetComponent<Belvevik.StateManager.Client.UIController>().Showing, 5)) g.Tap(ItemsGame.Shown("_closeButton", news.gameObject));
                g.Run(() => false, 1.5);
                Assert.True(g.Tap("_worldMapImageButton", () => Object.FindObjectOfType<WorldMapManager>()?.PathManager?.PathFinderReady == true), "no world map");
                for (int round = 0; round < 2; round++) // (again once the rental has run out: the slot is locked and offered again)
                {
                    Belvevik.Kotr.Model.Pve.Target camp = Game.Service<Belvevik.Kotr.Service.PveService>().GetCurrentTargets().OrderBy(t => t.Level).First();
                    typeof(WorldMapManager).Assembly.GetType("Belvevik.Kotr.Events.MapControl").GetMethod("TriggerOnTileTapped")
                        .Invoke(null, new object[] { new Belvevik.Kotr.Model.WorldMap.MapPoint(camp.Position.X, camp.Position.Y) });
                    Assert.True(g.Run(() => ItemsGame.Shown("_attackButtonGroup") != null), "no camp attack screen with the commander");
                    Assert.True(g.Tap("_attackButton", () => { lock (g.World.Lock) return g.Player.Commander(1)["deployment_data"] != null; }), "no march");
                    lock (g.World.Lock) g.World.ClockOffset += System.TimeSpan.FromHours(1); // (the march there and back)
                    Assert.True(g.Run(() => Game.Service<Belvevik.Kotr.Service.CommanderService>().GetCommander(1).Commander.State == CommanderState.LOOT_IDLE, 60),
                        "commander 1 did not come home with loot");
                    int loot = Count(g);
                    HUDCommanderStatusButton button = null; // (the map's commanders bar shows his loot chest)
                    Assert.True(g.Run(() => (button = Object.FindObjectsOfType<HUDCommanderStatusButton>().FirstOrDefault(b => b.CommanderId == 1
                        && Belvevik.Tests.WorldMap.MapGame.Field<GameObject>(b, "_lootChestGroup").activeSelf)) != null), "the commanders bar does not offer the loot");
                    g.Tap(Belvevik.Tests.WorldMap.MapGame.Field<UIEventListener>(button, "_lootButton").gameObject);

                    GameObject screen = null;
                    Assert.True(g.Run(() => (screen = ItemsGame.Shown("CollectLootScreen(Clone)")) != null), "the loot collection did not open");
                    CollectLootWidget locked = screen.GetComponentsInChildren<CollectLootWidget>().Single(w => w.CurrentState == CollectLootWidget.State.PremiumLocked);
                    Assert.Equal(2, locked.Index);
                    int gold = g.Player.Res("premium_currency"), shown = int.Parse(Belvevik.Tests.WorldMap.MapGame.Field<UILabel>(locked.PremiumButton, "_ammountLabel").text);
                    g.Tap(ItemsGame.Shown("_eventListener", locked.gameObject));
                    g.Tap(ItemsGame.Shown("_confirmButton", ItemsGame.Shown("ConfirmGoldScreen(Clone)")));
                    Assert.True(g.Run(() => locked.CurrentState == CollectLootWidget.State.Accepted), "the rented slot's loot is not kept");
                    Assert.Equal(gold - shown, g.Player.Res("premium_currency"));
                    g.Tap(ItemsGame.Shown("_collectButton", screen));
                    Assert.True(g.Run(() => Count(g) == loot + 3), "the loot was not collected");
                    Assert.True(g.Run(() => ItemsGame.Shown("CollectLootScreen(Clone)") == null), "the loot collection did not close");
                    lock (g.World.Lock) Assert.Equal(Player.IDLE, J.I(g.Player.Commander(1)["state"]));
                    lock (g.World.Lock) // (the rental runs out; his wounded are healed)
                    {
                        g.World.ClockOffset += System.TimeSpan.FromHours(25);
                        Belvevik.Tests.WorldMap.MapGame.HealWounded(g.Player.Commander(1));
                    }
                    Assert.True(g.Run(() => Game.Service<Belvevik.Kotr.Service.CommanderService>().GetCommander(1).CanAttack, 30), "commander 1 is not ready");
                }
            }
        }

        // The server's count of the materials a camp drops (level 1).
        static int Count(Game g)
        {
            lock (g.World.Lock)
                return J.Arr(g.Player.Inventory["item_inventories"]).SelectMany(i => J.Arr(i["items"]))
                    .Where(i => J.S(i["type"]) == "M" && J.I(i["level"]) == 1).Sum(i => J.I(i["count"]));
        }
    }
}
