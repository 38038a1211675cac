// The engine's part of the start (what Unity does, here; not the game): it registers the scenes and prefabs, loads the first scene
// and runs frames in real time until the game calls Application.Quit. A player's tap on a named object comes from the
// command line (--tap NAME, done once when that object is shown) or from standard input ("tap NAME"); "type NAME TEXT" selects
// that shown input, types the text into it and leaves it ("\\n" in it presses Return); the lines "pause" and "resume" send the app to the
// background and back, as a phone does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Belvevik.Kotr.Services.ClientConfig;
using UnityEngine;

namespace Belvevik.Host
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        static readonly Queue<KeyValuePair<string, string>> s_taps = new Queue<KeyValuePair<string, string>>();
        static volatile bool s_pause;
        static bool s_paused;

        /// <summary>dotnet run --project host [-- [--data DIR] [--resources DIR] [--tap NAME]...]: the device's data folder (player prefs, caches),
        /// the folder Resources.Load reads (default: Resources beside the program) and the player's taps.</summary>
        public static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") EngineLoop.PersistentDataPath = args[i + 1];
                else if (args[i] == "--resources") EngineLoop.ResourcesRoot = args[i + 1];
                else if (args[i] == "--tap") QueueTap(args[i + 1]);
                else { Console.Error.WriteLine("usage: BelvevikHost [--data DIR] [--resources DIR] [--tap NAME]..."); return 2; }
            }
            new Thread(ReadInput) { IsBackground = true }.Start();
            Start();
            Run(() => false, double.PositiveInfinity);
            return 0;
        }

        /// <summary>
        /// Plays the Android build (the login tree detects the account the Android way), registers the scenes and prefabs, keeps the
        /// player prefs in the data folder and loads the first scene.
        /// </summary>
        public static void Start()
        {
            Application.platform = RuntimePlatform.Android;
            EngineLoop.PlayerPrefsFile = Path.Combine(EngineLoop.PersistentDataPath, "PlayerPrefs.json");
            Placeholders.RegisterScenes(Path.Combine(AppContext.BaseDirectory, "scenes.json"));
            Placeholders.RegisterPrefabs(Path.Combine(EngineLoop.ResourcesRoot, "prefabs.json"));
            EngineLoop.LoadScene(GameConfig.LoadConfig().ShowServerSelect ? "serverselect" : "dynamicloading");
        }

        /// <summary>Runs frames in real time until Application.Quit, done() or the timeout (seconds): true when done() came true.</summary>
        public static bool Run(Func<bool> done, double timeoutSeconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            long frames = 0;
            while (!EngineLoop.QuitRequested)
            {
                if (done()) return true;
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                if (s_pause != s_paused) EngineLoop.ApplicationPause(s_paused = s_pause);
                if (s_paused) { Thread.Sleep(10); frames = (long)(clock.Elapsed.TotalSeconds / FrameTime); continue; }
                EngineLoop.Frame(FrameTime);
                if (Application.loadedLevelName != s_scene) Console.WriteLine("[host] scene " + (s_scene = Application.loadedLevelName));
                Tap();
                frames++;
                int wait = (int)(frames * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            return done();
        }

        /// <summary>Queues a player's tap on the active object of that name (done when such an object is shown).</summary>
        public static void QueueTap(string name)
        {
            lock (s_taps) s_taps.Enqueue(new KeyValuePair<string, string>(name, null));
        }

        /// <summary>Queues the player's typing of text into the active input of that name (selected first, as a tap on it does).</summary>
        public static void QueueType(string name, string text)
        {
            lock (s_taps) s_taps.Enqueue(new KeyValuePair<string, string>(name, text));
        }

        /// <summary>The app goes to the background (true: no frames run) or comes back (false), before the next frame.</summary>
        public static void Pause(bool paused)
        {
            s_pause = paused;
        }

        static string s_scene = "";
        static GameObject s_seen;

        // The first queued tap, on its object once that has been shown for a whole frame (its scripts have started): NGUI's camera
        // sends it the click.
        static void Tap()
        {
            string name, text;
            lock (s_taps)
                if (s_taps.Count == 0) return;
                else (name, text) = s_taps.Peek();
            GameObject target = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            bool ready = target != null && ReferenceEquals(target, s_seen);
            s_seen = target;
            if (!ready) return;
            lock (s_taps) s_taps.Dequeue();
            s_seen = null;
            Console.WriteLine("[host] " + (text == null ? "tap " : "type ") + name);
            if (text == null) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            else
            {
                UICamera.selectedObject = target;
                target.SendMessage("OnInput", text.Replace("\\n", "\n"), SendMessageOptions.DontRequireReceiver);
                UICamera.selectedObject = null;
            }
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2);
                if (words.Length == 2 && words[0] == "tap") QueueTap(words[1].Trim());
                else if (words.Length == 2 && words[0] == "type" && words[1].Split(' ', 2) is [string name, string text]) QueueType(name, text);
                else if (words[0] == "pause" || words[0] == "resume") Pause(words[0] == "pause");
            }
        }
    }
}
