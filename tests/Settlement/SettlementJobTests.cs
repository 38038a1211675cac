using System;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using UnityEngine;
using Xunit;
using JNode = System.Text.Json.Nodes.JsonNode;
using Resources = Belvevik.Kotr.Model.Resources;

namespace Belvevik.Tests.Settlement
{
    // The settlement as a player plays them from the start, against the stand-in servers. Each test leaves the
    // shared game as another could find it (its screens closed), and reads its results as changes from what it saw first.
    [Collection("Settlement")]
    public class SettlementJobTests
    {
        const string Keep = "Settlement/KEEP", Food = "Settlement/FOOD_PRODUCTION";
        readonly SettlementGame _game;

        public SettlementJobTests(SettlementGame game) { _game = game; }

        static Resources Stock { get { return SettlementGame.Service<SettlementService>().GetCurrentResources(); } }

        int ServerRes(string name) { lock (_game.World.Lock) return _game.Player.Res(name); }

        JNode District(string id) { lock (_game.World.Lock) return _game.Player.Districts[id].DeepClone(); }

        // The overlay button of the building the district offers next (the card the player taps to build it).
        static GameObject BuildingButton(string upgradeId)
        {
            BuildingOverlayButton button = UnityEngine.Object.FindObjectsOfType<BuildingOverlayButton>().FirstOrDefault(b => b._status != null && b._status.ID == upgradeId && b._button.gameObject.activeInHierarchy);
            return button != null ? button._button.gameObject : null;
        }

        // The player closes the screens left open (each screen's own close does the same).
        void CloseScreens()
        {
            var screens = ClientSingleton.Instance.UIStateManager;
            for (int i = 0; i < 5 && screens.GetUIOverlayCount() > 0; i++)
            {
                screens.HideUI(screens.GetFromStack(screens.GetPanelIdOnTop()));
                _game.Run(() => false, 1);
            }
        }

        [Fact]
        public void Job4_TheSettlementShowsThePlayersKingdomDistrictsAndKeepsItsSessionAlive()
        {
            Assert.Equal(_game.Player.Name, SettlementGame.Text("PlayerInfo/_playerName"));
            Assert.Equal(_game.Player.Level.ToString(), SettlementGame.Text("PlayerInfo/_currentLevelDisplay"));

            // Each district's menu stands over it, with the building it offers next (from get_player_state's districts).
            Assert.NotNull(SettlementGame.Shown(Keep + "/KeepDistrictMenu(Clone)"));
            Assert.NotNull(SettlementGame.Shown("Settlement/CIVIC/CivicDistrictMenu(Clone)"));
            Assert.Contains("KEEP", JsonArrayOf(District("KEEP")["completed_upgrades"]));
            Assert.NotNull(BuildingButton("KEEP_lvl_2"));
            string produced = SettlementGame.Text(Food + "/ProducerDistrictMenu(Clone)/_producedTotal");
            Assert.Matches(@"^\d+ / " + string.Format("{0:N0}", (int)District("FOOD_PRODUCTION")["item_cap"]) + "$", produced);
            Assert.True(int.Parse(produced.Split(' ')[0]) >= (int)District("FOOD_PRODUCTION")["item_count"], produced);

            // The settlement's session tracker has kept the game session alive with the platform.
            string session;
            lock (_game.World.Lock) session = _game.World.InstanceSessions.Last(s => s.Value.Id == _game.Player.Id).Key;
            _game.Await(() => { lock (_game.World.Lock) return _game.World.TrackedSessions.ContainsKey(session); }, "the keep-alive of " + session);
        }

        bool ServerTask(string district, int item)
        {
            lock (_game.World.Lock) return _game.Player.Tasks.Any(t => (string)t["district_name"] == district && (int)t["item_id"] == item);
        }

        [Fact]
        public void Job5_TappingABuildingOffersItsUpgradeAndBuildStartsIt()
        {
            _game.FreeBuilders();
            int stone = ServerRes("stone");

            // The keep offers its next level: the player taps it, sees its costs and build time, and taps build.
            _game.Tap(BuildingButton("KEEP_lvl_2"));
            _game.Await(() => SettlementGame.Shown("PopupWindow(Clone)/BuildingScreen(Clone)") != null, "the building screen");
            Assert.Equal("2m", SettlementGame.Text("BuildingScreen(Clone)/_timeLeft"));
            Assert.Contains("320", UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.transform.parent.name == "SingleResource(Clone)").Select(l => l.text));
            _game.Tap("BuildingScreen(Clone)/_buildButton");

