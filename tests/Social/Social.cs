using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Social
{
    /// <summary>The social jobs' tests share one started game of their own: a new player past the tutorial (the chat shows then).</summary>
    public sealed class SocialGame : IDisposable
    {
        public Game Game { get; } = new Game(true);
        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Social")]
    public class SocialCollection : ICollectionFixture<SocialGame> { }

    /// <summary>What a player sees and does on the running game: shown widgets, and taps as NGUI's camera sends them.</summary>
    static class Play
    {
        /// <summary>The first shown component of that type that matches.</summary>
        public static T Shown<T>(Func<T, bool> which = null) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy && (which == null || which(c)));
        }

        /// <summary>Runs the game until what() answers something (null when the time runs out).</summary>
        public static T Until<T>(this Game game, Func<T> what, double seconds = 30) where T : class
        {
            T found = null;
            game.Run(() => (found = what()) != null, seconds);
            return found;
        }

        /// <summary>The texts of the shown labels under c.</summary>
        public static List<string> Texts(Component c)
        {
            return c.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.text).ToList();
        }

        /// <summary>Whether an object of that name is shown under c (c's own object included).</summary>
        public static bool Has(Component c, string name)
        {
            return c.GetComponentsInChildren<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);
        }

        /// <summary>The shown object of that name under c (c's own object included).</summary>
        public static GameObject Child(Component c, string name)
        {
            GameObject found = c.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            Assert.True(found != null, "no shown " + name + " under " + c.name + ": " + string.Join(", ", c.GetComponentsInChildren<Transform>().Select(t => t.name + (t.gameObject.activeInHierarchy ? "" : "(off)"))));
            return found;
        }

        /// <summary>The player taps target once it has been shown for a frame, then the game runs until done().</summary>
        public static bool Tap(this Game game, GameObject target, Func<bool> done, double seconds = 30)
        {
            Assert.True(target != null, "nothing to tap");
            Assert.True(game.Run(() => target.activeInHierarchy, seconds), target.name + " is not shown");
            int frames = 0;
            game.Run(() => frames++ > 1, seconds);
            target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return game.Run(done, seconds);
        }
    }
}
