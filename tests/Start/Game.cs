using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Belvevik.Kotr.Context;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using HostProgram = Belvevik.Host.Program;

namespace Belvevik.Tests.Start
{
    /// <summary>
    /// The game as a player starts it, for the job tests: the stand-in servers in this process (a free port), then the host's start
    /// of a new player (its own device data folder) through the login tree to the settlement. As a collection fixture
    /// ([Collection("Game")], constructor argument Game) it starts once per collection; a test may also make its own (using).
    /// Each start begins as a new program would: the engine reset and the game's static fields (singletons, events, flags) set back.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public WebApplication Servers { get; }
        public World World { get; }
        /// <summary>The device's data folder (player prefs, caches) and the resources the game reads (pointing at these servers).</summary>
        public string Data { get; }
        public string ResourcesRoot { get; }
        /// <summary>The stand-in server's state of this game's player.</summary>
        public Player Player { get; }

        public Game() : this((Action<Game>)null) { }

        /// <summary>A new player who starts past the tutorial (the stand-in's kingdom as after skip_tutorial), or not.</summary>
        internal Game(bool pastTutorial) : this(g => g.World.NewPlayersPastTutorial = pastTutorial) { }

        /// <summary>prepare runs once the servers are up and the resources copied (World, ResourcesRoot), before the host's start.</summary>
        internal Game(Action<Game> prepare)
        {
            NewProgram();
            Servers = StandInServers.Start(0);
            World = Servers.Services.GetRequiredService<World>();
            Data = Directory.CreateTempSubdirectory("belvevik-game-").FullName;
            ResourcesRoot = ResourcesFor(World.BaseUrl, Data);
            if (prepare != null) prepare(this);
            int before = World.Masters.Count;
            // The player taps "start new" on the loading screen, then accepts the terms of service.
            Restart("_mainInteractionButton", "_confirmButton");
            if (!Run(() => Application.loadedLevelName == "settlement" && Label("_playerName") != "", 120))
                throw new TimeoutException("the start did not reach the settlement");
            Player = World.PlayerOf(World.Masters.Skip(before).Single().Instances.Single());
        }

        /// <summary>
        /// The player closes the program and starts it again on this device (same servers, data and resources); the taps are queued.
        /// Run then goes through the loading screen again.
        /// </summary>
        public void Restart(params string[] taps)
        {
            Application.Quit();
            NewProgram();
            EngineLoop.PersistentDataPath = Data;
            EngineLoop.ResourcesRoot = ResourcesRoot;
            HostProgram.Start();
            foreach (string tap in taps) HostProgram.QueueTap(tap);
        }

        /// <summary>Runs frames in real time until done() (true) or the timeout in seconds (false).</summary>
        public bool Run(Func<bool> done, double seconds = 60) { return HostProgram.Run(done, seconds); }

        /// <summary>Taps the shown object of that name (NGUI's OnClick) once it has been shown a frame, then runs until done().</summary>
        public bool Tap(string name, Func<bool> done, double seconds = 60)
        {
            HostProgram.QueueTap(name);
            return Run(done, seconds);
        }

        /// <summary>The player taps the shown object (NGUI sends it OnClick), then a second of frames passes.</summary>
        public GameObject Tap(GameObject go)
        {
            Assert.True(go != null && go.activeInHierarchy, "nothing shown to tap");
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Run(() => false, 1);
            return go;
        }

        /// <summary>A game service (SettlementService, GameService, ...) of the running game.</summary>
        public static T Service<T>() where T : Belvevik.Server.Api.GSService { return KotrContext.Instance.ServerContext.Api.Services.GetService<T>(); }

        /// <summary>The text of the shown label object of that name ("" when none is shown).</summary>
        public static string Label(string name)
        {
            GameObject go = GameObject.Find(name);
            UILabel label = go != null ? go.GetComponent<UILabel>() : null;
            return label != null ? label.text : "";
        }

        /// <summary>The player quits; the engine and the servers stop.</summary>
        public void Dispose()
        {
            Application.Quit();
            NewProgram();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Servers.StopAsync().Wait();
        }

        static List<KeyValuePair<FieldInfo, object>> s_statics;

        // The game's static fields as a new program has them, taken when this test assembly loads (before any test runs the game),
        // as the Android player that the host plays.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void TakeStatics()
        {
            RuntimePlatform platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            s_statics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Assembly a in new[] { typeof(KotrContext).Assembly, typeof(HostProgram).Assembly })
                foreach (Type t in a.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) s_statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            Application.platform = platform;
        }

        /// <summary>
        /// A new program (before HostProgram.Start): the engine's objects gone, the game's static fields set back as TakeStatics found
        /// them (collections then empty emptied again), a destroyed engine object among them forgotten. The game's coroutines leave
        /// their own synchronization context on this thread: dropped.
        /// </summary>
        public static void NewProgram()
        {
            Application.platform = RuntimePlatform.Android;
            EngineLoop.Reset();
            // NGUI's Localization made anew by a script's OnDisable during that teardown lives on in its own static: gone too.
            if (Localization.isActive) UnityEngine.Object.DestroyImmediate(Localization.instance.gameObject);
            SynchronizationContext.SetSynchronizationContext(null);
            foreach (KeyValuePair<FieldInfo, object> s in s_statics)
            {
                s.Key.SetValue(null, s.Value is UnityEngine.Object o && o == null ? null : s.Value);
                if (Empty(s.Value)) s.Value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(s.Value, null);
            }
        }

        static bool Empty(object value)
        {
            return value is System.Collections.ICollection c && c.Count == 0 && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null;
        }

        // The shipped resources with these servers' address in place of the one the README's start uses.
        static string ResourcesFor(string baseUrl, string data)
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Resources"), copy = Path.Combine(data, "Resources");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace("127.0.0.1:5080", new Uri(baseUrl).Authority));
            }
            return copy;
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<Game> { }
}