            // start_task: the server builds it and takes its cost, the builder queue holds it, the queue window shows it.
            _game.Await(() => ServerTask("KEEP", 2) && SettlementGame.Service<SettlementService>().GetQueueData().BuilderQueue.Count == 1, "KEEP_lvl_2 in the queues");
            Assert.Equal(stone - 320, ServerRes("stone"));
            Assert.Equal("KEEP_lvl_2", SettlementGame.Service<SettlementService>().GetQueueData().BuilderQueue[0].StringIdentifier);
            _game.Await(() => SettlementGame.Text("QueueWindow(Clone)/_holder/BuildSlotRow(Clone)/_labelOne") == "TRINITY_KEEP_KEEP_LVL_2", "the queue window's row");

            // With the only builder busy the wall's card offers the queues instead of building (the code's full-queue path).
            CloseScreens();
            _game.Tap(BuildingButton("KEEP_WALL"));
            _game.Await(() => SettlementGame.Shown("BuildingScreen(Clone)/_viewQueuesHolder/ViewQueuesButton(Clone)") != null, "the view-queues button");
            Assert.Null(SettlementGame.Shown("BuildingScreen(Clone)/_buildButtonGroup"));
            CloseScreens();
        }

        [Fact]
        public void Job6_HarvestingAProducerOrAllOfThemBringsInWhatTheyMade()
        {
            _game.Advance(600);
            int food = ServerRes("food");

            // The food district's collect button: harvest_district, the gain shown over it and added to the stock.
            _game.Tap(Food + "/ProducerDistrictMenu(Clone)/_collectButton");
            _game.Await(() => (SettlementGame.Text(Food + "/ProducerDistrictMenu(Clone)/_resourceLabel") ?? "").StartsWith("food +"), "the food gain");
            int gain = int.Parse(SettlementGame.Text(Food + "/ProducerDistrictMenu(Clone)/_resourceLabel").Substring("food +".Length));
            Assert.True(gain > 0);
            Assert.Equal(food + gain, ServerRes("food"));
            _game.Await(() => Stock.Food == food + gain, "the food in the model");

            // The pull-out panel's collect all harvests every producer holding something.
            _game.Advance(600);
            int stone = ServerRes("stone");
            _game.Tap("SettlementPulloutButton");
            _game.Tap("SettlementPulloutPanel(Clone)/_collectAllButton");
            _game.Await(() => ServerRes("stone") > stone && Stock.Stone == ServerRes("stone"), "the stone harvested");
            CloseScreens();
        }

        // The repair marker the given fires' UI shows over that building (its upgrade id), once its button answers taps, or null.
        static Smoke Fire(string ui, string upgradeId)
        {
            GameObject holder = SettlementGame.Shown(ui);
            return holder == null ? null : holder.GetComponentsInChildren<Smoke>().FirstOrDefault(s => s.UpgradeID == upgradeId
                && s._repairButton.gameObject.activeInHierarchy && s._repairButton.GetComponent<UIEventListener>()?.onClick != null);
        }

