using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.WorldMap
{
    [Collection("Map")]
    public class MapTests
    {
        readonly MapGame _game;

        public MapTests(MapGame game) { _game = game; }

        // The HUD's world map button opens the map on our realm (static and dynamic grid, paths); a tap on a
        // neighbour's kingdom asks for its info and shows its radial menu with its name.
        [Fact]
        public void TheMapOpensOnOurRealmAndATapOnAKingdomShowsItsMenu()
        {
            WorldMapManager map = _game.OpenMap();
            Player npc = _game.World.PlayerByName("Northwatch");
            RealmData realm = _game.Service<RealmService>().GetRealmData();
            Assert.Equal(npc.Id, realm.GetTile(npc.X, npc.Y).KingdomTileData.UserId);

            _game.TapTile(npc.X, npc.Y);
            RemoteKingdomRadialFooter footer = null;
            Assert.True(_game.Run(() => (footer = Object.FindObjectOfType<RemoteKingdomRadialFooter>()) != null && footer.KingdomIdValue == npc.Id),
                "no menu for the kingdom");
            Assert.Equal(npc.Name + " (level " + npc.Level + ")", footer._kingdomName.text);
            Assert.True(footer.gameObject.activeInHierarchy);

            // Back in the settlement, its map button opens the map again.
            _game.Run(() => Time.time > Belvevik.Kotr.Services.TransitionManager._lastTransitionTime + Belvevik.Kotr.Services.TransitionManager._cooldown);
            _game.Tap("_settlementImageButton", () => !map.gameObject.activeInHierarchy);
            Assert.Same(map, _game.OpenMap());
        }
    

        // The map's pullout panel, its move button, a tap on an empty tile and the gold button (confirmed): the kingdom
        // moves there on the server for its gold, and the client's kingdom is there.
        [Fact]
        public void TheKingdomMovesToATappedEmptyTile()
        {
            _game.ReadyCommander();
            _game.OpenMap();
            MapPoint to = _game.EmptyTile();
            int gold = _game.Server(() => _game.Me.Res("premium_currency"));
            _game.Tap("WorldMapPulloutButton", () => Object.FindObjectOfType<WorldMapPulloutPanel>() != null);
            WorldMapPulloutPanel panel = _game.Screen<WorldMapPulloutPanel>();
            MapGame.Click(MapGame.Field<UIEventListener>(panel, "_showMoveKingdomListener"));
            _game.TapTile(to.X, to.Y);
            Assert.True(_game.Run(() => panel.ConfirmActive), "the move was not offered");
            MapGame.Click(MapGame.Field<UIEventListener>(MapGame.Field<PremiumButton>(panel, "_moveKingdomGold"), "_eventListener"));
            _game.ConfirmGold();
            Assert.True(_game.Run(() => _game.Server(() => _game.Me.X == to.X && _game.Me.Y == to.Y)), "the kingdom did not move");

            Assert.Equal(gold - 100, _game.Server(() => _game.Me.Res("premium_currency")));
            Assert.True(_game.Run(() => _game.Service<WorldMapService>().GetOurKingdomLocation() == to), "the client's kingdom did not move");
        }

        // A tap on a resource tile in range opens its screen with the commander chosen; its attack button sends him to hold
        // the tile (conquer_tile); there, the tile's screen offers his return, which calls him home (recall_stationed_squad).
        [Fact]
        public void AResourceTileIsHeldAndLeft()
        {
            _game.ReadyCommander();
            _game.OpenMap();
            RealmData realm = _game.Service<RealmService>().GetRealmData();
            Tile tile = Enumerable.Range(-30, 61).SelectMany(dx => Enumerable.Range(-30, 61).Select(dy => realm.GetTile(_game.Me.X + dx, _game.Me.Y + dy)))
                .First(t => t != null && t.IsConquerable() && t.ConquerableTileData.Type == ConquerableType.Resource);
            _game.TapTile(tile.Point.X, tile.Point.Y);
            SendTileAttackScreen screen = _game.Screen<SendTileAttackScreen>();
            Assert.True(_game.Run(() => MapGame.Field<GameObject>(screen, "_attackButtonGroup").activeSelf), "no commander chosen");
            MapGame.Click(MapGame.Field<UIEventListener>(screen, "_attackButtonEL"));
            Assert.True(_game.Run(() => _game.Server(() => _game.Me.Commander(1)["deployment_data"] != null)), "no march");
            Assert.Equal(tile.Point.X + ":" + tile.Point.Y, _game.Server(() => (string)_game.Me.Commander(1)["deployment_data"]["target_data"]["target_id"]));

            _game.Advance(600);
            Assert.True(_game.Run(() => realm.GetTile(tile.Point.X, tile.Point.Y).ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME, 40), "the tile is not held");
            _game.TapTile(tile.Point.X, tile.Point.Y);
            screen = _game.Screen<SendTileAttackScreen>();
            Assert.True(_game.Run(() => MapGame.Field<GameObject>(screen, "_returnButtonGroup").activeSelf), "no return offered");
            MapGame.Click(MapGame.Field<UIEventListener>(screen, "_returnButtonEL"));
            Assert.True(_game.Run(() => _game.Server(() => (int)_game.Me.Commander(1)["state"] == Player.RETURNING)), "the commander was not called home");
        }

        // An NPC's army marches on our kingdom (the operator's attack): the map asks for the battles under way and draws the
        // incoming army with its marker, and the HUD (past the map's visit: the realm's tower known) shows its incoming button; a
        // tap on the marker opens the army panel with the attacker's commander (commander_breakdown).
        // Our own march's marker opens the panel with its target column (the kingdom attacked, its districts).
        [Fact]
        public void AnIncomingArmyIsDrawnAndItsMarkerShowsTheAttackersCommander()
        {
            Player npc = _game.World.PlayerByName("Eastmere");
            _game.OpenMap();
            int commander = _game.Server(() => { npc.Attack(_game.Me, "KEEP"); return J.I(npc.Commanders.First(c => c["deployment_data"] != null)["id"]); });
            UIPathMarker marker = null;
            Assert.True(_game.Run(() => (marker = Object.FindObjectsOfType<UIPathMarker>().FirstOrDefault(m => m.PathMarkerData.IsIncoming())) != null, 40),
                "no incoming army on the map");
            MapGame.Click(marker);
            ArmyMarkerMainPanel panel = _game.Screen<ArmyMarkerMainPanel>();
            Assert.True(_game.Run(() => panel.IsInfoGotYet()), "no commander info");
            Assert.Equal(commander, ((CommanderMapData)panel.GetData()).Commander.CommanderId);
            Assert.True(MapGame.Field<MapCommanderInfo>(panel, "_enemyComanderInfo").gameObject.activeSelf);
            GameObject incoming = MapGame.Field<GameObject>(Object.FindObjectOfType<StatusDisplayHolder>(), "_incomingButton");
            Assert.True(_game.Run(() => incoming.activeInHierarchy), "the HUD shows no incoming attack");

            // Our own march's marker opens the panel with its target column: the kingdom attacked and its districts.
            _game.ReadyCommander(); // (the attack on us is over: its panel closes with its path)
            Assert.True(_game.Run(() => !panel.MapPanel.gameObject.activeInHierarchy, 40), "the incoming army's panel stayed open");
            int ours = _game.Server(() => { _game.Me.Attack(npc, "KEEP"); return J.I(_game.Me.Commanders.First(c => c["deployment_data"] != null)["id"]); });
            Assert.True(_game.Run(() => (marker = Object.FindObjectsOfType<UIPathMarker>().FirstOrDefault(m => m.PathMarkerData.Type == PathMarkerData.PathMarkerType.Travelling)) != null, 40),
                "no march of ours on the map");
            MapGame.Click(marker);
            ArmyMarkerTargetPanel target = _game.Screen<ArmyMarkerTargetPanel>();
            Assert.True(_game.Run(() => MapGame.Field<UILabel>(MapGame.Field<MapPlayerInfo>(target, "_playerInfo"), "_playerName").text == npc.Name), "the target is not shown");
            Assert.True(MapGame.Field<UISprite>(MapGame.Field<AttackTargetsWidget>(target, "_targetsWidget"), "_keepTarget").gameObject.activeSelf);
            _game.Server(() => { _game.Me.Recall(ours); return 0; }); // (the commander turns back, for the other tests)
            _game.ReadyCommander(); // (home again: its panel closes with its path, and the map's next tap is the next test's)
            Assert.True(_game.Run(() => !target.MapPanel.gameObject.activeInHierarchy, 40), "our march's panel stayed open");
        }

        // The kingdom menu's attack segment opens the attack screen; the player picks districts and attacks: the march
        // starts on the server and the screen closes. Back with a won streak, the screen offers to insure it, and the player does.
        [Fact]
        public void AnAttackOnAKingdomSendsTheCommanderAndItsStreakCanBeInsured()
        {
            Player target = _game.World.PlayerByName("Southfold");
            _game.ReadyCommander();
            AttackPlayerScreen screen = _game.OpenAttackScreen(target);
            Assert.Equal(target.Id, screen.TargetKingdomId);
            _game.Tap("_districtColliders[1]", () => true);
            _game.Tap("_districtColliders[4]", () => true);
            _game.Tap("_attackButton", () => _game.Server(() => _game.Me.Commander(1)["deployment_data"] != null));

            Assert.Equal(target.Id, _game.Server(() => (string)_game.Me.Commander(1)["deployment_data"]["target_data"]["target_id"]));
            Assert.Equal("FOOD_PRODUCTION,KEEP", _game.Server(() => (string)_game.Me.Commander(1)["deployment_data"]["target_data"]["districts"]));
            Assert.True(_game.Run(() => !screen.gameObject.activeInHierarchy), "the attack screen stayed open");

            _game.Advance(600);
            Assert.True(_game.Run(() => MapGame.Commander(1).Commander.State == CommanderState.IDLE
                && Belvevik.Tests.WorldMap.MapGame.Commander(1).KillStreak == 1, 40), "the commander did not come back with a streak");
            screen = _game.OpenAttackScreen(target);
            PremiumButton insure = screen.GetComponentsInChildren<PremiumButton>(true).Single();
            Assert.True(_game.Run(() => insure.gameObject.activeInHierarchy), "no insurance offered");
            MapGame.Click(MapGame.Field<UIEventListener>(insure, "_eventListener"));
            _game.ConfirmGold();
            Assert.True(_game.Run(() => _game.Server(() => J.Arr(_game.Me.Military["kill_streaks"]["insurance"]).Any(i => (int)i == 1))), "not insured");
            _game.Close(screen);
        }
    

        // The kingdom menu's scout segment opens the attack screen, whose scout button sends a scout: the silver is paid
        // and the screen shows the report, district by district (the keep's with its four resources).
        [Fact]
        public void AScoutShowsTheKingdomsDistricts()
        {
            Player target = _game.World.PlayerByName("Northwatch");
            int silver = _game.Server(() => _game.Me.Res("silver"));
            _game.ShowKingdomMenu(target);
            _game.Tap("RemoteScoutSegment", () => Object.FindObjectOfType<AttackPlayerScreen>() != null);
            AttackPlayerScreen screen = _game.Screen<AttackPlayerScreen>();
            ScoutingPrefabHolder scouting = screen.GetComponentsInChildren<ScoutingPrefabHolder>(true).Single();
            Assert.True(_game.Run(() => scouting.SendScoutButton.GetState() == UINetworkImageButton.State.kNormal), "no scout offered");
            _game.Tap("SendScoutButton", () => scouting.WasDetectedLabel.gameObject.activeInHierarchy);

            Assert.Equal(silver - 50, _game.Server(() => _game.Me.Res("silver")));
            Assert.Equal(target.Id, _game.Service<ScoutingService>().GetScoutReports()[0].TargetId);
            DistrictScoutInfo food = screen.GetComponentsInChildren<DistrictScoutInfo>(true)[1];
            Assert.Equal((_game.Server(() => target.Res("food")) / 5).ToString(), MapGame.Field<UILabel>(food, "_resourceCount").text);
            KeepDistrictScoutInfo keep = screen.GetComponentsInChildren<KeepDistrictScoutInfo>(true).Single();
            foreach (string res in new[] { "Food", "Ore", "Stone", "Timber" })
                Assert.Equal(Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumberToThousands(_game.Server(() => target.Res(res.ToLower())) / 5), MapGame.Field<UILabel>(keep, "_keep" + res).text);
            _game.Close(screen);
        }
    

        // A tap on a camp opens the camp attack screen with the commander chosen and its loot ready (the camp's loot_time
        // passed, on the server's clock moved on); its attack button sends him there.
        [Fact]
        public void AnAttackOnACampSendsTheCommanderThere()
        {
            _game.ReadyCommander();
            _game.OpenMap();
            Belvevik.Kotr.Model.Pve.Target camp = _game.Service<PveService>().GetCurrentTargets()[0];
            _game.TapTile(camp.Position.X, camp.Position.Y);
            SendPVEAttackScreen screen = _game.Screen<SendPVEAttackScreen>();
            Assert.True(_game.Run(() => MapGame.Field<GameObject>(screen, "_attackButtonGroup").activeSelf), "no commander chosen");
            Assert.True(MapGame.Field<GameObject>(screen, "_lootDropReadyGroup").activeSelf, "the camp's loot is not shown ready");
            _game.Tap("_attackButton", () => _game.Server(() => _game.Me.Commander(1)["deployment_data"] != null));

            Assert.Equal(camp.Id, _game.Server(() => (string)_game.Me.Commander(1)["deployment_data"]["target_data"]["target_id"]));
            Assert.True(_game.Run(() => !screen.gameObject.activeInHierarchy), "the camp screen stayed open");
            _game.Server(() => { _game.Me.Recall(1); return 0; }); // (the commander turns back, for the other tests)
        }
    }
}
