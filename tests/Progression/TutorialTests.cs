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
    // A new player's tutorial, each stage moved on by the server's tutorial_stage as the player does what it asks;
    // at each step its pointer shows the player what to tap.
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
                // The tutorial's pointer (its click marker) is shown over the target: where the target is on the screen (the stand-in's
                // cameras map world to screen one to one), in the UI's pixels from the screen's centre.
                GameObject Pointer(System.Func<GameObject> shown)
                {
                    GameObject target = null;
                    player.Await(() => (target = shown()) != null && ProgressionGame.Shown<TutorialHolder>() is TutorialHolder h && ProgressionGame.Field(h, "_clickMarker") is GameObject marker
                        && marker.activeInHierarchy && (Vector2)marker.transform.localPosition == (Vector2)target.transform.position - new Vector2(Screen.width, Screen.height) / 2,
                        "the pointer over its target", 30);
                    return target;
                }
                GameObject Card(string upgrade) { return Object.FindObjectsOfType<BuildingOverlayButton>().FirstOrDefault(b => b._status?.ID == upgrade && b._button.gameObject.activeInHierarchy)?._button.gameObject; }

                // Stage 1 (tutorial_stage 0): the province scene's intro, the advisor's welcome in the settlement; the player harvests timber.
                TutorialIntro intro = null;
                player.Await(() => (intro = ProgressionGame.Shown<TutorialIntro>()) != null && TransitionManager.CurrentScene == "LevelProgression", "the tutorial's intro in the province scene");
                Assert.Equal(1, tutorial.TutorialState);
                player.Tap(ProgressionGame.Field(intro, "_button"));
                Advisor();
                player.Tap(Pointer(() => Paths.Shown("Settlement/TIMBER_PRODUCTION/ProducerDistrictMenu(Clone)/_collectButton")));

                // Stage 2: the advisor tells of buildings; the player builds the monastic gardens (the queue window opens on it).
                Stage(2);
                Advisor();
                player.Tap(Pointer(() => Card("MONASTIC_GARDENS")));
                player.Tap(Pointer(() => ProgressionGame.Shown("_buildButton")));

                // Stage 3: the player comes back to the game later: the pointer shows the queue; from its window the player speeds the building up.
                Stage(3);
                game.Restart("_mainInteractionButton");
                player.Await(() => (tutorial = ClientSingleton.Instance?.TutorialManager) != null && tutorial.TutorialState == 3, "tutorial stage 3 again", 90);
                game.Run(() => false, 1.5); // (the login's cache asked for the queue window: another ask within a second gets none)
                player.Tap(Pointer(() => Paths.Shown("QueueHolder/_sideBar/_eventListener")));
                Pointer(() => Paths.Shown("QueueWindow(Clone)/_holder/BuildSlotRow(Clone)/PremiumbuttonWidget(Clone)"));
                player.Tap(Paths.Shown("QueueWindow(Clone)/_holder/BuildSlotRow(Clone)/PremiumbuttonWidget(Clone)/_button/_eventListener"));

                // Stage 4: the gardens' building-ready popup shows; the player closes it, the advisor tells of troops; the pointer shows the
                // keep's tower, whose button opens the troops screen; the player recruits five.
                Stage(4);
                player.Await(() => Paths.Text("PopupWindow(Clone)/BuildingReadyPopup(Clone)/_buildingName")?.Contains("MONASTIC_GARDENS") == true, "the gardens' popup");
                player.Tap(Pointer(() => ProgressionGame.Shown<PopupWindow>() is PopupWindow popup ? ProgressionGame.Field(popup, "_listener") : null));
                Advisor();
                KeepDistrictMenu keep = Object.FindObjectOfType<KeepDistrictMenu>();
                player.Tap(Pointer(() => keep._button.gameObject));
                RecruitColumn column = null;
                player.Await(() => (column = Object.FindObjectsOfType<RecruitColumn>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.UnitId == 1)) != null, "the spearmen's column");
                for (int i = 0; i < 4; i++) player.Tap(ProgressionGame.Field(column.GetComponentInChildren<NumberInput>(), "_plusButton"));
                player.Tap(ProgressionGame.Field(column.GetComponentInChildren<TimeButton>(), "_button"));

                // Stage 5: the advisor's two pages; on the world map the player sends the commander on the first camp.
                Stage(5);
                Advisor();
                Advisor();
                game.Run(() => Time.time > TransitionManager._lastTransitionTime + TransitionManager._cooldown + 1.5);
                player.Tap(Pointer(() => ProgressionGame.Shown("_worldMapImageButton")));
                player.Await(() => Object.FindObjectsOfType<WorldMapManager>().Any(m => m.PathManager != null && m.PathManager.PathFinderReady), "the world map", 30);
                Belvevik.Kotr.Model.Pve.Target camp = Game.Service<Belvevik.Kotr.Service.PveService>().GetCurrentTargets().First(t => t.Level == 1);
                typeof(WorldMapManager).Assembly.GetType("Belvevik.Kotr.Events.MapControl").GetMethod("TriggerOnTileTapped")
                    .Invoke(null, new object[] { new Belvevik.Kotr.Model.WorldMap.MapPoint(camp.Position.X, camp.Position.Y) });
                player.Tap(Pointer(() => ProgressionGame.Shown("_attackButton")));

                // The end (every bit set): the advisor's last pages, back in the settlement; the quests screen ends the tutorial.
                Stage(Belvevik.Kotr.Model.Kingdom.MAX_TUTORIAL_CLIENT_STATE);
                lock (game.World.Lock) Assert.Equal(int.MaxValue, (int)game.Player.Kingdom["tutorial_stage"]);
                Advisor();
                Advisor();
                Assert.Equal("settlement", TransitionManager.CurrentScene);
                player.Tap(Pointer(() => ProgressionGame.Shown("QuestsButton")));
                player.Await(() => tutorial.TutorialComplete, "the tutorial complete");
            }
        }
    }
}
