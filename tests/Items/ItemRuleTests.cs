using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Models;
using StandIn.Servers;
using Xunit;
using Client = Belvevik.Tests.Requests.Client;
using StandInGame = Belvevik.Tests.Models.StandIn;

namespace Belvevik.Tests.Items
{
    // What the client works out for crafting from the server's models: recipes' material checks and inventory slots.
    public class ItemRuleTests
    {
        // The client with the static models and the crafting model loaded, as the game loads them before its crafting screens.
        static StandInGame Start()
        {
            StandInGame game = new StandInGame();
            Assert.Null(Client.Call(Client.Service<GameService>().LoadStaticCraftingModel));
            game.Sync();
            return game;
        }

        // The sword (item 1) takes one iron ore and one leather of the level crafted; a new player holds two of each at level 1.
        [Fact]
        public void ARecipeLevelNeedsOneOfEachMaterialAtThatLevelAndAFreeItemSlot()
        {
            using (StandInGame game = Start())
            {
                ItemInfo sword = new ItemInfo(1, ItemType.ITEM, 1);
                Recipe recipe = Client.Service<CraftingService>().GetRecipe(sword, 1);
                Assert.True(recipe.GetCraftability(1).HasRequiredMaterials);
                Assert.False(recipe.GetCraftability(2).HasRequiredMaterials);
                Assert.True(recipe.GetCraftability(1).HasSufficientInventorySpace);

                lock (game.World.Lock) { game.Me.AddItem('M', 3, 1, -2); game.Me.AddItem('I', 2, 1, 20); }
                game.Sync();
                recipe = Client.Service<CraftingService>().GetRecipe(sword, 1);
                Assert.False(recipe.GetCraftability(1).HasRequiredMaterials);
                Assert.False(recipe.GetCraftability(1).HasSufficientInventorySpace);
            }
        }

        // An inventory holds the base 20 slots plus each extension's; a stack fills one slot per piece; a chest opens only when its
        // pieces fit the free slots.
        [Fact]
        public void InventorySlotsCountExtensionsAndEveryPieceAndAChestMustFit()
        {
            using (StandInGame game = Start())
            {
                CraftingService crafting = Client.Service<CraftingService>();
                ItemInventory materials = crafting.GetMaterialInventory();
                Assert.Equal(20, materials.InventorySize);
                Assert.Equal(15, materials.EmptySlotCount); // 2 iron ores, 2 leathers, 1 crafting stone
                Assert.Equal(50, materials.NextExtensionCost);

                lock (game.World.Lock)
                {
                    ((JsonArray)game.Me.Inventory["item_inventories"])[1]["num_extensions"] = 1;
                    game.Me.AddItem('M', 2, 1, 20);
                    game.Me.Inventory["chests"]["c1"] = new JsonObject { ["version"] = 1, ["def_id"] = 1,
                        ["items"] = new JsonArray(new JsonObject { ["type"] = "M", ["ref_id"] = 1, ["level"] = 1, ["count"] = 6 }) };
                    game.Me.Inventory["chests"]["c2"] = new JsonObject { ["version"] = 1, ["def_id"] = 1,
                        ["items"] = new JsonArray(new JsonObject { ["type"] = "M", ["ref_id"] = 1, ["level"] = 1, ["count"] = 5 }) };
                }
                game.Sync();
                materials = crafting.GetMaterialInventory();
                Assert.Equal(30, materials.InventorySize);
                Assert.Equal(5, materials.EmptySlotCount);
                Assert.Equal(100, materials.NextExtensionCost);
                Assert.True(materials.ExtensionsAvailable);
                Chest six = null, five = null;
                foreach (Chest chest in Client.Model<PlayerInventory>().Chests) if (chest.Uuid == "c1") six = chest; else five = chest;
                Assert.False(crafting.CanOpenChest(six).CanOpenChest);
                Assert.True(crafting.CanOpenChest(five).CanOpenChest);
            }
        }
    }
}
