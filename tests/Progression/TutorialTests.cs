using System.Reflection;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // Job 35 (issue 20): a new player's tutorial from the kingdom's tutorial_stage, and its skip.
    public class TutorialTests
    {
        [Fact]
        public void Job35_ANewPlayersTutorialRunsItsFirstStepsAndTheSkipButtonEndsIt()
        {
            using (Game game = new Game())
            {
                var player = new ProgressionGame.Taps(game);
                TutorialManager tutorial = ClientSingleton.Instance.TutorialManager;
                lock (game.World.Lock) Assert.Equal(0, (int)game.Player.Kingdom["tutorial_stage"]);

                // Stage 1 (from tutorial_stage 0): the province scene opens with the tutorial's intro; the player dismisses it.
                TutorialIntro intro = null;
                player.Await(() => (intro = ProgressionGame.Shown<TutorialIntro>()) != null && TransitionManager.CurrentScene == "LevelProgression", "the tutorial's intro in the province scene");
                Assert.Equal(1, tutorial.TutorialState);
                player.Tap(ProgressionGame.Field(intro, "_button"));

                // A debug build's config (its game-config's "debug"), the one whose tutorial offers the skip button.
                typeof(GameConfig).GetProperty("IsDebug").SetValue(ClientSingleton.Instance.GameConfig, true);

                // Back in the settlement the advisor welcomes the player; tapping the window goes on (a debug build then offers the skip).
                TutorialHolder holder = null;
                player.Await(() => TransitionManager.CurrentScene == "settlement" && (holder = ProgressionGame.Shown<TutorialHolder>()) != null && holder.IsCinematicOpen, "the advisor's welcome", 30);
                player.Tap(ProgressionGame.Field((Component)typeof(TutorialHolder).GetField("_advisorWindow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(holder), "_listener"));
                GameObject skip = ProgressionGame.Field(holder, "_skipButton");
                player.Await(() => !holder.IsCinematicOpen && skip.activeInHierarchy, "the welcome closed and the skip button shown");

                // Skip: skip_tutorial is sent, the server's kingdom is past the tutorial and the client's tutorial is complete.
                player.Tap(skip);
                player.Await(() => { lock (game.World.Lock) return (int)game.Player.Kingdom["tutorial_stage"] == int.MaxValue; }, "skip_tutorial on the server");
                Assert.True(tutorial.TutorialComplete);
                Assert.False(skip.activeInHierarchy);
            }
        }
    }
}
