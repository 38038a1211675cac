using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // A level that takes the kingdom to the next province, in a game of its own.
    public class ProvinceTests
    {
        [Fact]
        public void Job36_AProvinceUpShowsTheLevelUpToProvinceScreenAndItsButtonRunsTheMoveThroughToTheWorldMap()
        {
            using (Game game = new Game(true))
            {
                var player = new ProgressionGame.Taps(game);
                player.CloseWelcomeNews();

                // The kingdom a few points short of level 5, where the static model's second province starts (the XP of the levels
                // before it is more than a test plays for); the player builds the keep's next level and speeds it up: its XP takes the
                // kingdom there, and the server makes the province move due (its state and a province_up notification).
                lock (game.World.Lock) { game.Player.Kingdom["level"] = 4; game.Player.Kingdom["xp"] = (long)game.Player.Kingdom["level_end_xp"] - 1; }
                player.BuildKeepsNextLevel();
                lock (game.World.Lock) Assert.Equal((int)KingdomState.ProvinceUpRequired, (int)game.Player.Kingdom["state"]);

                // The game's periodic sync brings the notification; the settlement's notification tree opens the province scene with the
                // level-up screen: the level and its reward, the gold of the level's entry in the static model.
                LevelupToProvince screen = null;
                player.Await(() => (screen = ProgressionGame.Shown<LevelupToProvince>()) != null, "the level-up-to-province screen", 30);
                Assert.Equal("5", Game.Label("_levelLabel"));
                Assert.StartsWith("25 ", Game.Label("_goldAmountLabel"));

                // Its button: HandleState acknowledges the required move (the server makes it pending), the province monitor
                // acknowledges the pending one (the server clears it): the province is moved up, the screen closes, the scene's
                // animation runs and the game goes on to the world map.
                bool moved = false;
                Belvevik.Kotr.Events.Server.MapEvents.OnMovedUpProvince += () => moved = true;
                player.Tap(ProgressionGame.Field(screen, "_button"));
                player.Await(() => moved, "the province moved up", 20);
                player.Await(() => ProgressionGame.Shown<LevelupToProvince>() == null, "the screen closed", 20);
                player.Await(() => ClientSingleton.Instance.TransitionManager.GetCurrentSceneName() == "worldmap" && ProgressionGame.Shown<ProvinceProgression>() == null, "the world map after the province scene", 30);
                player.Await(() => { lock (game.World.Lock) return !game.Player.Notifications.Exists(n => (string)n["id"] == "province_up"); }, "the province_up notification taken", 5);
                lock (game.World.Lock) Assert.Equal(0, (int)game.Player.Kingdom["state"]);
                Assert.Equal(KingdomState.NoState, Game.Service<SettlementService>().GetKingdomState());
                // The move placed the kingdom in the second province's world (the second band of levels).
                Assert.Equal(1, Game.Service<WorldMapService>().GetOurWorldId());
                lock (game.World.Lock) Assert.Equal(1, game.Player.X / 256);
            }
        }
    }
}
