using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Service;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // Server events through GameEventService. Nothing in the game connects its event connection, so what runs
    // is its tick's sync-only branch: the game polls the server instead.
    [Collection("Progression")]
    public class EventTests
    {
        readonly ProgressionGame _game;

        public EventTests(ProgressionGame game) { _game = game; }

        [Fact]
        public void Job37_WithTheEventConnectionDownTheGameSyncsWithTheServerEveryTenSeconds()
        {
            // The state ChatScreen's debug status shows, and the short poll the service's tick set on the game service.
            Assert.Equal(ServiceState.SyncOnly, ProgressionGame.Service<GameEventService>().GetState());
            Assert.Equal(10, ProgressionGame.Service<GameService>().PeriodicSyncInterval);

            // The server answers the game's own periodic get_player_state about every ten seconds.
            List<DateTime> synced = new List<DateTime>();
            GameEvents.SyncCompleteEvent seen = () => synced.Add(DateTime.UtcNow);
            GameEvents.OnSyncComplete += seen;
            try { _game.Await(() => synced.Count >= 2, "two periodic syncs", 25); }
            finally { GameEvents.OnSyncComplete -= seen; }
            Assert.InRange((synced[1] - synced[0]).TotalSeconds, 9.5, 12);
        }
    }
}
