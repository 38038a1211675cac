using System.Linq;
using Belvevik.Kotr.Model;
using StandIn.Servers;
using Xunit;

namespace Belvevik.Tests.WorldMap
{
    [Collection("Map")]
    public class GriefShieldTests
    {
        readonly MapGame _game;

        public GriefShieldTests(MapGame game) { _game = game; }

        // Another player, whose kingdom we looked at on the map (its info known: the popup reads the battle's
        // report at once, and a report is listed once its attacker's info is there), takes our keep: the next sync brings the
        // battle, our shield and the grief_shield notification; the notification tree shows the grief shield popup (the attacker,
        // the shield's time left); its report button opens the battle's report; its close button ends the popup and the
        // notification is acknowledged.
        [Fact]
        public void AKeepTakenByAnotherPlayerShowsTheGriefShieldPopup()
        {
            ReportsList news = null; // (the welcome news after a login, once shown: the tree waits for it)
            if (_game.Run(() => (news = UnityEngine.Object.FindObjectOfType<ReportsList>()) != null && !news.GetComponent<Belvevik.StateManager.Client.UIController>().Showing, 5))
            {
                MapGame.Click(MapGame.Field<UIImageButton>(news, "_closeButton"));
                Assert.True(_game.Run(() => !news.gameObject.activeInHierarchy), "the news stayed open");
            }
            Player griever = _game.Server(() =>
            {
                InstanceAccount account = new InstanceAccount { Id = _game.World.NewId("account"), MasterId = "griever", Name = "Griever" };
                _game.World.Accounts[account.Id] = account;
                return _game.World.PlayerOf(account);
            });
            _game.OpenMap();
            Assert.True(_game.Run(() => _game.Service<Belvevik.Kotr.Service.RealmService>().GetRealmData().GetTile(griever.X, griever.Y)?.KingdomTileData?.UserId == griever.Id, 30),
                "Griever's kingdom is not on the map");
            _game.ShowKingdomMenu(griever);
            Belvevik.Kotr.Model.WorldMap.MapPoint empty = _game.EmptyTile();
            _game.TapTile(empty.X, empty.Y); // (the menu closes)
            _game.Server(() => { griever.Attack(_game.Me, "KEEP"); return 0; });
            _game.Advance(3600);
            _game.Server(() => { griever.Advance(); return 0; });

            string battle = _game.Server(() => J.S(_game.Me.BattleResults[0]["_id"])); // (its report loaded with the sync, then:)
            Assert.True(_game.Run(() => _game.Service<Belvevik.Kotr.Service.BattleService>().GetBattleReport(battle) != null, 60), "no report of the battle");
            foreach (SendTileAttackScreen s in UnityEngine.Object.FindObjectsOfType<SendTileAttackScreen>()) MapGame.Click(MapGame.Field<UIImageButton>(s, "_closeButton"));
            foreach (WorldMapPulloutPanel p in UnityEngine.Object.FindObjectsOfType<WorldMapPulloutPanel>()) MapGame.Click(MapGame.Field<UIEventListener>(p, "_eventListener"));
            GriefShieldPopup popup = null; // (the player closes the map's screens that earlier tests left
            // open, then the reports of the battles before it, which open first, ours with Griever last)
            Assert.True(_game.Run(() =>
            {
                BattleReportUI shown = UnityEngine.Object.FindObjectOfType<BattleReportUI>();
                if (shown != null) MapGame.Click(MapGame.Field<UIEventListener>(shown, "_closeButton"));
                return (popup = UnityEngine.Object.FindObjectOfType<GriefShieldPopup>()) != null;
            }, 90), "no GriefShieldPopup");
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(popup, "_attackerName").text == "Griever"), "the attacker is not shown");
            Assert.InRange(MapGame.Field<long>(popup, "_shieldTimeLeft"), 1, 8 * 3600 * 1000L);
            Assert.True(_game.Model<Kingdom>().ShieldTimeLeft > 0);

            MapGame.Click(MapGame.Field<UIImageButton>(popup, "_viewReport"));
            BattleReportUI report = _game.Screen<BattleReportUI>();
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(report, "_opponentName").text == "Griever"), "the report does not show the attacker");
            MapGame.Click(MapGame.Field<UIEventListener>(report, "_closeButton"));
            Assert.True(_game.Run(() => !report.gameObject.activeInHierarchy), "the report stayed open");

            MapGame.Click(MapGame.Field<UIImageButton>(popup, "_closeButton"));
            Assert.True(_game.Run(() => !popup.gameObject.activeInHierarchy && _game.Server(() => !_game.Me.Notifications.Any(n => J.S(n["id"]) == "grief_shield"))),
                "the popup stayed or the notification was not acknowledged");

            _game.Server(() => _game.Me.Kingdom["shield_expiry"] = J.Ts(_game.World.Now)); // (unshielded again, for the other tests)
            Assert.True(_game.Run(() => _game.Model<Kingdom>().ShieldTimeLeft == 0), "the shield stayed");
        }
    }
}
