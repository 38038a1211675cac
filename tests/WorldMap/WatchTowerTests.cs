using System.Linq;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.WorldMap
{
    [Collection("Map")]
    public class WatchTowerTests
    {
        readonly MapGame _game;

        public WatchTowerTests(MapGame game) { _game = game; }

        // A tap on our own kingdom shows its menu; its watchtower segment opens the watchtower screen (level and
        // detection range, the next level's cost); its upgrade button starts the tower's next level on the server (start_task), and
        // the screen then shows the upgrade under way.
        [Fact]
        public void OurKingdomsMenuOpensTheWatchTowerAndUpgradesIt()
        {
            _game.OpenMap();
            MapPoint empty = _game.EmptyTile();
            _game.TapTile(empty.X, empty.Y);
            Assert.True(_game.Run(() => Object.FindObjectsOfType<RadialMenu>().All(m => m.GetState() == RadialState.kDismissed)), "a menu stayed open");
            _game.TapTile(_game.Me.X, _game.Me.Y);
            UserKingdomRadialMenu menu = _game.Screen<UserKingdomRadialMenu>();
            Assert.True(_game.Run(() => menu.GetState() == RadialState.kAppearedNoSegmentSelected), "no menu for our kingdom");
            _game.Tap("UserWatchTowerSegment", () => Object.FindObjectOfType<WatchTowerScreen>() != null);
            WatchTowerScreen screen = _game.Screen<WatchTowerScreen>();
            UIImageButton upgrade = MapGame.Field<UIImageButton>(screen, "_upgradeButton");
            Assert.True(_game.Run(() => upgrade.gameObject.activeInHierarchy && upgrade.enabled), "no upgrade offered");

            MapGame.Click(upgrade);
            Assert.True(_game.Run(() => _game.Server(() => _game.Me.Tasks.Any(t => (string)t["district_name"] == "WATCHTOWER"))), "the upgrade did not start");
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(screen, "_upgradeTimeRemainingLabel").gameObject.activeInHierarchy), "the upgrade is not shown");

            // The map draws the tower's detection circle around our kingdom (WatchTowerManager and its own mediator); the free
            // finish-now completes the upgrade (speedup_task) and the circle grows to the new level's range.
            WatchTowerManager tower = Object.FindObjectOfType<WatchTowerManager>();
            Transform circle = MapGame.Field<GameObject>(tower, "_watchTowerR1").transform;
            float range = tower.R1, scale = circle.localScale.x;
            Assert.Equal(new MapPoint(_game.Me.X, _game.Me.Y), tower.KingdomLocation);
            Assert.True(range > 0 && scale > 0, "no circle drawn");
            MapGame.Click(MapGame.Field<UIEventListener>(MapGame.Field<PremiumButton>(screen, "_finishNowButton"), "_eventListener"));
            Assert.True(_game.Run(() => tower.R1 > range && circle.localScale.x > scale), "the map's circle did not grow");
            QueueWindow queue = _game.Screen<QueueWindow>(); // (the upgrade button also shows the builders' queue)
            MapGame.Click(MapGame.Field<UIEventListener>(queue, "_eventListener"));
            MapGame.Click(MapGame.Field<UIImageButton>(screen, "_closeButton"));
            Assert.True(_game.Run(() => !screen.gameObject.activeInHierarchy && !queue.gameObject.activeInHierarchy), "the screens stayed open");
        }
    }
}
