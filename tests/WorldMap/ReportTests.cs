using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Shared.Utility.Locale;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.WorldMap
{
    [Collection("Map")]
    public class ReportTests
    {
        readonly MapGame _game;

        public ReportTests(MapGame game) { _game = game; }

        // A neighbour attacks while we are away (we scouted it from the map before): at the next login the defence report
        // counts the attack and, the keep lost (the neighbour, signed in, won it), shows the attacker (name, level, alliance)
        // and our shield's time left; its "view all" opens the reports
        // list (battle results and scout reports loaded at the settlement's start) with the battle and the scout report; a tap on
        // the battle shows its report against that neighbour, a tap on the scout report the scouting screen with its target and
        // what was seen. The attacker's sigil opens the map on him, the revenge button the attack screen on him (the report closes).
        // Once the login's screens close, the battle's notification (battle_complete) opens its report by itself, then the grief_shield one
        // its popup.
        [Fact]
        public void TheLoginDefenceReportOpensTheReportsListAndABattlesReport()
        {
            Player npc = _game.World.PlayerByName("Southfold");
            _game.ShowKingdomMenu(npc);
            _game.Tap("RemoteScoutSegment", () => Object.FindObjectOfType<AttackPlayerScreen>() != null);
            AttackPlayerScreen attack = _game.Screen<AttackPlayerScreen>();
            ScoutingPrefabHolder scouting = attack.GetComponentsInChildren<ScoutingPrefabHolder>(true).Single();
            Assert.True(_game.Run(() => scouting.SendScoutButton.GetState() == UINetworkImageButton.State.kNormal), "no scout offered");
            int food = _game.Server(() => npc.Res("food")) / 5;
            _game.Tap("SendScoutButton", () => scouting.WasDetectedLabel.gameObject.activeInHierarchy);
            _game.Close(attack);
            _game.Advance(3600);
            _game.Server(() => { _game.World.JoinAlliance(npc, _game.World.Alliances.Keys.First()); _game.World.Accounts[npc.Id].MasterId = "south"; npc.Advance(); npc.Attack(_game.Me, "KEEP"); return 0; });
            _game.Advance(3600);
            string battle = _game.Server(() => { npc.Advance(); _game.World.Accounts[npc.Id].MasterId = null; return J.S(_game.Me.BattleResults[0]["_id"]); });

            _game.Game.Restart("_mainInteractionButton"); // (the loading screen's continue)
            LoginDefenseReportScreen login = _game.Screen<LoginDefenseReportScreen>(90);
            LoginDefenseReportWidget lost = login.GetComponentsInChildren<LoginDefenseReportWidget>(true).Single();
            UILabel title = MapGame.Field<UILabel>(MapGame.Field<DefenseReportTitle>(login, "_title"), "_title"); // (the title first, then the report)
            Assert.True(_game.Run(() => title.gameObject.activeInHierarchy && title.text == L10NUtils.Localize("login_report_keep_lost")), "no keep-lost title");
            UILabel[] labels = new[] { "_playerLabel", "_playerLevelLabel", "_allianceLabel", "_shieldTime" }.Select(f => MapGame.Field<UILabel>(lost, f)).ToArray();
            string[] shown = { npc.Name, L10NUtils.LocalizeNumber(_game.Server(() => npc.Level)), "The Old Guard" };
            Assert.True(_game.Run(() => labels.All(l => l.gameObject.activeInHierarchy) && labels.Take(3).Select(l => l.text).SequenceEqual(shown) && labels[3].text.Any(char.IsDigit)),
                "the keep-lost panel shows: " + string.Join(", ", labels.Select(l => l.text)));
            CommandersAndReportListWidget summary = login.GetComponentsInChildren<CommandersAndReportListWidget>(true).Single();
            UIEventListener viewAll = MapGame.Field<UIEventListener>(summary, "_viewAllButton");
            Assert.True(_game.Run(() => viewAll.gameObject.activeInHierarchy), "no attack in the login report");
            MapGame.Click(viewAll);

            ReportsList list = _game.Screen<ReportsList>();
            _game.Run(() => false, 1); // (its tabs start: it stays on the reports)
            BattleScoutReportView view = list.GetComponentInChildren<BattleScoutReportView>();
            Assert.True(view != null, "the list shows its news");
            BattleReportListItem item = null;
            Assert.True(_game.Run(() => (item = view.GetComponentsInChildren<BattleReportListItem>().FirstOrDefault(i => i.ReportId == battle)) != null),
                "the battle is not listed");
            MapGame.Click(item);
            BattleReportUI report = _game.Screen<BattleReportUI>();
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(report, "_opponentName").text == npc.Name), "the report does not show " + npc.Name);
            Assert.Equal(_game.Me.Name, MapGame.Field<UILabel>(report, "_playerName").text);
            MapGame.Click(MapGame.Field<UIEventListener>(report, "_closeButton"));

            MapGame.Click(view.GetComponentsInChildren<ScoutReportListItem>().Single(s => s.ScoutReportData.TargetId == npc.Id));
            ScoutingScreen scout = _game.Screen<ScoutingScreen>();
            Assert.Equal(npc.Name, MapGame.Field<UILabel>(scout, "_targetKingdomName").text);
            ScoutedDistrictUI farms = MapGame.Field<System.Collections.Generic.List<ScoutedDistrictUI>>(scout, "_scoutedDisticts")[3];
            Assert.EndsWith(": " + Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(food), MapGame.Field<UILabel>(farms, "_districtNameAndQTY").text);
            MapGame.Click(MapGame.Field<UIImageButton>(scout, "_closeButton"));
            MapGame.Click(MapGame.Field<UIImageButton>(list, "_closeButton"));
            _game.Game.Tap(MapGame.Field<SigilButton>(lost, "_sigilButton").EventListener.gameObject); // (the attacker's sigil: to the map)
            WorldMapManager map = null;
            Assert.True(_game.Run(() => (map = Object.FindObjectOfType<WorldMapManager>()) != null && map.gameObject.activeInHierarchy && map.PathManager?.PathFinderReady == true, 30),
                "the map is not shown");
            Assert.True(_game.Run(() => MapTouchCapture.GetCoordsInRealm() == new MapPoint(npc.X, npc.Y)), "the map is centred on " + MapTouchCapture.GetCoordsInRealm());
            _game.Game.Tap(MapGame.Field<UIEventListener>(lost, "_revengeButton").gameObject);
            AttackPlayerScreen revenge = _game.Screen<AttackPlayerScreen>(30);
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(revenge, "_playerName").text == npc.Name), "the revenge is not on " + npc.Name);
            _game.Close(revenge);
            Assert.True(_game.Run(() => !login.gameObject.activeInHierarchy && !list.gameObject.activeInHierarchy), "the reports stayed open");

            // Then (after the welcome news, where unread) the battle's notification opens its report by itself; its close button
            // acknowledges the notification.
            if (_game.Run(() => list.gameObject.activeInHierarchy, 5)) MapGame.Click(MapGame.Field<UIImageButton>(list, "_closeButton"));
            Assert.True(_game.Run(() => (report = Object.FindObjectOfType<BattleReportUI>()) != null && MapGame.Field<string>(report, "_battleReportId") == battle,
                30), "the battle's report did not open");
            MapGame.Click(MapGame.Field<UIEventListener>(report, "_closeButton"));
            GriefShieldPopup popup = null; // (then the grief shield's popup)
            Assert.True(_game.Run(() => !report.gameObject.activeInHierarchy && (popup = Object.FindObjectOfType<GriefShieldPopup>()) != null, 30), "no grief shield popup");
            MapGame.Click(MapGame.Field<UIImageButton>(popup, "_closeButton"));
            _game.Server(() => _game.Me.Kingdom["shield_expiry"] = J.Ts(_game.World.Now)); // (unshielded again, for the other tests)
            // (a sync sent while the report was open answers its notification still pending: the report shows again)
            if (_game.Run(() => report.gameObject.activeInHierarchy, 5)) MapGame.Click(MapGame.Field<UIEventListener>(report, "_closeButton"));
            Assert.True(_game.Run(() => !report.gameObject.activeInHierarchy && !popup.gameObject.activeInHierarchy && _game.Model<Kingdom>().ShieldTimeLeft == 0
                && _game.Server(() => !_game.Me.Notifications.Any(n => J.S(n["attributes"]["battle_id"]) == battle))), "the report or popup stayed, or a notification was not acknowledged");
        }
        // A tap on a free shrine near our kingdom opens its screen with the commander chosen; its attack button
        // sends him to take it (conquer_tile); once he holds it, its "view shrines" opens the shrine window listing it among our shrines
        // and the realm's (get_shrine_tiles). The next realm's shrine (reached from the map's coordinates panel) is out of range: its tap tells so.
        [Fact]
        public void AShrineIsAttackedAndTheShrineWindowListsTheRealmsShrines()
        {
            _game.ReadyCommander();
            _game.OpenMap();
            RealmData realm = _game.Service<RealmService>().GetRealmData();
            Tile tile = Enumerable.Range(-30, 61).SelectMany(dx => Enumerable.Range(-30, 61).Select(dy => realm.GetTile(_game.Me.X + dx, _game.Me.Y + dy)))
                .Where(t => t != null && t.IsConquerable() && t.ConquerableTileData.Type == ConquerableType.Shrine && t.ConquerableTileData.State == ConquerableTileState.UNOCCUPIED)
                .OrderBy(t => System.Math.Abs(t.Point.X - _game.Me.X) + System.Math.Abs(t.Point.Y - _game.Me.Y)).First();
            _game.TapTile(tile.Point.X, tile.Point.Y);
            ShrineAttackScreen screen = _game.Screen<ShrineAttackScreen>();
            UINetworkImageButton attack = MapGame.Field<UINetworkImageButton>(screen, "_tileAttackButton");
            Assert.True(_game.Run(() => attack.GetState() == UINetworkImageButton.State.kNormal), "no commander chosen");
            MapGame.Click(attack);
            Assert.True(_game.Run(() => _game.Server(() => _game.Me.Commander(1)["deployment_data"] != null)), "no march");
            Assert.Equal(tile.Point.X + ":" + tile.Point.Y, _game.Server(() => (string)_game.Me.Commander(1)["deployment_data"]["target_data"]["target_id"]));

            _game.Advance(3600);
            Assert.True(_game.Run(() => _game.Server(() => J.I(_game.Me.Commander(1)["state"]) == Player.HOLDING)), "the shrine is not held");

            _game.TapTile(tile.Point.X, tile.Point.Y); // (the held shrine's screen again)
            MapGame.Click(MapGame.Field<UIEventListener>(_game.Screen<ShrineAttackScreen>(), "_viewShrinesButton"));
            ShrineWindow window = _game.Screen<ShrineWindow>();
            System.Func<bool> listed = () => window.GetComponentsInChildren<ShrineWidget>().Any(w => MapGame.Field<Tile>(w, "_shrineTile")?.Point == tile.Point);
            Assert.True(_game.Run(listed), "our shrine is not listed"); // (our shrines: their buffs' row, then ours)
            MapGame.Click(MapGame.Field<RadioButton>(window, "_attackReportsButton")); // (the realm's shrines)
            Assert.True(_game.Run(listed), "the shrine is not listed");

            MapGame.Click(MapGame.Field<UIImageButton>(window, "_closeButton"));
            Assert.True(_game.Run(() => !window.gameObject.activeInHierarchy), "the shrine window stayed open");
            _game.Server(() => { _game.Me.Recall(1); return 0; }); // (the commander turns back, for the other tests)

            // Out of range (the next realm's shrine, reached by the map's coordinates panel): the player is told so and no screen opens.
            MapPoint next = new MapPoint(_game.Me.X / World.RegionSize + 1, _game.Me.Y / World.RegionSize);
            _game.Tap("WorldMapPulloutButton", () => Object.FindObjectOfType<WorldMapPulloutPanel>() != null);
            WorldMapPulloutPanel panel = _game.Screen<WorldMapPulloutPanel>();
            AccountJobs.Hands.Type("_rTargetTile", "\b\b\b" + _game.Service<WorldMapService>().GetRegionId(next));
            AccountJobs.Hands.Type("_xTargetTile", "\b\b\b30");
            AccountJobs.Hands.Type("_yTargetTile", "\b\b\b30");
            MapGame.Click(MapGame.Field<UIImageButton>(panel, "_goButton"));
            RealmService realms = _game.Service<RealmService>();
            Tile far = null;
            Assert.True(_game.Run(() => realms.RealmIsLoaded && realms.GetRealmData().RealmPoint == next
                && (far = realms.GetRealmData().GetTile(next.X * World.RegionSize + 30, next.Y * World.RegionSize + 30)) != null, 40), "the map did not go there");
            Assert.Equal(ConquerableType.Shrine, far.ConquerableTileData.Type);
            _game.TapTile(far.Point.X, far.Point.Y);
            Alert alert = _game.Screen<Alert>();
            Assert.Equal(L10NUtils.Localize("map_cannot_attack"), MapGame.Field<UILabel>(alert, "_title").text);
            Assert.False(Object.FindObjectsOfType<ShrineAttackScreen>().Any(s => s.gameObject.activeInHierarchy));
            _game.Run(() => false, 0.1); // (its buttons are wired in Start, a frame after it shows)
            MapGame.Field<GameObject>(alert, "_confirmButtonCenter").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Assert.True(_game.Run(() => !alert.gameObject.activeInHierarchy), "the alert stayed");
            MapGame.Click(MapGame.Field<UIImageButton>(panel, "_homeButton"));
            Assert.True(_game.Run(() => realms.RealmIsLoaded && realms.GetRealmData().IsLocalRealm, 40), "the map did not go home");
            MapGame.Click(MapGame.Field<UIEventListener>(panel, "_eventListener"));
            Assert.True(_game.Run(() => !panel.gameObject.activeInHierarchy), "the panel stayed open");
        }
    }
}
