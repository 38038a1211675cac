using System.Reflection;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // Job 36 (issue 20): a level that takes the kingdom to the next province, in a game of its own.
    public class ProvinceTests
    {
        [Fact]
        public void Job36_AProvinceUpShowsTheLevelUpToProvinceScreenAndItsButtonAcknowledgesTheState()
        {
            using (Game game = new Game(true))
            {
                var player = new ProgressionGame.Taps(game);
                player.CloseWelcomeNews();

                // The game server finds the kingdom ready for the next province: its state and a province_up notification.
                lock (game.World.Lock)
                {
                    game.Player.Kingdom["state"] = (int)KingdomState.ProvinceUpRequired;
                    game.Player.Notify("province_up", "notification_province_up", new JsonObject { ["world_x"] = "0", ["world_y"] = "0", ["level"] = "5", ["premium_currency"] = "50" });
                }
                bool synced = false;
                Game.Service<GameService>().ForceSyncWithGameServer(new Belvevik.Kotr.Utility.CallbackContainer<int>(r => synced = true, e => synced = true));

                // The settlement's notification tree opens the province scene with the level-up screen.
                LevelupToProvince screen = null;
                player.Await(() => synced && (screen = ProgressionGame.Shown<LevelupToProvince>()) != null, "the level-up-to-province screen", 30);
                Assert.Equal("5", Game.Label("_levelLabel"));

                // Its button: HandleState sends acknowledge_state for the required province move.
                player.Tap(((Component)typeof(LevelupToProvince).GetField("_button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen)).gameObject);
                player.Await(() => { lock (game.World.Lock) return (int)game.Player.Kingdom["state"] == 0; }, "acknowledge_state on the server", 5);
            }
        }
    }
}
