using System.Linq;
using System.Reflection;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;
using Paths = Belvevik.Tests.Settlement.SettlementGame;

namespace Belvevik.Tests.Progression
{
    // Job 35 (issues 20, 25): a new player's tutorial, each stage moved on by the server's tutorial_stage as the player does what it asks.
    public class TutorialTests
    {
        [Fact]
        public void Job35_ANewPlayersTutorialGoesStageByStageAsThePlayerDoesWhatEachAsksToItsEnd()
        {
            using (Game game = new Game())
            {
                var player = new ProgressionGame.Taps(game);
                TutorialManager tutorial = ClientSingleton.Instance.TutorialManager;
                // The player taps the advisor's window on (its next page, or closed).
                void Advisor()
                {
                    TutorialHolder holder = null;
                    player.Await(() => (holder = ProgressionGame.Shown<TutorialHolder>()) != null && holder.IsCinematicOpen, "the advisor's window", 30);
                    TutorialWindow.TutorialWindowState read = TutorialWindow.LastCompletedState;
                    player.Tap(ProgressionGame.Field((Component)typeof(TutorialHolder).GetField("_advisorWindow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(holder), "_listener"));
                    player.Await(() => TutorialWindow.LastCompletedState != read, "the advisor's window read");
                }
                void Stage(int stage) { player.Await(() => tutorial.TutorialState == stage, "tutorial stage " + stage, 30); }
                GameObject Card(string upgrade) { return Object.FindObjectsOfType<BuildingOverlayButton>().First(b => b._status?.ID == upgrade && b._button.gameObject.activeInHierarchy)._button.gameObject; }

                // Stage 1 (tutorial_stage 0): the province scene's intro, the advisor's welcome in the settlement; the player harvests timber.
                TutorialIntro intro = null;
                player.Await(() => (intro = ProgressionGame.Shown<TutorialIntro>()) != null && TransitionManager.CurrentScene == "LevelProgression", "the tutorial's intro in the province scene");
                Assert.Equal(1, tutorial.TutorialState);
                player.Tap(ProgressionGame.Field(intro, "_button"));
                Advisor();
                player.Tap(Paths.Shown("Settlement/TIMBER_PRODUCTION/ProducerDistrictMenu(Clone)/_collectButton"));

                // Stage 2: the advisor tells of buildings; the player builds the keep's next level (the queue window opens on it).
                Stage(2);
                Advisor();
                player.Tap(Card("KEEP_lvl_2"));
                player.Tap("_buildButton");

                // Stage 3: the player speeds the building up from its queue row.
                Stage(3);
                player.Tap(Paths.Shown("QueueWindow(Clone)/_holder/BuildSlotRow(Clone)/PremiumbuttonWidget(Clone)/_button/_eventListener"));

                // Stage 4: a building's popup shown and closed, the advisor tells of troops; the player recruits five from the troops screen.
                Stage(4);
                player.Tap(Card("KEEP_WALL"));
                player.Tap(ProgressionGame.Field(ProgressionGame.Shown<PopupWindow>(), "_listener"));
                Advisor();
                player.Tap("02-Troops");
                RecruitColumn column = null;
                player.Await(() => (column = Object.FindObjectsOfType<RecruitColumn>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.UnitId == 1)) != null, "the spearmen's column");
                for (int i = 0; i < 4; i++) player.Tap(ProgressionGame.Field(column.GetComponentInChildren<NumberInput>(), "_plusButton"));
                player.Tap(ProgressionGame.Field(column.GetComponentInChildren<TimeButton>(), "_button"));

                // Stage 5: the advisor's two pages; on the world map the player sends the commander on the first camp.
                Stage(5);
                Advisor();
                Advisor();
                game.Run(() => Time.time > TransitionManager._lastTransitionTime + TransitionManager._cooldown + 1.5);
                player.Tap("_worldMapImageButton");
                player.Await(() => Object.FindObjectsOfType<WorldMapManager>().Any(m => m.PathManager != null && m.PathManager.PathFinderReady), "the world map", 30);
                Belvevik.Kotr.Model.Pve.Target camp = Game.Service<Belvevik.Kotr.Service.PveService>().GetCurrentTargets().First(t => t.Level == 1);
                typeof(WorldMapManager).Assembly.GetType("Belvevik.Kotr.Events.MapControl").GetMethod("TriggerOnTileTapped")
                    .Invoke(null, new object[] { new Belvevik.Kotr.Model.WorldMap.MapPoint(camp.Position.X, camp.Position.Y) });
                player.Tap("_attackButton");

                // The end (every bit set): the advisor's last pages, back in the settlement; the quests screen ends the tutorial.
                Stage(Belvevik.Kotr.Model.Kingdom.MAX_TUTORIAL_CLIENT_STATE);
                lock (game.World.Lock) Assert.Equal(int.MaxValue, (int)game.Player.Kingdom["tutorial_stage"]);
                Advisor();
                Advisor();
                Assert.Equal("settlement", TransitionManager.CurrentScene);
                player.Tap("QuestsButton");
                player.Await(() => tutorial.TutorialComplete, "the tutorial complete");
            }
        }
    }
}