        [Fact]
        public void Job7_BurningBuildingsAndFallenWallsAreRepairedFromTheirMarkersAndThePulloutPanel()
        {
            // The keep's wall built, a neighbour's won attack sets the keep's and the food district's last buildings burning and drops the wall.
            _game.FreeBuilders();
            if (!JsonArrayOf(District("KEEP")["completed_upgrades"]).Contains("KEEP_WALL"))
            {
                SettlementGame.Service<DistrictService>().UpgradeDistrict("KEEP", "KEEP_WALL");
                _game.Await(() => ServerTask("KEEP", 21), "the wall's task");
                _game.FreeBuilders();
            }
            _game.Attacked("KEEP,FOOD_PRODUCTION");
            _game.Sync();
            string keepFire = (string)District("KEEP")["damaged_upgrades"][0], foodFire = (string)District("FOOD_PRODUCTION")["damaged_upgrades"][0];

            // The keep's fire: its marker's repair button (10 silver) sends repair_district; with less silver it is red and sends nothing.
            int silver = ServerRes("silver");
            Smoke fire = null;
            _game.Await(() => (fire = Fire("SettlementFires", keepFire)) != null, "the fire over " + keepFire);
            Assert.Equal("10", fire._costLabel.text);
            lock (_game.World.Lock) _game.Player.Resources["silver"] = 9;
            _game.Sync();
            _game.Await(() => fire._costLabel.color == Color.red, "the cost in red");
            _game.Tap(fire._repairButton.gameObject);
            _game.Sync();
            Assert.Single(District("KEEP")["damaged_upgrades"].AsArray());
            lock (_game.World.Lock) _game.Player.Resources["silver"] = silver;
            _game.Sync();
            _game.Tap(fire._repairButton.gameObject);
            _game.Await(() => District("KEEP")["damaged_upgrades"].AsArray().Count == 0, keepFire + " repaired");
            Assert.Equal(silver - 10, ServerRes("silver"));
            _game.Await(() => !fire.gameObject.activeInHierarchy, "the fire's marker gone");

            // The fallen wall's marker shows the larger of its costs (a fortieth of the wall's stone) and sends repair_wall.
            int stone = ServerRes("stone");
            Smoke wall = null;
            _game.Await(() => (wall = Fire("WallFires", "KEEP_WALL")) != null, "the marker of the keep's wall");
            Assert.Equal("5", wall._costLabel.text);
            _game.Tap(wall._repairButton.gameObject);
            _game.Await(() => { lock (_game.World.Lock) return (bool)_game.Player.Military["walls"]["KEEP"]["online"]; }, "the wall standing");
            Assert.Equal(stone - 5, ServerRes("stone"));

            // The pull-out panel's damage tab repairs every burning building left (the food district's).
            _game.Tap("SettlementPulloutButton");
            _game.Tap("SettlementPulloutPanel(Clone)/_repairTab");
            Assert.NotNull(SettlementGame.Shown("SettlementPulloutPanel(Clone)/_foodBuildingsFire"));
            _game.Tap("SettlementPulloutPanel(Clone)/_repairBuildingsButton");
            _game.Await(() => District("FOOD_PRODUCTION")["damaged_upgrades"].AsArray().Count == 0, foodFire + " repaired");
            _game.Await(() => SettlementGame.Shown("SettlementPulloutPanel(Clone)/_foodBuildingsFire") == null, "the panel's food fire out");
            CloseScreens();
        }

        // Rule: the pull-out panel charges 10 silver a burning building, and for each fallen wall a fortieth (rounded down) of the
        // stone and timber of the district's latest wall level (FOOD_PRODUCTION_WALL_lvl_2: 400, 300; STONE_PRODUCTION_WALL: 200, 150).
        [Fact]
        public void RepairCostsAreTenSilverABuildingAndAFortiethOfEachFallenWallsLatestLevel()
        {
            string[] districts = { "FOOD_PRODUCTION", "STONE_PRODUCTION", "ORE_PRODUCTION" };
            JNode[] saved;
            lock (_game.World.Lock)
            {
                saved = districts.Select(d => _game.Player.Districts[d].DeepClone()).Append(_game.Player.Military["walls"].DeepClone()).ToArray();
                foreach (string d in districts) _game.Player.Districts[d]["damaged_upgrades"] = new System.Text.Json.Nodes.JsonArray(d);
                foreach (var (d, walls) in new[] { ("FOOD_PRODUCTION", new[] { "_WALL", "_WALL_lvl_2" }), ("STONE_PRODUCTION", new[] { "_WALL" }) })
                {
                    foreach (string w in walls) _game.Player.Districts[d]["completed_upgrades"].AsArray().Add(d + w);
                    _game.Player.Military["walls"][d]["level"] = walls.Length;
                    _game.Player.Military["walls"][d]["online"] = false;
                }
            }
            try
            {
                _game.Sync();
                _game.Tap("SettlementPulloutButton");
                _game.Tap("SettlementPulloutPanel(Clone)/_repairTab");
                ResourcesWidget[] costs = SettlementGame.Shown("SettlementPulloutPanel(Clone)/_repairArea").GetComponentsInChildren<ResourcesWidget>();
                Func<ResourcesWidget, string> shown = w => string.Join(" ", w.GetComponentsInChildren<UILabel>().Where(l => l.name == "_amountLabel").Select(l => l.text));
                Assert.Equal("30", shown(costs[0]));
                Assert.Equal("10 15", shown(costs[1])); // timber, stone
            }
            finally
            {
                lock (_game.World.Lock)
                {
                    for (int i = 0; i < districts.Length; i++) _game.Player.Districts[districts[i]] = saved[i];
                    _game.Player.Military["walls"] = saved[districts.Length];
                }
                _game.Sync();
                CloseScreens();
            }
        }

