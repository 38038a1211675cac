using System;
using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model.Items;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Items
{
    /// <summary>One logged-in game (tests/Start's Game) shared by the blacksmith, item, chest and store tests, and the player's taps on it.</summary>
    public sealed class ItemsGame : IDisposable
    {
        public Game Game { get; }

        public ItemsGame()
        {
            // CrossComs takes its Android helper when first used on Android (tests/Start's Game reads every static before that).
            Application.platform = RuntimePlatform.Android;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CrossComs).TypeHandle);
            Game = new Game();
            // A new player is welcomed by the tutorial's advisor (over the province map, which then closes): the player dismisses it.
            GameObject intro = null;
            if (Run(() => (intro = Shown("TutorialIntro(Clone)")) != null, 10)) Tap("_button", intro);
            Run(() => Belvevik.Kotr.Services.ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "settlement", 30);
        }

        public World World { get { return Game.World; } }
        public Player Player { get { return Game.Player; } }

        public bool Run(Func<bool> done, double seconds = 30) { return Game.Run(done, seconds); }

        /// <summary>The shown object of that name (under root when given), or null.</summary>
        public static GameObject Shown(string name, GameObject root = null)
        {
            return (root != null ? root.GetComponentsInChildren<Transform>() : UnityEngine.Object.FindObjectsOfType<Transform>())
                .Select(t => t.gameObject).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        /// <summary>The player taps the shown object of that name (under root): NGUI sends it OnClick. Then a second of frames.</summary>
        public GameObject Tap(string name, GameObject root = null)
        {
            GameObject go = null;
            Assert.True(Run(() => (go = Shown(name, root)) != null, 10), name + " is not shown");
            return Tap(go);
        }

        public GameObject Tap(GameObject go) { return Game.Tap(go); }

        /// <summary>The cell of an inventory grid under root that shows this item (type, id, level); rows of the scroll list not bound to
        /// data (index -1, outside the view) don't count.</summary>
        public static GameObject Cell(GameObject root, ItemType type, int id, int level)
        {
            InventoryEntryWidget cell = root.GetComponentsInChildren<InventoryEntryWidget>().FirstOrDefault(w =>
            {
                CraftSpriteController sprite = w.GetComponentInChildren<CraftSpriteController>();
                Transform up = w.transform; while (up != null && up.GetComponent(typeof(IDigitScrollWidget)) == null) up = up.parent;
                IDigitScrollWidget row = up != null ? (IDigitScrollWidget)(object)up.GetComponent(typeof(IDigitScrollWidget)) : null;
                return w.gameObject.activeInHierarchy && row != null && row.Index >= 0 && sprite != null && sprite.gameObject.activeSelf && sprite.Item != null
                    && sprite.Item.Type == type && sprite.Item.ItemId == id && sprite.Item.Level == level;
            });
            return cell != null ? cell.transform.Find("_listener").gameObject : null;
        }

        /// <summary>The player opens the blacksmith's yard from the settlement's crafting button (the game opens its materials tab).</summary>
        public GameObject OpenCrafting()
        {
            BackToSettlement();
            Tap("CraftingButton");
            GameObject screen = null;
            Assert.True(Run(() => (screen = Shown("CraftingScreen(Clone)")) != null, 20), "the crafting screen did not open");
            Run(() => false, 1);
            return screen;
        }

        /// <summary>Screens an earlier test left open are closed (the yard's additive scene then exits by itself), back to the settlement.</summary>
        public void BackToSettlement()
        {
            Belvevik.StateManager.API.IUIStateManager ui = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;
            if (ui.GetStackPanelIds().Count == 0 && UnityEngine.Object.FindObjectOfType<CraftingScene>() == null) return;
            foreach (string id in ui.GetStackPanelIds()) ui.HideUI(ui.GetFromStack(id));
            Assert.True(Run(() => ui.GetStackPanelIds().Count == 0 && UnityEngine.Object.FindObjectOfType<CraftingScene>() == null, 20), "the open screens did not close");
            Run(() => false, 1.5);
        }

        /// <summary>The server's count of an item (type M, C or I) of one level in the player's inventories.</summary>
        public int Count(char type, int id, int level)
        {
            lock (World.Lock)
                return J.Arr(Player.Inventory["item_inventories"]).SelectMany(i => J.Arr(i["items"]))
                    .Where(i => J.S(i["type"]) == type.ToString() && J.I(i["ref_id"]) == id && J.I(i["level"]) == level).Sum(i => J.I(i["count"]));
        }

        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Items")]
    public class ItemsCollection : ICollectionFixture<ItemsGame> { }
}
