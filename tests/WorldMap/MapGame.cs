using System;
using System.Linq;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Context;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using HostProgram = Belvevik.Host.Program;

namespace Belvevik.Tests.WorldMap
{
    /// <summary>One game of a new player past the tutorial (tests/Start's Game), shared by the world map tests.</summary>
    public sealed class MapGame : IDisposable
    {
        public Game Game { get; } = new Game(true);
        public World World { get { return Game.World; } }

        // The login caches the screens the map uses; the same screen asked for within a second after is refused (nothing happens).
        public MapGame() { Run(() => false, 1.5); }

        public Player Me { get { return Game.Player; } }

        public T Service<T>() where T : Belvevik.Server.Api.GSService { return KotrContext.Instance.ServerContext.Api.Services.GetService<T>(); }
        public T Model<T>() where T : Belvevik.Server.Api.GSModel { return KotrContext.Instance.ServerContext.Api.Models.FetchModel<T>(); }

        public bool Run(Func<bool> done, double seconds = 20) { return HostProgram.Run(done, seconds); }

        public void Tap(string name, Func<bool> until, double seconds = 20)
        {
            HostProgram.QueueTap(name);
            Assert.True(HostProgram.Run(until, seconds), "nothing came of the tap on " + name);
        }

        /// <summary>Opens the world map with the HUD's button (once) and waits for its grid and path finder.</summary>
        public WorldMapManager OpenMap()
        {
            WorldMapManager map = Object.FindObjectOfType<WorldMapManager>();
            // (a tap within a scene change's cool-down is dropped, as the player would see nothing happen)
            Run(() => Time.time > Belvevik.Kotr.Services.TransitionManager._lastTransitionTime + Belvevik.Kotr.Services.TransitionManager._cooldown);
            if (map == null || !map.gameObject.activeInHierarchy)
                Tap("_worldMapImageButton", () => (map = Object.FindObjectOfType<WorldMapManager>()) != null && map.PathManager != null
                    && map.PathManager.PathFinderReady, 30);
            return map;
        }

        /// <summary>A player's tap on a map tile: what MapTouchCapture raises for it.</summary>
        public void TapTile(int x, int y)
        {
            typeof(WorldMapManager).Assembly.GetType("Belvevik.Kotr.Events.MapControl").GetMethod("TriggerOnTileTapped")
                .Invoke(null, new object[] { new Belvevik.Kotr.Model.WorldMap.MapPoint(x, y) });
        }

        /// <summary>An empty tile of our realm near our kingdom (no scenery, kingdom, camp or conquerable tile).</summary>
        public Belvevik.Kotr.Model.WorldMap.MapPoint EmptyTile()
        {
            Belvevik.Kotr.Model.RealmData realm = Service<Belvevik.Kotr.Service.RealmService>().GetRealmData();
            for (int x = Me.X + 2; ; x++)
                if (realm.GetTile(x, Me.Y) == null && !Service<Belvevik.Kotr.Service.PveService>().IsPveAtPos(x, Me.Y) && Server(() => World.IsFreeTile(x, Me.Y)))
                    return new Belvevik.Kotr.Model.WorldMap.MapPoint(x, Me.Y);
        }

        /// <summary>Taps a kingdom on the map (after a tap on an empty tile closes any menu shown) and waits for its radial menu.</summary>
        public RemoteKingdomRadialFooter ShowKingdomMenu(Player kingdom)
        {
            OpenMap();
            Belvevik.Kotr.Model.WorldMap.MapPoint empty = EmptyTile();
            TapTile(empty.X, empty.Y);
            Assert.True(Run(() => Object.FindObjectsOfType<RadialMenu>().All(m => m.GetState() == RadialState.kDismissed)), "a menu stayed open");
            TapTile(kingdom.X, kingdom.Y);
            RemoteKingdomRadialFooter footer = null;
            Assert.True(Run(() => (footer = Object.FindObjectOfType<RemoteKingdomRadialFooter>()) != null && footer.KingdomIdValue == kingdom.Id
                && footer.GetComponent<RemoteKingdomRadialMenu>().GetState() == RadialState.kAppearedNoSegmentSelected),
                "no menu for " + kingdom.Name);
            return footer;
        }

        /// <summary>The kingdom's menu, then its attack segment: the attack screen.</summary>
        public AttackPlayerScreen OpenAttackScreen(Player kingdom)
        {
            ShowKingdomMenu(kingdom);
            Tap("RemoteAttackSegment", () => Object.FindObjectOfType<AttackPlayerScreen>() != null);
            return Screen<AttackPlayerScreen>();
        }

        /// <summary>The player confirms the gold to spend (the confirm dialog's button).</summary>
        public void ConfirmGold()
        {
            Alert alert = Screen<ConfirmGoldScreen>().GetComponent<Alert>();
            Run(() => false, 0.1); // (its buttons are wired in Start, a frame after it shows)
            Field<GameObject>(alert, "_confirmButton").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>The player closes the screen with its close button.</summary>
        public void Close(Component screen)
        {
            Click(Field<UIEventListener>(screen, "_closeButton"));
            Assert.True(Run(() => !screen.gameObject.activeInHierarchy), screen.GetType().Name + " stayed open");
        }

        /// <summary>Reads the stand-in server's state under its lock.</summary>
        public T Server<T>(Func<T> read) { lock (World.Lock) return read(); }

        /// <summary>Moves the game server's clock on (marches arrive, fight and come home).</summary>
        public void Advance(int seconds) { lock (World.Lock) World.ClockOffset += TimeSpan.FromSeconds(seconds); }

        /// <summary>Our commander at home with its army healed (on the server), once the client has synced it.</summary>
        public void ReadyCommander(int id = 1)
        {
            Advance(3600);
            Assert.True(Run(() => Server(() =>
            {
                JsonObject c = Me.Commander(id);
                if (c["deployment_data"] != null) return false;
                HealWounded(c);
                return true;
            }), 30), "commander " + id + " did not come home");
            Assert.True(Run(() => Commander(id).CanAttack, 30), "commander " + id + " is not ready");
        }

        /// <summary>The commander's wounded are healed on the stand-in (the server's lock held).</summary>
        public static void HealWounded(JsonObject c)
        {
            foreach (System.Text.Json.Nodes.JsonNode troop in J.Arr(c["army"]["troops"])) troop["injured_count"] = 0;
            c["is_injured"] = false;
        }

        /// <summary>Our commander as the client knows it.</summary>
        public static Belvevik.Kotr.Model.CommanderData Commander(int id)
        {
            return KotrContext.Instance.ServerContext.Api.Services.GetService<Belvevik.Kotr.Service.CommanderService>().GetCommander(id);
        }

        /// <summary>The shown screen of that type, once it is there.</summary>
        public T Screen<T>(double seconds = 20) where T : Component
        {
            T screen = null;
            Assert.True(Run(() => (screen = Object.FindObjectOfType<T>()) != null, seconds), "no " + typeof(T).Name);
            return screen;
        }

        /// <summary>A script's serialized (private) widget.</summary>
        public static T Field<T>(object script, string name)
        {
            for (Type t = script.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(script);
            }
            throw new ArgumentException(name);
        }

        /// <summary>A tap on that object (what NGUI's camera sends it).</summary>
        public static void Click(Component c) { c.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }

        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Map")]
    public class MapCollection : ICollectionFixture<MapGame> { }
}