        // Rule: a producer's stock is the server's last count plus its rate over the time since then (on the server's clock),
        // rounded down and capped: 100.5 + 10 h x 0.0001 a ms = 3700; 990 + 3600 stops at the cap of 1000.
        [Fact]
        public void AProducersStockGrowsByItsRateSinceTheServersLastCountRoundedDownUpToItsCap()
        {
            var set = new[] { ("FOOD_PRODUCTION", 100.5, 10000), ("TIMBER_PRODUCTION", 990.0, 1000) };
            JNode[] saved;
            lock (_game.World.Lock)
            {
                saved = set.Select(d => _game.Player.Districts[d.Item1].DeepClone()).ToArray();
                foreach (var (d, count, cap) in set)
                {
                    _game.Player.Districts[d]["item_count"] = count;
                    _game.Player.Districts[d]["item_cap"] = cap;
                    _game.Player.Districts[d]["production_per_ms"] = 0.0001;
                    _game.Player.Districts[d]["date_modified"] = StandIn.Servers.J.Ts(_game.World.Now.AddHours(-10));
                }
            }
            try
            {
                _game.Sync();
                _game.Await(() => SettlementGame.Text(Food + "/ProducerDistrictMenu(Clone)/_producedTotal") == string.Format("{0:N0} / {1:N0}", 3700, 10000), "the food's stock");
                _game.Await(() => SettlementGame.Text("Settlement/TIMBER_PRODUCTION/ProducerDistrictMenu(Clone)/_producedTotal") == string.Format("{0:N0} / {0:N0}", 1000), "the timber's stock at its cap");
            }
            finally
            {
                lock (_game.World.Lock) for (int i = 0; i < set.Length; i++) _game.Player.Districts[set[i].Item1] = saved[i];
                _game.Sync();
                _game.Await(() => (SettlementGame.Text(Food + "/ProducerDistrictMenu(Clone)/_producedTotal") ?? "").EndsWith(string.Format(" / {0:N0}", (int)saved[0]["item_cap"])), "the food's stock as before");
            }
        }

