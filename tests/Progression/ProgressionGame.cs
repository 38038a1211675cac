using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    /// <summary>One game of a new player past the tutorial (tests/Start's Game), shared by the progression job tests, and the player's taps.</summary>
    public sealed class ProgressionGame : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        public Game Game { get; } = new Game(true);

        /// <summary>The start; the player closes the welcome news the settlement shows first (tests/Progression/NewsTests opens them).</summary>
        public ProgressionGame() { new Taps(Game).CloseWelcomeNews(); }
        public World World { get { return Game.World; } }
        public Player Player { get { return Game.Player; } }
        public static T Service<T>() where T : Belvevik.Server.Api.GSService { return Game.Service<T>(); }
        public static T Model<T>() where T : Belvevik.Server.Api.GSModel { return KotrContext.Instance.ServerContext.Api.Models.FetchModel<T>(); }

        /// <summary>The shown object of that name (or holding that script when the name is a script's), or null.</summary>
        public static GameObject Shown(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        public void Await(Func<bool> done, string what, double seconds = 20) { new Taps(Game).Await(done, what, seconds); }
        public GameObject Tap(GameObject go) { return new Taps(Game).Tap(go); }
        public GameObject Tap(string name) { return new Taps(Game).Tap(name); }

        /// <summary>An NPC neighbour marches on the player's keep and the server's clock moves on (the operator's /admin/attack).</summary>
        public void Attacked()
        {
            string npc;
            lock (World.Lock) npc = World.Accounts.Values.First(a => a.MasterId == null && a.Name == "Southfold").Id;
            Assert.True(Http.PostAsync(World.BaseUrl + "/admin/attack?attacker=" + npc + "&target=" + Player.Id + "&districts=KEEP", null).Result.IsSuccessStatusCode);
            Assert.True(Http.PostAsync(World.BaseUrl + "/admin/clock?advance=3600", null).Result.IsSuccessStatusCode);
        }

        /// <summary>The game's sync with the game server (its periodic one, brought forward).</summary>
        public void Sync()
        {
            bool done = false;
            Service<GameService>().ForceSyncWithGameServer(new CallbackContainer<int>(r => done = true, e => done = true));
            Await(() => done, "the sync's answer");
        }

        public void Dispose() { Game.Dispose(); }

        /// <summary>The player's taps on a running game, and the frames run until what they await is seen.</summary>
        public sealed class Taps
        {
            readonly Game _game;
            public Taps(Game game) { _game = game; }

            /// <summary>Runs frames until the condition holds, else fails with what was awaited.</summary>
            public void Await(Func<bool> done, string what, double seconds = 20)
            {
                Assert.True(_game.Run(done, seconds), "not seen: " + what);
            }

            /// <summary>The player taps the shown object once its scripts have started (NGUI sends it OnClick), then a second of frames passes.</summary>
            public GameObject Tap(GameObject go)
            {
                _game.Run(() => false, 0.2);
                Assert.True(go != null && go.activeInHierarchy, "nothing shown to tap");
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                _game.Run(() => false, 1);
                return go;
            }

            public void CloseWelcomeNews()
            {
                ReportsList news = null;
                Await(() => (news = Shown<ReportsList>()) != null, "the welcome news");
                Tap(Field(news, "_confirmButton"));
                Await(() => Shown<ReportsList>() == null, "the welcome news closed");
            }

            /// <summary>
            /// The player builds that upgrade (the keep's next level by default) from its card, speeds it up from the queue window that opens
            /// on it and closes that window, then the popup in which the settlement's notification tree tells of the finished building.
            /// </summary>
            public void BuildKeepsNextLevel(string upgrade = "KEEP_lvl_2")
            {
                Tap(UnityEngine.Object.FindObjectsOfType<BuildingOverlayButton>().First(b => b._status?.ID == upgrade && b._button.gameObject.activeInHierarchy)._button.gameObject);
                Tap("_buildButton");
                Tap(Belvevik.Tests.Settlement.SettlementGame.Shown("QueueWindow(Clone)/_holder/BuildSlotRow(Clone)/PremiumbuttonWidget(Clone)/_button/_eventListener"));
                Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.HideUI(Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.GetFromStack("QueueWindow"));
                PopupWindow popup = null;
                Await(() => (popup = Shown<PopupWindow>()) != null, "the building's popup");
                Tap(Field(popup, "_listener"));
                Await(() => !popup.gameObject.activeInHierarchy, "the building's popup closed");
            }

            public GameObject Tap(string name)
            {
                GameObject go = null;
                Await(() => (go = Shown(name)) != null, name + " shown", 10);
                return Tap(go);
            }

            /// <summary>The player opens the options from the HUD and taps one of its categories (by its data's title).</summary>
            public OptionsPanel OpenOptions(string category)
            {
                Tap("OptionsButton");
                OptionsPanel options = null;
                CategoryBadge badge = null;
                Await(() => (options = Shown<OptionsPanel>()) != null && (badge = options.GetComponentsInChildren<CategoryBadge>()
                    .FirstOrDefault(b => b.GetComponentsInChildren<UILabel>().Any(l => l.text == L10NUtils.Localize(category)))) != null, "the options' " + category + " badge");
                Tap(Field(badge, "_button"));
                return options;
            }

            /// <summary>The shown row of that kind whose label reads the text key, once the category has built it.</summary>
            public T Row<T>(OptionsPanel options, string text) where T : Component
            {
                T row = null;
                Await(() => (row = options.GetComponentsInChildren<T>().FirstOrDefault(r => Field(r, "_label").GetComponent<UILabel>().text == L10NUtils.Localize(text))) != null, "the " + text + " row");
                return row;
            }
        }

        /// <summary>The object of a script's serialized field (a GameObject or a component's).</summary>
        public static GameObject Field(Component ui, string name)
        {
            object value = ui.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
            return value as GameObject ?? ((Component)value).gameObject;
        }
    }

    [CollectionDefinition("Progression")]
    public class ProgressionCollection : ICollectionFixture<ProgressionGame> { }
}
