/*
 * Runs the asset bundle manager end to end against a LocalServer whose manifest lists the bundles
 * each test chooses. Downloaded resets the engine and the download manager's static state, fetches
 * the manifest through a coroutine, builds the manager with LoadLocal and waits for
 * ImmediateComplete. The test then loads assets by "bundle/asset" paths. Errors raised through
 * OnImmediateError are gathered in a list the test passes in, so it can check both failures and
 * their absence.
 */
using System.Collections.Generic;
using System.IO;
using Belvevik.AssetBundleManager;
using Belvevik.Shared.Utility.CrossPlatform;
using UnityEngine;
using Xunit;
using AssetLoader = Belvevik.AssetBundleManager.AssetBundleManager;

namespace Belvevik.Tests.Behaviour
{
    // The asset bundle manager as the login joins it: the manifest fetched from the asset server, the manager made
    // from it as ClientSingleton.SetupAssetManager makes it on a device, the bundles it lists downloaded (the stand-in
    // engine's bundle format), then loaded from and unloaded.
    public class AssetBundleTests
    {
        /// <summary>
        /// Builds one manifest entry as JSON text, keyed by bundle name, with a fixed version of 1,
        /// crc 0 and no deferral. Entry("text", "text.bundle") gives "text" mapped to a
        /// defaultQuality whose fileName is text.bundle. Callers join entries with commas and wrap
        /// them in braces.
        /// </summary>
        static string Entry(string name, string file)
        {
            return "\"" + name + "\":{\"defaultQuality\":{\"fileName\":\"" + file + "\",\"version\":1,\"crc\":0,\"attemptCount\":0,\"deferred\":false}}";
        }

        // The asset server holds one bundle, text.bundle, with the asset "greeting"; the manifest lists what the test names.
        static AssetLoader Downloaded(LocalServer server, List<string> errors)
        {
            // A blank engine, so no download delegator (made once a process) and no download queued.
            Plumbing.FreshEngine();
            // Sets the delegator's private static IsCreated flag back to false, so that a
            // delegator is made again on the fresh engine instead of being taken as already made
            // by an earlier test.
            typeof(AssetLoader).Assembly.GetType("Belvevik.AssetBundleManager.AssetBundleDownloadUpdateDelegator")
                .GetField("IsCreated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // The download queues and the running count are static, so downloads left by an
            // earlier test would otherwise be counted in this one.
            AssetBundleDownloadManager.Downloads.Clear();
            AssetBundleDownloadManager.BackgroundDownloads.Clear();
            AssetBundleDownloadManager.CurrentDownloads = 0;

            // Stays null until the fetch callback runs, which is what the wait below checks for.
            string manifest = null;
            new GameObject("client").AddComponent<CrossPlatformCoroutineStarter>()
                .StartCoroutine(ABUtilities.FetchAssetManifest(server.Url + "/assets/assetManifest_Default.json", m => manifest = m));
            Assert.True(EngineLoop.RunUntil(() => manifest != null, 10));
            // The base URL ends in "/assets", so each entry's file name resolves to a path the
            // server answers, such as /assets/text.bundle.
            var assets = new AssetLoader(server.Url + "/assets", manifest, AssetBundleManagerOptions.LoadLocal);
            // Subscribed before StartDownload, so an error raised during the first download is not
            // missed.
            assets.OnImmediateError += errors.Add;
            assets.StartDownload();
            Assert.True(EngineLoop.RunUntil(() => assets.ImmediateComplete, 10));
            return assets;
        }

        /// <summary>
        /// Answers only the manifest and text.bundle; any other bundle file, such as ghost.bundle,
        /// gets a 404.
        /// </summary>
        static LocalServer AssetServer(string manifestEntries)
        {
            return new LocalServer(r =>
                r.Path == "/assets/assetManifest_Default.json" ? (200, "{" + manifestEntries + "}")
                : r.Path == "/assets/text.bundle" ? (200, "{\"assets\":{\"greeting\":\"hello\"}}")
                : (404, "no such file"));
        }

        [Fact]
        public void AListedBundleIsDownloadedItsAssetLoadsByFolderAndNameAndUnloadingDropsIt()
        {
            var errors = new List<string>();
            using (LocalServer server = AssetServer(Entry("text", "text.bundle")))
            {
                AssetLoader assets = Downloaded(server, errors);

                // The path is the bundle's manifest name, then the asset name inside it.
                Assert.Equal("hello", ((TextAsset)assets.LoadAsset("text/greeting", typeof(TextAsset))).text);
                Assert.Empty(errors);

                assets.UnloadAll();
                // After UnloadAll the same path no longer finds the asset.
                Assert.Null(assets.LoadAsset("text/greeting", typeof(TextAsset)));
            }
        }

        [Fact]
        public void AMissingBundleIsReportedAsFailedWithTheServersErrorAndLoadsNothing()
        {
            var errors = new List<string>();
            using (LocalServer server = AssetServer(Entry("ghost", "ghost.bundle") + "," + Entry("text", "text.bundle")))
            {
                AssetLoader assets = Downloaded(server, errors);

                // Exactly one error, the server's status line for ghost.bundle; the failure does
                // not stop text from downloading.
                Assert.Equal(new[] { "404 Not Found" }, errors);
                Assert.Equal(new[] { "ghost" }, assets.FailedBundles);
                Assert.Null(assets.LoadAsset("ghost/greeting", typeof(TextAsset)));
                Assert.NotNull(assets.LoadAsset("text/greeting", typeof(TextAsset)));
            }
        }
        [Fact]
        public void ABundleThatOnlyTheDevicesOwnManifestListsDoesNotStopTheDownload()
        {
            // The device's shipped manifest (streaming assets) still lists a bundle that the server's manifest has dropped.
            string dataPath = EngineLoop.PersistentDataPath;
            // A fresh temporary directory for the device's stored data, so nothing stored by other
            // tests is read; the old path is restored in the finally block.
            EngineLoop.PersistentDataPath = Directory.CreateTempSubdirectory("belvevik-bundles-").FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Bundles"));
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Bundles", "assetManifest_Default.json"), "{" + Entry("old", "old.bundle") + "}");
                var errors = new List<string>();
                using (LocalServer server = AssetServer(Entry("text", "text.bundle")))
                {
                    AssetLoader assets = Downloaded(server, errors);

                    Assert.Equal("hello", ((TextAsset)assets.LoadAsset("text/greeting", typeof(TextAsset))).text);
                    // No error is raised for "old", although the server never lists or serves it.
                    Assert.Empty(errors);
                }
            }
            finally
            {
                Directory.Delete(EngineLoop.PersistentDataPath, true);
                EngineLoop.PersistentDataPath = dataPath;
            }
        }
    }
}