        [Fact]
        public void Job8_TheQueueWindowSpeedsUpCollectsAndUnlocksSlots()
        {
            _game.FreeBuilders();
            SettlementService settlement = SettlementGame.Service<SettlementService>();
            settlement.GetQueueData();
            SettlementGame.Service<DistrictService>().UpgradeDistrict("STONE_PRODUCTION", "STONE_PRODUCTION_lvl_2");
            _game.Await(() => settlement.GetQueueData().BuilderQueue.Count == 1, "a building in the queue");

            // The side bar opens the queue window; the row's free speed-up (within payment_time_limit) finishes it for no gold (speedup_task).
            _game.Tap("QueueHolder/_sideBar/_eventListener");
            const string row = "QueueWindow(Clone)/_holder/BuildSlotRow(Clone)";
            _game.Await(() => SettlementGame.Text(row + "/_labelOne") == "TRINITY_STONE_PRODUCTION_STONE_PRODUCTION_LVL_2", "the row of the task");
            int goldBefore = ServerRes("premium_currency");
            _game.Tap(row + "/PremiumbuttonWidget(Clone)/_button/_eventListener");
            _game.Await(() => settlement.GetQueueData().BuilderQueue.Count == 0, "the task sped up");
            Assert.Contains("STONE_PRODUCTION_lvl_2", JsonArrayOf(District("STONE_PRODUCTION")["completed_upgrades"]));
            Assert.Equal(goldBefore, ServerRes("premium_currency"));

            // A task past its time is collected from its row (awk_task).
            SettlementGame.Service<DistrictService>().UpgradeDistrict("ORE_PRODUCTION", "ORE_PRODUCTION_lvl_2");
            _game.Await(() => settlement.GetQueueData().BuilderQueue.Count == 1, "a second building in the queue");
            _game.Advance(3600);
            _game.Sync();
            _game.Tap(row + "/CollectGroup/_collectButton");
            _game.Await(() => settlement.GetQueueData().BuilderQueue.Count == 0, "the task collected");
            Assert.Contains("ORE_PRODUCTION_lvl_2", JsonArrayOf(District("ORE_PRODUCTION")["completed_upgrades"]));

            // The add button buys a builder at its shown price, after the gold confirmation (unlock_queue_slot).
            int builders = settlement.GetQueueData().NumBuilders, gold = ServerRes("premium_currency");
            int price = settlement.GetQueueData().GetNextBuilderCost();
            _game.Tap("QueueWindow(Clone)/_holder/BuildSlotAdd(Clone)/_expandedHolder/PremiumbuttonWidget(Clone)/_button/_eventListener");
            _game.Tap("ConfirmGoldScreen(Clone)/_confirmButton");
            _game.Await(() => settlement.GetQueueData().NumBuilders == builders + 1, "a builder more");
            Assert.Equal(gold - price, ServerRes("premium_currency"));
            lock (_game.World.Lock) Assert.Equal(builders + 1, (int)_game.Player.Kingdom["num_builders"]);
            // The player closes the screens; with none open, a popup tells of each building done (the ore's the last): he closes
            // each by its button.
            const string popup = "PopupWindow(Clone)/BuildingReadyPopup(Clone)/_buildingName", ore = "TRINITY_ORE_PRODUCTION_ORE_PRODUCTION_lvl_2";
            var screens = ClientSingleton.Instance.UIStateManager;
            string shown = null;
            for (int i = 0; i < 8 && shown != ore; i++)
                if (_game.Run(() => (shown = SettlementGame.Text(popup)) != null, 2)) _game.Tap("PopupWindow(Clone)/_listener");
                else screens.HideUI(screens.GetFromStack(screens.GetPanelIdOnTop()));
            Assert.Equal(ore, shown);
        }

        [Fact]
        public void Job9_TheMarketTradesResourcesForSilverAndSellsFillsForGold()
        {
            // The civic district's button opens the market on its trade page (mode 0).
            _game.Tap("Settlement/CIVIC/CivicDistrictMenu(Clone)/_button");
            _game.Await(() => SettlementGame.Shown("MarketTradeScreen(Clone)/_tradeResourcesGroup") != null, "the market's trade page");
            Assert.Equal("100", SettlementGame.Text("MarketTradeScreen(Clone)/_tradeQtyLabel"));

            // Trading 100 ore gives the silver its row shows (buy_silver).
            int ore = ServerRes("ore"), silver = ServerRes("silver");
            TradeResourcesRow oreRow = UnityEngine.Object.FindObjectsOfType<TradeResourcesRow>().Last(r => r.transform.Find("_resSingleResource/_icon").GetComponent<UISprite>().spriteName == "icon_18px_ore");
            int shown = int.Parse(oreRow.transform.Find("_qtySilverLabel").GetComponent<UILabel>().text);
            oreRow.transform.Find("_buyButton/_buyButtonListener").gameObject.SendMessage("OnClick");
            _game.Await(() => ServerRes("ore") == ore - 100 && Stock.Silver == silver + shown, "the ore sold");
            Assert.Equal(silver + shown, ServerRes("silver"));

            // The fill page sells the cheapest tier shown first for gold, after the confirmation (buy_res).
            int gold = ServerRes("premium_currency"), silverNow = ServerRes("silver");
            _game.Tap("MarketTradeScreen(Clone)/_buyTab");
            _game.Tap("MarketTradeScreen(Clone)/_column/FillResourcesRow(Clone)/PremiumbuttonWidget(Clone)/_button/_eventListener");
            _game.Tap("ConfirmGoldScreen(Clone)/_confirmButton");
            _game.Await(() => ServerRes("premium_currency") < gold, "the fill bought");
            Assert.True(ServerRes("silver") > silverNow);
            CloseScreens();
        }

