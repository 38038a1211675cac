using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cymetec;
using Cymetec.Platform.MessagePack;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;
using HostProgram = Belvevik.Host.Program;

namespace Belvevik.Tests.Behaviour
{
    // Events tracked through CymetecPlatform are batched by AnalyticsService and posted to the collector that the
    // platform config's TitanUrl names (here a local receiver in place of the stand-in collector), after the device registers there.
    public class AnalyticsTests : IDisposable
    {
        readonly List<LocalServer.Request> _posts = new List<LocalServer.Request>();
        readonly LocalServer _collector;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "belvevik-analytics-" + Guid.NewGuid().ToString("N"));
        readonly string _dataPath = EngineLoop.PersistentDataPath;

        public AnalyticsTests()
        {
            _collector = new LocalServer(r =>
            {
                if (r.Path == "/analytics/register")
                    return (200, MsgPackSerializer.SerializeObject(new RegisterResponse { Success = true, DeviceToken = "device-1" }));
                lock (_posts) _posts.Add(r);
                return (200, "");
            });
            Plumbing.FreshEngine();
            // The shipped resources, with the config's collector setting pointed at the receiver.
            foreach (string file in Directory.GetFiles(Plumbing.ShippedResources(), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(_dir, Path.GetRelativePath(Plumbing.ShippedResources(), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            PointAtCollector(_dir);
            EngineLoop.ResourcesRoot = _dir;
            EngineLoop.PersistentDataPath = Path.Combine(_dir, "data");
        }

        void PointAtCollector(string resources)
        {
            string config = Path.Combine(resources, "CymetecPlatformConfig.json");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "\"_titanUrl\":\\s*\"[^\"]*\"", "\"_titanUrl\": \"" + _collector.Url + "/analytics\""));
        }

        public void Dispose()
        {
            _collector.Dispose();
            EngineLoop.ResourcesRoot = Plumbing.ShippedResources();
            EngineLoop.PersistentDataPath = _dataPath;
        }

        CymetecPlatform Registered()
        {
            CymetecPlatform platform = CymetecPlatform.Instance;
            Assert.True(EngineLoop.RunUntil(() => AnalyticsService.Instance.DeviceToken != null, 20));
            return platform;
        }

        EventBatch Posted(int i)
        {
            lock (_posts) return MsgPackSerializer.Deserialize<EventBatch>(_posts[i].Body);
        }

        int PostCount { get { lock (_posts) return _posts.Count; } }

        // From the start: the engine's OnApplicationPause(false) has ClientSingleton track the app's open; the batch waits for the
        // flush period, but the player's sending the game to the background (the host's "pause") posts it with the device token.
        [Fact]
        public void TheStartTracksTheAppOpenWhichThePauseSendsWithTheDeviceToken()
        {
            using Game game = new Game(g => PointAtCollector(g.ResourcesRoot));
            Assert.True(game.Run(() => AnalyticsService.Instance.DeviceToken != null, 20));
            Assert.Equal(0, PostCount);
            HostProgram.Pause(true);
            Assert.True(game.Run(() => PostCount > 0, 20));

            EventBatch batch = Posted(0);
            Assert.Equal(("device-1", 1), (batch.DeviceToken, batch.Sequence));
            Assert.Equal(false, batch.Events.Single(e => e.Name == "sys.app_open").Parameters["is_warm_start"]);
            Assert.Equal(("/analytics/event", "standin-titan-key"), (_posts[0].Path, _posts[0].Headers["x-cymetec-titan-auth"]));
            HostProgram.Pause(false);
            Assert.True(game.Run(() => AnalyticsService.Instance.NumPendingEvents > 0, 5));
        }

        [Fact]
        public void TheThirtiethPendingEventSendsTheBatchAtOnce()
        {
            CymetecPlatform platform = Registered();
            EngineLoop.Frame();
            float start = Time.time;
            for (int i = 0; i < 30; i++) platform.TrackCustomEvent("tap", "n", i);

            Assert.True(EngineLoop.RunUntil(() => PostCount > 0, 20));
            Assert.Equal(30, Posted(0).Events.Count);
            Assert.True(Time.time < start + 10);
        }

        // In the editor (as on any player but Android's and iOS's) the push tags go to the service that only logs them.
        [Fact]
        public void InTheEditorAPushTagGoesToTheServiceThatLogsIt()
        {
            var logged = new List<string>();
            Application.LogCallback log = (line, stack, type) => logged.Add(line);
            RuntimePlatform platform = Application.platform;
            Application.platform = RuntimePlatform.OSXEditor;
            Application.logMessageReceived += log;
            try
            {
                Cymetec.UrbanAirship.UrbanAirship.Instance.SetPushTag("vip");
                Assert.Contains("Ignoring SetTag vip", logged);
            }
            finally
            {
                Application.logMessageReceived -= log;
                Application.platform = platform;
            }
        }
    }
}
