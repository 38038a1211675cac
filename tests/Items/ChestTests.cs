using System.Linq;
using System.Text.Json.Nodes;
using StandIn.Servers;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class ChestTests
    {
        readonly ItemsGame _g;
        public ChestTests(ItemsGame g) { _g = g; }

        // The player owns a wooden chest; on the chests tab it is shown (first, selected) and the player opens it: its
        // materials go to the inventory and the tab shows no chest, and no open button.
        [Fact]
        public void OpenAChest()
        {
            lock (_g.World.Lock)
                _g.Player.Inventory["chests"]["chest-28"] = new JsonObject { ["version"] = 1, ["def_id"] = 1,
                    ["items"] = new JsonArray(new JsonObject { ["type"] = "M", ["ref_id"] = 2, ["level"] = 1, ["count"] = 2 }) };
            int ores = _g.Count('M', 2, 1);
            GameObject crafting = _g.OpenCrafting();

            _g.Tap("_chestsButton", crafting);
            GameObject tab = ItemsGame.Shown("CraftChestsTab(Clone)", crafting);
            UILabel title = ItemsGame.Shown("_chestTitleLabel", tab).GetComponent<UILabel>();
            Assert.True(_g.Run(() => title.text == "chest_wood_title"), "the chest is not shown");
            _g.Tap("_openChestButton", tab);

            Assert.True(_g.Run(() => _g.Count('M', 2, 1) == ores + 2), "the chest was not opened");
            lock (_g.World.Lock) Assert.False(_g.Player.Inventory["chests"].AsObject().ContainsKey("chest-28"));
            Assert.True(_g.Run(() => ItemsGame.Shown("_emptyView", tab) != null), "the opened chest is still shown");
            Assert.Null(ItemsGame.Shown("_openChestButton", tab));
        }

        // From the chests tab the player opens the chest store (its special chests first: the golden one), then its
        // general tab, which lists the iron and wooden chests, and buys the iron chest for gold: after the gold confirmation the
        // purchased popup names it, its gift for the alliance (gold) is given (the buyer is in no alliance: to the buyer), and the
        // server holds the chest.
        [Fact]
        public void BuyAChest()
        {
            int gold = _g.Player.Res("premium_currency");
            GameObject crafting = _g.OpenCrafting();
            _g.Tap("_chestsButton", crafting);
            _g.Tap("_getMoreChestsButton", ItemsGame.Shown("CraftChestsTab(Clone)", crafting));
            int[] Rows() { return ItemsGame.Shown("ChestsScreen(Clone)")?.GetComponentsInChildren<ChestRow>().Select(r => r.ChestId).ToArray() ?? new int[0]; }
            Assert.True(_g.Run(() => Rows().SequenceEqual(new[] { 3 })), "the chest store shows no golden chest");
            _g.Tap("_generalButton", ItemsGame.Shown("ChestsScreen(Clone)"));
            Assert.True(_g.Run(() => Rows().SequenceEqual(new[] { 2, 1 })), "the general tab shows " + string.Join(",", Rows()));
            _g.Tap("_eventListener", ItemsGame.Shown("ChestsScreen(Clone)").GetComponentsInChildren<ChestRow>()[0].gameObject);
            _g.Tap("_confirmButton", ItemsGame.Shown("ConfirmGoldScreen(Clone)"));

            GameObject popup = null;
            Assert.True(_g.Run(() => (popup = ItemsGame.Shown("ChestPurchasedPopup(Clone)")) != null), "the purchase is not shown");
            Assert.Equal("[67cdff]chest_iron_title[-]", popup.transform.Find("_chestName").GetComponent<UILabel>().text);
            Assert.Equal(gold - 60 + 5, _g.Player.Res("premium_currency"));
            lock (_g.World.Lock) Assert.Contains(_g.Player.Inventory["chests"].AsObject(), c => J.I(c.Value["def_id"]) == 2);
        }
    }
}