        [Fact]
        public void Job10_TheSigilScreenSavesThePlayersNewSigil()
        {
            // The player's sigil on the HUD opens the sigil creator, showing the sigil the player has (the default one).
            _game.Tap("PlayerSigil");
            _game.Await(() => SettlementGame.Shown("SigilCreatorScreen(Clone)/DragPanelShape") != null, "the sigil screen");
            GameObject shapes = SettlementGame.Shown("SigilCreatorScreen(Clone)/DragPanelShape");
            string before = ClientSingleton.Instance.SigilManager.GetPlayerSigilConfig().Shape.SpriteName;
            int shown = shapes.GetComponent<UIDraggablePanel>().GetCurrentIndex();
            Assert.Equal(shapes.GetComponent<UIAtlasSpritesGrid>().GetAtlasSpriteIndexByName(before), shown);

            // The player drags the shape's colours a colour on: the picker settles on the colour the drag ends nearest.
            UIDraggablePanel colours = SettlementGame.Shown("SigilCreatorScreen(Clone)/DragPanelShapeColor").GetComponent<UIDraggablePanel>();
            int colour = colours.GetCurrentIndex();
            colours.Press(true);
            colours.Drag(new Vector2(-230f, 0f));
            colours.Press(false);
            Assert.Equal(colour + 1, colours.GetCurrentIndex());
            Color want = colours.transform.GetChild(colour + 1).GetComponent<UISprite>().color;

            // The next shape, then accept: update_sigil saves the new sigil, the screen closes.
            _game.Tap("SigilCreatorScreen(Clone)/_nextShapeButton");
            string picked = shapes.GetComponent<UIAtlasSpritesGrid>().GetAtlasSpriteNameByIndex(shown + 1);
            _game.Tap("SigilCreatorScreen(Clone)/_acceptButton");
            _game.Await(() => { lock (_game.World.Lock) return ((string)_game.Player.Kingdom["sigil"] ?? "").Split('#')[1].Split('|').ElementAtOrDefault(2) == picked; }, "the sigil saved");
            Assert.Equal(picked, ClientSingleton.Instance.SigilManager.GetPlayerSigilConfig().Shape.SpriteName);
            Color saved = ClientSingleton.Instance.SigilManager.GetPlayerSigilConfig().Shape.Color; // (the colour dragged to, saved with it)
            Assert.Equal((want.r, want.g, want.b), (saved.r, saved.g, saved.b));
            _game.Await(() => SettlementGame.Shown("SigilCreatorScreen(Clone)") == null, "the sigil screen closed");
            _game.Sync();
            Assert.Equal(picked, Belvevik.Kotr.Sigil.SigilConfigConverter.StringToSigilConfig(SettlementGame.Service<SettlementService>().GetOurSigilConfig()).Shape.SpriteName);
        }

        [Fact]
        public void Job23_TheHudShowsAnArmyMarchingOnTheKingdom()
        {
            // A neighbour's army marches on the kingdom (the operator's attack): the HUD's incoming label counts down to it while it
            // marches (within the watchtower's warning time), on its incoming button, whose tap opens the defences.
            StandIn.Servers.Player npc = _game.World.PlayerByName("Eastmere");
            Assert.Null(SettlementGame.Shown("_incomingButton"));
            lock (_game.World.Lock) npc.Attack(_game.Player, "KEEP");
            UILabel incoming = (UILabel)typeof(StatusDisplayHolder).GetField("_incomingLabel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(UnityEngine.Object.FindObjectOfType<StatusDisplayHolder>());
            _game.Await(() => { lock (_game.World.Lock) return incoming.text != "" && npc.Commanders.Any(c => (int)c["state"] == StandIn.Servers.Player.TRAVELLING); },
                "the incoming army on the HUD", 40);
            _game.Await(() => SettlementGame.Shown("_incomingButton") != null, "the HUD's incoming button");
            _game.Tap("_incomingButton/_incomingListener");
            _game.Await(() => ClientSingleton.Instance.UIStateManager.IsShowing("DefensesScreen"), "the defences opened from the incoming button");
            CloseScreens();
            lock (_game.World.Lock) npc.Recall((int)npc.Commanders.First(c => (int)c["state"] == StandIn.Servers.Player.TRAVELLING)["id"]); // (it turns back, for the other tests)
        }

        static string[] JsonArrayOf(JNode node) { return node.AsArray().Select(n => (string)n).ToArray(); }
    }
}
