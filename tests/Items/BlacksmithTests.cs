using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class BlacksmithTests
    {
        readonly ItemsGame _g;
        public BlacksmithTests(ItemsGame g) { _g = g; }

        // In the blacksmith's yard the player researches a recipe (and speeds it up: its minute is within the free time, as
        // the button shows), then crafts it with a crafting stone: the player's first craft at 90 % fails, losing the recipe's first
        // material (the stone is used either way); the next one is shown made.
        [Fact]
        public void ResearchAndCraftARecipe()
        {
            lock (_g.World.Lock) ((JsonArray)_g.Player.Districts["CIVIC"]["completed_upgrades"]).Add("CRAFTING_YARD");
            GameObject crafting = _g.OpenCrafting();

            _g.Tap("_blacksmithButton", crafting);
            GameObject research = ItemsGame.Shown("ResearchItemGroup(Clone)", crafting);
            _g.Tap("_startResearchButtonEL", research);
            Assert.True(_g.Run(() => ItemsGame.Shown("_researchInProgressGroup", research) != null), "the research is not shown in progress");
            int gold = _g.Player.Res("premium_currency");
            Assert.Equal(0, ItemsGame.Shown("_speedUpButton", research).GetComponent<PremiumButton>().PremiumValue);
            _g.Tap("_eventListener", ItemsGame.Shown("_speedUpButton", research));
            Assert.True(_g.Run(() => ItemsGame.Shown("ResearchItemGroup(Clone)", crafting) == null), "the recipe is not researched");
            lock (_g.World.Lock) Assert.Contains(5, J.Arr(_g.Player.Blacksmith["researched_items"]).Select(J.I));
            Assert.Equal(gold, _g.Player.Res("premium_currency"));

            // The recipe row's stone slot lists the player's stones; he picks his stone of level 1: the shown chance goes up by 10 %.
            GameObject panel = ItemsGame.Shown("CraftItemPanel(Clone)", crafting);
            UILabel chance = panel.GetComponentInChildren<CraftSuccessPanel>().transform.Find("_chanceLabel").GetComponent<UILabel>();
            Assert.Equal("80%", chance.text);
            _g.Tap(panel.GetComponentInChildren<CraftStoneWidget>().gameObject);
            _g.Tap(panel.GetComponentInChildren<CraftingStoneRows>().GetComponentsInChildren<BookMaterialWidget>().First(w => w.GetId() == 1).gameObject);
            Assert.Equal("90%", chance.text);

            int made = _g.Count('I', 5, 1), iron = _g.Count('M', 1, 1), leather = _g.Count('M', 3, 1), stones = _g.Count('C', 1, 1);
            bool first = Craft(crafting);
            Assert.Equal(stones - 1, _g.Count('C', 1, 1));
            if (!first)
            {
                Assert.Equal((made, iron - 1, leather), (_g.Count('I', 5, 1), _g.Count('M', 1, 1), _g.Count('M', 3, 1)));
                _g.Tap("_returnToCrafting2", ItemsGame.Shown("CreateItemScreen(Clone)"));
                Assert.True(_g.Run(() => (crafting = ItemsGame.Shown("CraftingScreen(Clone)")) != null), "the yard did not come back");
                Assert.True(Craft(crafting), "the second craft failed");
            }
            Assert.Equal(made + 1, _g.Count('I', 5, 1));
        }

        // The player taps the recipe's craft button: true when the made item is shown, false when the failure is.
        bool Craft(GameObject crafting)
        {
            _g.Tap("_craftButton", ItemsGame.Shown("CraftItemPanel(Clone)", crafting));
            Transform screen = ItemsGame.Shown("CreateItemScreen(Clone)").transform;
            UIPanel success = screen.Find("_successHolder").GetComponent<UIPanel>(), fail = screen.Find("_failHolder").GetComponent<UIPanel>();
            Assert.True(_g.Run(() => success.alpha >= 1f || fail.alpha >= 1f), "the craft's outcome is not shown");
            return success.alpha >= 1f;
        }

        // A craft that levels the blacksmith up: the yard's notification tree pops the server's level-up notice, the crafting
        // screen acknowledges it (acknowledge_notifications) and shows the new level.
        [Fact]
        public void CraftThatLevelsTheBlacksmithUp()
        {
            JsonArray researched = (JsonArray)_g.Player.Blacksmith["researched_items"];
            bool added;
            lock (_g.World.Lock)
            {
                JsonArray yard = (JsonArray)_g.Player.Districts["CIVIC"]["completed_upgrades"];
                if (!yard.Select(J.S).Contains("CRAFTING_YARD")) yard.Add("CRAFTING_YARD");
                if (added = !researched.Select(J.I).Contains(5)) researched.Add(5);
                _g.Player.Blacksmith["xp"] = 95; _g.Player.AddItem('M', 1, 1, 1); _g.Player.AddItem('M', 3, 1, 1);
            }
            Game.Service<GameService>().ScheduleSync();
            Assert.True(_g.Run(() => Game.Service<CraftingService>().GetBlackSmithXP() == 95, 10), "the game did not sync");
            GameObject crafting = _g.OpenCrafting();
            _g.Tap("_blacksmithButton", crafting);
            if (!Craft(crafting)) // (the player's first craft fails, whichever test makes it)
            {
                _g.Tap("_returnToCrafting2", ItemsGame.Shown("CreateItemScreen(Clone)"));
                Assert.True(_g.Run(() => (crafting = ItemsGame.Shown("CraftingScreen(Clone)")) != null) && Craft(crafting), "the second craft failed");
            }
            GameObject screen = ItemsGame.Shown("CreateItemScreen(Clone)");
            BlackSmithLevelUpGroup levelUp = screen.GetComponentInChildren<BlackSmithLevelUpGroup>();
            Assert.True(_g.Run(() => levelUp.NewLevel == 2, 20), "the level-up is not shown");
            Assert.True(_g.Run(() => { lock (_g.World.Lock) return !_g.Player.Notifications.Any(n => J.S(n["id"]) == "blacksmith_level_up"); }, 10), "the level-up is not acknowledged");
            Assert.Equal(2, J.I(_g.Player.Blacksmith["level"]));
            // The recipe is unresearched again if this test researched it (ResearchAndCraftARecipe researches it, whichever runs first).
            if (!added) return;
            lock (_g.World.Lock) researched.RemoveAt(researched.Count - 1);
            Game.Service<GameService>().ScheduleSync();
            _g.Run(() => false, 1);
        }

        // On the items tab the player buys more slots (gold), whose count counts up; on the materials tab he refines three
        // iron ores and sells a leather (silver).
        [Fact]
        public void BuySlotsRefineAndSellMaterials()
        {
            lock (_g.World.Lock) { _g.Player.AddItem('M', 1, 1, 3 - _g.Count('M', 1, 1)); _g.Player.AddItem('M', 3, 1, 1); }
            GameObject crafting = _g.OpenCrafting();
            _g.Tap("_itemsButton", crafting);
            GameObject grid = ItemsGame.Shown("ItemInfoGrid(Clone)", crafting);
            int gold = _g.Player.Res("premium_currency"), size = Game.Service<CraftingService>().GetItemInventory().InventorySize;
            _g.Tap("_plusButton", grid);
            _g.Tap("_eventListener", ItemsGame.Shown("AddInventorySlotsPanel(Clone)"));
            _g.Tap("_confirmButton", ItemsGame.Shown("ConfirmGoldScreen(Clone)"));
            Assert.True(_g.Run(() => Game.Service<CraftingService>().GetItemInventory().InventorySize == size + 10), "the slots were not bought");
            Assert.Equal(gold - 50, _g.Player.Res("premium_currency"));
            Assert.True(_g.Run(() => grid.transform.Find("_itemTotalCountLabel").GetComponent<UILabel>().text == (size + 10).ToString(), 5), "the slot count stays");

            _g.Tap("_materialsButton", crafting);
            grid = ItemsGame.Shown("ItemInfoGrid(Clone)", crafting);
            GameObject status = ItemsGame.Shown("RefineMaterialStatusWidget(Clone)", crafting);
            Assert.True(_g.Run(() => ItemsGame.Cell(grid, ItemType.MATERIAL, 1, 1) != null), "the iron ores are not shown");
            _g.Tap(ItemsGame.Cell(grid, ItemType.MATERIAL, 1, 1));
            Assert.NotNull(ItemsGame.Shown("_refineGroup", status));
            int silver = _g.Player.Res("silver"), leather = _g.Count('M', 3, 1);
            _g.Tap("_refineButton", status);
            Assert.True(_g.Run(() => _g.Count('M', 1, 2) == 1), "the iron ores were not refined");
            Assert.Equal(0, _g.Count('M', 1, 1));
            Assert.True(_g.Run(() => ItemsGame.Cell(grid, ItemType.MATERIAL, 1, 2) != null), "the refined ore is not shown");
            Assert.Equal(silver - 20, _g.Player.Res("silver"));

            _g.Tap("_sellButton", grid);
            _g.Tap(ItemsGame.Cell(grid, ItemType.MATERIAL, 3, 1));
            _g.Tap("_sellButton", ItemsGame.Shown("CraftingSellWidget(Clone)", crafting));
            Assert.True(_g.Run(() => _g.Count('M', 3, 1) == leather - 1), "the leather was not sold");
            Assert.Equal(silver - 20 + 5, _g.Player.Res("silver"));
        }
    }
}
