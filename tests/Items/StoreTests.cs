using System.Linq;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    [Collection("Items")]
    public class StoreTests
    {
        readonly ItemsGame _g;
        public StoreTests(ItemsGame g) { _g = g; }

        // Job 30: the HUD's gold chest opens the store, which lists the store's gold packs. A purchase ends unpaid (the store answers
        // so) and the screen says so; a purchase this test sets in the store sends its receipt, which the platform refuses.
        [Fact]
        public void TheStoreListsGoldAndPurchasesEndUnpaid()
        {
            _g.BackToSettlement();
            int gold = _g.Player.Res("premium_currency");
            GameObject store = OpenStore();
            Assert.Equal(new[] { "100", "550", "1,200" }, store.GetComponentsInChildren<BuyGoldRow>().Select(r => r.transform.Find("_qtyLabel").GetComponent<UILabel>().text));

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
