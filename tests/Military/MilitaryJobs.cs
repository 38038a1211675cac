using System;
using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.MilitaryJobs
{
    // Troops and commanders as a player does them: from the settlement's side bar, against the stand-in servers.
    [Collection("Military")]
    public class MilitaryJobs
    {
        readonly Game _game;

        public MilitaryJobs(MilitaryGame game) { _game = game.Game; }

        [Fact]
        public void TrainTroops()
        {
            // The troops screen, from the side bar; the recruit column of unit 1 (spearmen, unlocked by the keep).
            RecruitColumn column = Open<RecruitColumn>("02-Troops", "MilitaryScreen", c => c.UnitId == 1);
            NumberInput amount = column.GetComponentInChildren<NumberInput>();
            Click(amount, "_plusButton");
            int count = amount.CurrentValue, silver = Server(p => p.Res("silver")), tasks = Server(p => p.Tasks.Count);
            Assert.True(count >= 2, "the + button did not raise the amount");

            Click(column.GetComponentInChildren<TimeButton>(), "_button");
            Assert.True(_game.Run(() => Server(p => p.Tasks.Count) > tasks, 20), "no recruit task was started");

            var task = Server(p => p.Tasks.Last());
            Assert.Equal((1, 1, count), (J.I(task["queue"]), J.I(task["item_id"]), J.I(task["item_count"])));
            UnitSpec spec = Game.Service<MilitaryService>().GetUnitSpec(1);
            Assert.Equal(silver - count * spec.SilverCost, Server(p => p.Res("silver")));
            Assert.True(_game.Run(() => Game.Service<SettlementService>().GetQueueData().RecruiterQueue.Any(q => q.ItemId == 1 && q.ItemCount == count), 20));
            Assert.True(_game.Run(() => !Ui.IsShowing("MilitaryScreen"), 5), "the troops screen stayed open");
        }

        [Fact]
        public void ResearchEquipment()
        {
            // The troops screen's equipment tab opens on unit 1, whose first pieces (prerequisite -1) a new player owns;
            // the player taps the piece that follows 101 (a weapon) and the column offers its research.
            BelvevikTabWidget tab = Open<BelvevikTabWidget>("02-Troops", "MilitaryScreen", t => t.Data.label == "military_screen_equipment".Localize());
            tab.gameObject.SendMessage("OnClick");
            EquipmentStatusButton next = null;
            Assert.True(_game.Run(() => (next = Find<EquipmentStatusButton>(b => b.Upgradeable)) != null, 10), "no piece to research");
            Equipment piece = next.Equipment;
            Assert.Equal(101, piece.PreReqId);
            Click(next, "_touchEventListener");
            EquipmentInfoColumn info = Find<EquipmentInfoColumn>(c => true);
            Assert.True(_game.Run(() => Label(info, "_name") == ("eq_" + piece.Id + "_title").Localize() && info.GetComponentInChildren<TimeButton>() != null, 5),
                "the column does not offer its research");
            int silver = Server(p => p.Res("silver")), tasks = Server(p => p.Tasks.Count);

            Click(info.GetComponentInChildren<TimeButton>(), "_button");
            Assert.True(_game.Run(() => Server(p => p.Tasks.Count) > tasks, 20), "no research task was started");
            var task = Server(p => p.Tasks.Last());
            Assert.Equal((2, piece.Id), (J.I(task["queue"]), J.I(task["item_id"])));
            Assert.Equal(silver - piece.SilverCost, Server(p => p.Res("silver")));
            Assert.True(_game.Run(() => Game.Service<MilitaryService>().IsEquipmentResearching(piece.Id) && Active(info, "_inProgressGroup"), 20),
                "the equipment column does not show the research in progress");

            // On the archers' tab, 203 follows 202, which the player does not own: the column offers no research, queues or buying.
            Find<BelvevikTabWidget>(t => t.Data.label == "unit_TRINITY_UNIT_short_2".Localize()).gameObject.SendMessage("OnClick");
            EquipmentStatusButton locked = null;
            Assert.True(_game.Run(() => (locked = Find<EquipmentStatusButton>(b => b.Equipment?.Id == 203)) != null, 10), "no archers' piece 203");
            Click(locked, "_touchEventListener");
            Assert.True(_game.Run(() => Label(info, "_name") == "eq_203_title".Localize() && Active(info, "_cannotResearchGroup"), 5), "the column does not show 203");
            Assert.Equal((null, null, null), (info.GetComponentInChildren<TimeButton>(), info.GetComponentInChildren<ViewQueuesButton>(), info.GetComponentInChildren<BuyResourcesButton>()));
            Close("MilitaryScreen");
        }

        [Fact]
        public void CommanderBuysTheNextLevel()
        {
            // Commander 1 (level 2) is back from battles with 500 experience: 80 % of level 3's 600, so the rest may be bought for gold
            // (the server's state after them); the game sees it at its next sync.
            lock (_game.World.Lock)
            {
                _game.Player.Commander(1)["exp"] = 500;
                _game.Player.Commander(1)["level_up_cost"] = new JsonObject { ["gold_cost"] = 10, ["can_buy"] = true, ["next_level_xp"] = 600 };
            }
            Sync();
            Assert.Equal(500, Game.Service<CommanderService>().GetCommander(1).Commander.Exp);
            int gold = Server(p => p.Res("premium_currency"));

            // The card's level panel opens the next-level popup; its gold button, confirmed, buys the level.
            CommanderVisuals card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_1".Localize());
            Click(card.GetComponentInChildren<CommanderInfo>(), "_nextLevelButton");
            PremiumButton buy = null;
            Assert.True(_game.Run(() => (buy = Find<CommanderNextLevelPopup>(p => true)?.GetComponentInChildren<PremiumButton>()) != null, 10), "no next-level popup");
            Assert.Equal(10, buy.PremiumValue);
            _game.Run(() => false, 0.2);
            Click(buy, "_eventListener");
            ConfirmGoldScreen confirm = null;
            Assert.True(_game.Run(() => (confirm = Find<ConfirmGoldScreen>(c => true)) != null, 10), "the gold was not to be confirmed");
            _game.Run(() => false, 0.2);
            Click(confirm, "_confirmButton");

            Assert.True(_game.Run(() => Game.Service<CommanderService>().GetCommander(1).Level.Id == 3, 20), "commander 1 did not reach level 3");
            Assert.Equal((600, gold - 10), Server(p => (J.I(p.Commander(1)["exp"]), p.Res("premium_currency"))));
            Close("CommandersScreen");
        }

        [Fact]
        public void CommanderArmyHealAndSpeedUp()
        {
            // Commander 1 is back from a lost battle with 4 spearmen injured (the server's state after it); the game sees it at its sync.
            lock (_game.World.Lock)
            {
                JsonObject c = _game.Player.Commander(1);
                c["army"]["troops"][0]["injured_count"] = 4;
                c["is_injured"] = true;
                c["healing_costs"] = new JsonObject { ["food_cost"] = 20, ["wood_cost"] = 0, ["silver_cost"] = 8, ["ore_cost"] = 0, ["time"] = 40 };
            }
            Sync();
            Assert.True(Game.Service<CommanderService>().GetCommander(1).Commander.IsInjured);
            int silver = Server(p => p.Res("silver")), food = Server(p => p.Res("food")), healthy = Server(p => J.I(p.Commander(1)["army"]["troops"][0]["count"]));

            // The army panel's status offers healing for the resources; then the silver speed-up finishes it.
            CommanderVisuals card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_1".Localize());
            Click(card, "_pictureListener");
            TimeButton heal = null;
            Assert.True(_game.Run(() => (heal = Find<CommanderStatus>(s => true)?.GetComponentInChildren<TimeButton>()) != null, 10), "no heal button");
            _game.Run(() => false, 0.3);
            Click(heal, "_button");
            Assert.True(_game.Run(() => Server(p => J.B(p.Commander(1)["is_healing"])), 20), "the healing did not start");
            Assert.Equal((silver - 8, food - 20), Server(p => (p.Res("silver"), p.Res("food"))));

            SilverSpeedupButton speedup = null;
            Assert.True(_game.Run(() => Game.Service<CommanderService>().GetCommander(1).Commander.IsHealing
                && (speedup = Find<SilverSpeedupButton>(b => b.PremiumValue > 0)) != null, 20), "no silver speed-up for the healing");
            int cost = speedup.PremiumValue;
            _game.Run(() => false, 0.3);
            Click(speedup, "_eventListener");
            Assert.True(_game.Run(() => Server(p => !J.B(p.Commander(1)["is_healing"])), 20), "the healing was not sped up");
            Assert.Equal((healthy + 4, silver - 8 - cost), Server(p => (J.I(p.Commander(1)["army"]["troops"][0]["count"]), p.Res("silver"))));
            Assert.True(_game.Run(() => !Game.Service<CommanderService>().GetCommander(1).Commander.IsHealing, 20), "the game still shows the healing");
            CommanderStatus status = Find<CommanderStatus>(s => true);
            Assert.True(_game.Run(() => !Active(status, "_healProgressBar") && !Active(status, "_healProgressBarLabel"), 10), "the healed commander's status keeps its healing bar");
            Close("CommandersScreen");
        }

        [Fact]
        public void DisbandTroops()
        {
            // The troops screen, from the side bar, holds the troop assignment panel beside the recruit columns: its row of unit 1.
            TroopInfoGridElement row = Open<TroopInfoGridElement>("02-Troops", "MilitaryScreen", r => r.UnitId == 1);
            int pool = Server(p => J.I(p.Military["troop_pool"]["1"]["count"]));
            Assert.Equal(L10NUtils.LocalizeNumber(pool), Label(row, "_reserveLabel"));

            // The row's disband button opens the popup on one spearman; the player adds one more and disbands them.
            Click(row, "_disbandButton");
            DisbandTroopPopup popup = null;
            Assert.True(_game.Run(() => Ui.IsShowing("DisbandTroopPopup") && (popup = Find<DisbandTroopPopup>(p => true)) != null, 10), "the disband popup did not show");
            _game.Run(() => false, 0.2);
            NumberInput amount = popup.GetComponentInChildren<NumberInput>();
            // A number typed past the reserve shows the reserve, also once the amount is already there; then the player types 1 again.
            UIInput field = amount.GetComponentInChildren<UIInput>();
            void Type(int number) { field.SendMessage("OnInput", new string('\b', field.text.Length) + number + "\n", SendMessageOptions.DontRequireReceiver); }
            Type(pool + 1);
            Type(pool + 5);
            Assert.Equal((pool, L10NUtils.LocalizeNumber(pool)), (amount.CurrentValue, field.text));
            Type(1);
            Click(amount, "_plusButton");
            Assert.Equal(2, amount.CurrentValue);
            Click(popup, "_disbandButton");

            Assert.True(_game.Run(() => Server(p => J.I(p.Military["troop_pool"]["1"]["count"])) == pool - 2, 20), "no troops were disbanded");
            Assert.True(_game.Run(() => !Ui.IsShowing("DisbandTroopPopup") && Label(row, "_reserveLabel") == L10NUtils.LocalizeNumber(pool - 2), 10),
                "the popup stayed open or the panel shows the old reserve");
            Assert.Equal(pool - 2, Game.Service<MilitaryService>().GetNumAvailableUnits(1));
            Close("MilitaryScreen");
        }

        [Fact]
        public void CommanderRosterUnlockActivateDeactivate()
        {
            // The commanders screen, from the side bar, on its roster; the card of commander 2 (locked, 100 silver).
            CommanderService commanders = Game.Service<CommanderService>();
            CommanderVisuals card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_2".Localize());
            int silver = Server(p => p.Res("silver"));

            Click(card, "_enlistButton");
            Assert.True(_game.Run(() => !commanders.GetCommander(2).IsLocked, 20), "commander 2 was not unlocked");
            Assert.Equal(silver - 100, Server(p => p.Res("silver")));
            Assert.True(_game.Run(() => Active(card, "_addButton"), 5), "the card offers no roster slot");

            Click(card, "_addButton");
            Assert.True(_game.Run(() => commanders.CommanderIsRostered(2) && Active(card, "_removeButton"), 20), "commander 2 was not put on the roster");
            Assert.Contains(2, Server(p => J.Arr(p.Military["commander_roster"]).Select(J.I).ToList()));

            // Closed, the screen leaves the HUD's commanders bar showing commander 2; opened again, its card takes him off the roster.
            Close("CommandersScreen");
            Assert.True(_game.Run(() => Find<HUDCommanderStatusButton>(b => b.CommanderId == 2) != null, 10), "the HUD bar does not show commander 2");
            card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_2".Localize());
            Click(card, "_removeButton");
            Assert.True(_game.Run(() => !commanders.CommanderIsRostered(2) && Active(card, "_addButton"), 20), "commander 2 stayed on the roster");
            Assert.DoesNotContain(2, Server(p => J.Arr(p.Military["commander_roster"]).Select(J.I).ToList()));
            Close("CommandersScreen");
        }

        [Fact]
        public void CommanderArmyEditSquad()
        {
            // The commanders screen's card of commander 1 (20 spearmen in slot 0, 10 archers in slot 1): its picture opens the army panel.
            CommanderVisuals card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_1".Localize());
            Click(card, "_pictureListener");
            CommanderArmyPanel panel = null;
            Assert.True(_game.Run(() => (panel = Find<CommanderArmyPanel>(p => p.CurrentCommanderId == 1)) != null, 10), "the army panel did not show commander 1");
            int pool = Server(p => J.I(p.Military["troop_pool"]["1"]["count"]));

            // The player taps slot 0 of the troop grid, takes one spearman out with "-" and confirms.
            TroopGridButton slot = null;
            Assert.True(_game.Run(() => (slot = panel.GetComponentsInChildren<TroopGridButton>().FirstOrDefault()) != null, 10), "no troop grid");
            Click(slot, "_troopButton");
            ModifySlotWidget modify = null;
            Assert.True(_game.Run(() => (modify = Find<ModifySlotWidget>(m => m.GetComponentInChildren<NumberInput>().CurrentValue == 20)) != null, 10), "the slot editor did not show 20 spearmen");
            Click(modify.GetComponentInChildren<NumberInput>(), "_minusButton");
            Click(modify, "_confirmButton");

            Assert.True(_game.Run(() => Game.Service<CommanderService>().GetCommander(1).Commander.Army.TroopSlots[0].Count == 19, 20), "the squad was not updated");
            Assert.Equal(19, Server(p => J.I(p.Commander(1)["army"]["troops"][0]["count"])));
            Assert.Equal(pool + 1, Server(p => J.I(p.Military["troop_pool"]["1"]["count"])));
            Assert.True(_game.Run(() => !modify.gameObject.activeInHierarchy && slot.gameObject.activeInHierarchy, 5), "the panel did not go back to its troop grid");
            Close("CommandersScreen");
        }

        [Fact]
        public void DefensesAssignAndRemoveACommander()
        {
            // The player enlists commander 3 and puts him on the roster (the commanders screen, as in the roster test).
            Func<CommanderVisuals, bool> third = c => Label(c, "_commanderName") == "commander_name_CMD_3".Localize();
            CommanderVisuals card = Open("01-Commanders", "CommandersScreen", third);
            Click(card, "_enlistButton");
            // Unlocked, the roster's list shows him on another card.
            Assert.True(_game.Run(() => (card = Find<CommanderVisuals>(c => third(c) && Active(c, "_addButton"))) != null, 20), "commander 3 was not unlocked");
            Click(card, "_addButton");
            Assert.True(_game.Run(() => Game.Service<CommanderService>().CommanderIsRostered(3), 20), "commander 3 was not put on the roster");
            Close("CommandersScreen");

            // The defenses screen, from the side bar; its commanders bar picks the rostered commander 1 at home.
            DefensesPlayerScreen screen = Open<DefensesPlayerScreen>("03 - Defences", "DefensesScreen", d => true);
            DistrictDefenderPad keep = Find<DistrictDefenderPad>(d => d.DistrictId == "KEEP"), farm = Find<DistrictDefenderPad>(d => d.DistrictId == "FOOD_PRODUCTION");
            Assert.Equal(-1, keep.CommanderId);

            // The player taps a commander on the screen's commanders bar, then a district: commander 1 defends the keep (defensive slot 0).
            void Defend(int id, string district)
            {
                HUDCommanderStatusButton commander = null;
                Assert.True(_game.Run(() => (commander = screen.GetComponentsInChildren<HUDCommanderStatusButton>().FirstOrDefault(b => b.CommanderId == id)) != null, 10));
                Tap(commander.gameObject);
                Tap(Child(screen, district + "_Collider").gameObject);
            }
            Defend(1, "KEEP");
            Assert.True(_game.Run(() => keep.CommanderId == 1, 20), "the keep shows no defender");
            Assert.Equal(1, Server(p => J.I(p.Military["defences"]["commander_roster"][0])));
            Assert.Equal(1, Game.Service<DefenseService>().GetDefendingCommanders()["KEEP"].Id);
            Assert.Equal("commander_name_CMD_1".Localize().ToUpperDigit(), Label(Child(screen, "KEEP_Info"), "_commanderName"));

            // The commanders bar's action tab of a defending commander offers "remove from defenses".
            CommanderActionButton remove = null;
            Assert.True(_game.Run(() => (remove = Find<CommanderActionButton>(b => b.GetAction() == CommanderActionButton.CommanderActions.RemoveFromDefenses)) != null, 10),
                "no remove button for the defender " + string.Join(",", screen.GetComponentsInChildren<CommanderActionButton>(true).Select(b => b.GetAction() + ":" + b.gameObject.activeInHierarchy)) + " state=" + Game.Service<CommanderService>().GetCommander(1).Commander.State);
            remove.gameObject.SendMessage("OnClick");
            Assert.True(_game.Run(() => keep.CommanderId == -1, 20), "the keep still shows its defender");
            Assert.Equal(0, Server(p => J.I(p.Military["defences"]["commander_roster"][0])));
            Assert.Empty(Game.Service<DefenseService>().GetDefendingCommanders());

            // Commanders 1 and 3 defend the keep and the farm; "clear all" takes both off, on the screen and on the server.
            Defend(1, "KEEP");
            Assert.True(_game.Run(() => keep.CommanderId == 1, 20), "the keep shows no defender");
            Defend(3, "FOOD_PRODUCTION");
            Assert.True(_game.Run(() => farm.CommanderId == 3, 20), "the farm shows no defender");
            Click(screen, "_clearAllButton");
            string none = "no_commander".Localize();
            Assert.True(_game.Run(() => Label(Child(screen, "KEEP_Info"), "_commanderName") == none && Label(Child(screen, "FOOD_PRODUCTION_Info"), "_commanderName") == none, 20),
                "the screen still shows defenders");
            Assert.All(Server(p => J.Arr(p.Military["defences"]["commander_roster"]).Select(J.I).ToList()), id => Assert.Equal(0, id));
            Close("DefensesScreen");
        }

        [Fact]
        public void RecallACommanderOnTheMarch()
        {
            // The world map (HUD button); commander 1 sent on a camp with its attack screen: his march's marker offers his recall.
            _game.Run(() => Time.time > TransitionManager._lastTransitionTime + TransitionManager._cooldown + 1.5);
            Assert.True(_game.Tap("_worldMapImageButton", () => Find<WorldMapManager>(m => m.PathManager != null && m.PathManager.PathFinderReady) != null, 30), "no world map");
            Belvevik.Kotr.Model.Pve.Target camp = Game.Service<PveService>().GetCurrentTargets()[0];
            typeof(WorldMapManager).Assembly.GetType("Belvevik.Kotr.Events.MapControl").GetMethod("TriggerOnTileTapped")
                .Invoke(null, new object[] { new Belvevik.Kotr.Model.WorldMap.MapPoint(camp.Position.X, camp.Position.Y) });
            Assert.True(_game.Run(() => Find<SendPVEAttackScreen>(s => Active(s, "_attackButtonGroup")) != null, 20), "no camp attack screen with the commander");
            Assert.True(_game.Tap("_attackButton", () => Server(p => p.Commander(1)["deployment_data"] != null), 20), "no march");

            Func<bool, UIPathMarker> marker = back => Find<UIPathMarker>(m => m.PathMarkerData?.CommanderData?.Id == 1 && m.PathMarkerData.IsReturning() == back);
            Assert.True(_game.Run(() => marker(false) != null, 20), "no marker for the march");
            _game.Run(() => false, 3); // (some way into the march: he takes as long to come back)
            marker(false).gameObject.SendMessage("OnClick");
            ArmyMarkerMainPanel panel = null;
            Assert.True(_game.Run(() => (panel = Find<ArmyMarkerMainPanel>(p => p.IsInfoGotYet())) != null, 20), "no army panel");
            Click(panel.GetComponentsInChildren<MapCommanderInfo>().First(), "_recallButton");

            Assert.True(_game.Run(Recalled, 20), "no recall");
            Assert.True(_game.Run(() => Game.Service<CommanderService>().GetCommander(1).Commander.State == CommanderState.RETURNING && marker(true) != null, 20),
                "the game does not show the commander coming home");

            // Back in the settlement, as the other tests need it, once he is home.
            _game.Run(() => Time.time > TransitionManager._lastTransitionTime + TransitionManager._cooldown);
            Assert.True(_game.Tap("_settlementImageButton", () => Application.loadedLevelName == "settlement" && Find<WorldMapManager>(m => true) == null, 30), "no settlement");
            Home();

            // Sent on a neighbour twice more, he is recalled from the commanders screen's army panel, then from the HUD bar's action tab.
            Player npc = _game.World.PlayerByName("Southfold");
            Server(p => { p.Attack(npc, "KEEP"); return 0; }); Sync();
            CommanderVisuals card = Open<CommanderVisuals>("01-Commanders", "CommandersScreen", c => Label(c, "_commanderName") == "commander_name_CMD_1".Localize());
            Click(card, "_pictureListener");
            CommanderTargetInfo target = null;
            Assert.True(_game.Run(() => (target = Find<CommanderTargetInfo>(t => Active(t, "_recallButton"))) != null, 10), "no recall on the army panel");
            // His status there shows the march alone: no idle title, no heal button.
            CommanderStatus status = Find<CommanderStatus>(s => s.GetComponentsInChildren<CommanderTargetInfo>().Contains(target));
            Assert.False(Active(status, "_rosterTitle") || status.GetComponentInChildren<TimeButton>() != null, "the marching commander's status shows the idle title or the heal button");
            Click(target, "_recallButton");
            Assert.True(_game.Run(Recalled, 20), "no recall from the army panel");
            Close("CommandersScreen");
            Home();
            Server(p => { p.Attack(npc, "KEEP"); return 0; }); Sync();
            Tap(Find<HUDCommanderStatusButton>(b => b.CommanderId == 1).gameObject);
            CommanderActionButton recall = null;
            Assert.True(_game.Run(() => (recall = Find<CommanderActionButton>(b => b.GetAction() == CommanderActionButton.CommanderActions.Recall)) != null, 10), "no recall on the HUD bar");
            recall.gameObject.SendMessage("OnClick");
            Assert.True(_game.Run(Recalled, 20), "no recall from the HUD bar");
            Home();
        }

        bool Recalled() { return Server(p => J.I(p.Commander(1)["state"]) == Player.RETURNING && J.B(p.Commander(1)["deployment_data"]["recalled"])); }

        // Runs until commander 1 is home (the game's syncs see it).
        void Home()
        {
            for (int i = 0; i < 30 && Game.Service<CommanderService>().GetCommander(1).Commander.State != CommanderState.IDLE; i++) { _game.Run(() => false, 1); Sync(); }
            Assert.Null(Server(p => p.Commander(1)["deployment_data"]));
        }

        // The game's sync with the game server (its periodic one, brought forward).
        void Sync()
        {
            bool synced = false;
            Game.Service<GameService>().ForceSyncWithGameServer(new Belvevik.Kotr.Utility.CallbackContainer<int>(r => synced = true, e => synced = true));
            Assert.True(_game.Run(() => synced, 20), "no sync");
        }

        // Taps the side bar button, then runs until the screen shows a widget of type T that matches.
        T Open<T>(string button, string screen, Func<T, bool> match) where T : Component
        {
            T found = null;
            // The screens were made at the login (cached); the state manager refuses the same screen within a second.
            _game.Run(() => false, 1.5);
            Assert.True(_game.Tap(button, () => Ui.IsShowing(screen) && (found = Find(match)) != null, 30), screen + " did not show");
            _game.Run(() => false, 0.2);
            return found;
        }

        static T Find<T>(Func<T, bool> match) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && match(c));
        }

        // NGUI's click on the named child object of a widget.
        static void Click(Component widget, string child)
        {
            Child(widget, child).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        // NGUI's press, release and click on the object under the finger.
        static void Tap(GameObject go)
        {
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        static Transform Child(Component widget, string name)
        {
            return widget.GetComponentsInChildren<Transform>(true).First(x => x.name == name);
        }

        static bool Active(Component widget, string name) { return Child(widget, name).gameObject.activeInHierarchy; }

        static string Label(Component widget, string name) { return Child(widget, name).GetComponent<UILabel>().text; }

        void Close(string screen)
        {
            Ui.HideUI(Ui.GetFromStack(screen));
            Assert.True(_game.Run(() => !Ui.IsShowing(screen), 5), screen + " stayed open");
        }

        T Server<T>(Func<Player, T> read)
        {
            lock (_game.World.Lock) return read(_game.Player);
        }

        static Belvevik.StateManager.API.IUIStateManager Ui { get { return ClientSingleton.Instance.UIStateManager; } }
    }

    // One game of a new player past the tutorial, shared by the tests of troops and commanders.
    public sealed class MilitaryGame : IDisposable
    {
        public Game Game { get; } = new Game(true);

        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Military")]
    public class MilitaryCollection : ICollectionFixture<MilitaryGame> { }
}
