using System.Linq;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class StoreTests
    {
        readonly ItemsGame _g;
        public StoreTests(ItemsGame g) { _g = g; }

        // The HUD's gold chest opens the store, which lists the store's gold packs at the store's prices. A purchase ends
        // unpaid (the store answers so) and the screen says so; a purchase this test sets in the store sends its receipt, which the
        // platform refuses.
        [Fact]
        public void TheStoreListsGoldAndPurchasesEndUnpaid()
        {
            // The player starts the game again (continue) and opens the store at once, in the game's first seconds.
            _g.Game.Restart("_mainInteractionButton");
            Assert.True(_g.Run(() => Application.loadedLevelName == "settlement" && Game.Label("_playerName") != "", 90));
            int gold = _g.Player.Res("premium_currency");
            GameObject store = OpenStore();
            Assert.Equal(new[] { "100", "550", "1,200" }, Row(store, "_qtyLabel"));
            Assert.Equal(new[] { "0.99 USD", "4.99 USD", "9.99 USD" }, Row(store, "_priceLabel"));

            _g.Tap("_buyButtonListener", store.GetComponentInChildren<BuyGoldRow>().gameObject);
            GameObject alert = Alert("transaction_error");
            _g.Tap("_confirmButtonCenter", alert);
            Assert.True(_g.Run(() => ItemsGame.Shown("BuyGoldScreen(Clone)") == null), "the store did not close");

            store = OpenStore();
            Unibiller.SetNextPurchaseForTest("receipt-30");
            _g.Tap("_buyButtonListener", store.GetComponentInChildren<BuyGoldRow>().gameObject);
            alert = Alert("payment_service_error");
            // The game shows its own text for a refused receipt.
            Assert.Equal("general error", alert.transform.Find("_body").GetComponent<UILabel>().text);
            _g.Tap("_confirmButtonCenter", alert);
            Assert.Equal(gold, _g.Player.Res("premium_currency"));
        }

        static string[] Row(GameObject store, string label)
        {
            return store.GetComponentsInChildren<BuyGoldRow>().Select(r => r.transform.Find(label).GetComponent<UILabel>().text).ToArray();
        }

        GameObject OpenStore()
        {
            _g.Tap("GoldChestHud");
            GameObject store = null;
            Assert.True(_g.Run(() => (store = ItemsGame.Shown("BuyGoldScreen(Clone)")) != null && store.GetComponentsInChildren<BuyGoldRow>().Length > 0, 20),
                "the store's items are not shown");
            return store;
        }

        GameObject Alert(string title)
        {
            GameObject alert = null;
            Assert.True(_g.Run(() => (alert = ItemsGame.Shown("Dialog(Clone)")) != null, 20), "no alert is shown");
            Assert.Equal(title, alert.transform.Find("_title").GetComponent<UILabel>().text);
            return alert;
        }
    }
}
