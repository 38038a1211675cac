using System;
using System.Linq;
using System.Net.Http;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Settlement
{
    /// <summary>
    /// One game of a new player past the tutorial (tests/Start's Game), shared by the settlement job tests, and the player's
    /// taps on its objects, found by their path in the scene ("Settlement/KEEP/KeepDistrictMenu(Clone)/_button").
    /// </summary>
    public sealed class SettlementGame : IDisposable
    {
        static readonly HttpClient Http = new HttpClient();
        public Game Game { get; } = new Game(true);

        // The settlement preloads its panels as it opens, and the game's UI refuses a panel made again within a second (its
        // guard against repeated taps): the player's first tap comes after that second.
        public SettlementGame() { Run(() => false, 1.5); }

        public World World { get { return Game.World; } }
        public Player Player { get { return Game.Player; } }
        public static T Service<T>() where T : Belvevik.Server.Api.GSService { return Start.Game.Service<T>(); }
        public static T Model<T>() where T : Belvevik.Server.Api.GSModel { return KotrContext.Instance.ServerContext.Api.Models.FetchModel<T>(); }

        public bool Run(Func<bool> done, double seconds = 20) { return Game.Run(done, seconds); }

        /// <summary>The shown object at that path (each step a child's name, the first any shown object's), or null.</summary>
        public static GameObject Shown(string path)
        {
            string[] steps = path.Split('/');
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == steps[0]))
            {
                Transform at = t;
                for (int i = 1; i < steps.Length && at != null; i++) at = at.Cast<Transform>().FirstOrDefault(c => c.name == steps[i]);
                if (at != null && at.gameObject.activeInHierarchy) return at.gameObject;
            }
            return null;
        }

        public static string Text(string path)
        {
            GameObject go = Shown(path);
            return go != null ? go.GetComponent<UILabel>().text : null;
        }

        /// <summary>The player taps the object at that path once it is shown (NGUI sends it OnClick), then a second of frames passes.</summary>
        public GameObject Tap(string path)
        {
            GameObject go = null;
            Assert.True(Run(() => (go = Shown(path)) != null, 10), path + " is not shown");
            return Tap(go);
        }

        public GameObject Tap(GameObject go) { return Game.Tap(go); }

        /// <summary>Runs frames until the condition holds, else fails with what was awaited.</summary>
        public void Await(Func<bool> done, string what, double seconds = 20)
        {
            Assert.True(Run(done, seconds), "not seen: " + what);
        }

        /// <summary>Moves the game server's clock on (tasks and marches finish by it).</summary>
        public void Advance(int seconds) { Http.PostAsync(World.BaseUrl + "/admin/clock?advance=" + seconds, null).Wait(); }

        /// <summary>An NPC neighbour's commander marches on the player's districts and, the clock moved on, wins (the operator's /admin/attack).</summary>
        public void Attacked(string districts)
        {
            string npc = World.Accounts.Values.First(a => a.MasterId == null && a.Name == "Southfold").Id;
            Assert.True(Http.PostAsync(World.BaseUrl + "/admin/attack?attacker=" + npc + "&target=" + Player.Id + "&districts=" + districts, null).Result.IsSuccessStatusCode);
            Advance(3600);
        }

        /// <summary>The game's sync with the game server (its periodic one, brought forward).</summary>
        public void Sync()
        {
            bool done = false;
            Service<GameService>().ForceSyncWithGameServer(new CallbackContainer<int>(r => done = true, e => done = true));
            Await(() => done, "the sync's answer");
        }

        /// <summary>Every builder free again: the server's clock moves a day on and the finished tasks are collected.</summary>
        public void FreeBuilders()
        {
            Advance(86400);
            Sync();
            foreach (QueueItem item in Service<SettlementService>().GetQueueData().BuilderQueue.ToList())
                Service<SettlementService>().CollectTaskItem(QueueData.QueueType.BUILDER, item.TaskId);
            Await(() => Service<SettlementService>().GetQueueData().BuilderQueue.Count == 0, "the builder queue emptied");
        }

        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Settlement")]
    public class SettlementCollection : ICollectionFixture<SettlementGame> { }
}
