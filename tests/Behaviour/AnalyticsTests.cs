using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cymetec;
using Cymetec.Platform.MessagePack;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Behaviour
{
    // Job 47: events tracked through CymetecPlatform are batched by AnalyticsService and posted to the collector that the
    // platform config's TitanUrl names (here a local receiver), after the device registers there.
    public class AnalyticsTests : IDisposable
    {
        readonly List<LocalServer.Request> _posts = new List<LocalServer.Request>();
        readonly LocalServer _collector;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "t007-analytics-" + Guid.NewGuid().ToString("N"));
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
            string config = Path.Combine(_dir, "CymetecPlatformConfig.json");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "\"_titanUrl\":\\s*\"[^\"]*\"", "\"_titanUrl\": \"" + _collector.Url + "/analytics\""));
            EngineLoop.ResourcesRoot = _dir;
            EngineLoop.PersistentDataPath = Path.Combine(_dir, "data");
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

        [Fact]
        public void ATrackedEventWaitsForTheFlushPeriodAndGoesOutInOneBatchWithTheDeviceToken()
        {
            CymetecPlatform platform = Registered();
            platform.TrackCustomEvent("Quest_Done", "Quest", 7);

            EngineLoop.RunUntil(() => Time.time > 100, 20, 1f);
            Assert.Equal(0, PostCount);
            Assert.True(EngineLoop.RunUntil(() => PostCount > 0, 20, 1f));

            EventBatch batch = Posted(0);
            Assert.Equal("device-1", batch.DeviceToken);
            Assert.Equal(1, batch.Sequence);
            Assert.Equal(7L, batch.Events.Single(e => e.Name == "quest_done").Parameters["quest"]);
            Assert.Contains(batch.Events, e => e.Name == "sys.install");
            Assert.Equal(("/analytics/event", "standin-titan-key"), (_posts[0].Path, _posts[0].Headers["x-cymetec-titan-auth"]));
            Assert.Equal(1, PostCount);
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
    }
}
