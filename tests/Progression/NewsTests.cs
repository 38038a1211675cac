using System.Linq;
using Belvevik.Kotr.Services;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // The live-ops news the settlement's notification tree shows once a session, in a game of its own.
    public class NewsTests
    {
        [Fact]
        public void Job38_TheWelcomeNewsListTheLiveOpsMessagesAndTappingOneShowsIt()
        {
            using (Game game = new Game(true))
            {
                var player = new ProgressionGame.Taps(game);

                // The tree fetched the live-ops messages, found them unread and shows the welcome news: one item a message.
                ReportsList list = null;
                player.Await(() => (list = ProgressionGame.Shown<ReportsList>()) != null, "the welcome news");
                GameNewsItem[] items = null;
                player.Await(() => (items = list.GetComponentsInChildren<GameNewsItem>().Where(i => i.gameObject.activeInHierarchy).ToArray()).Length == 2, "the two messages listed");
                Assert.Equal(new[] { "m1", "m2" }, items.Select(i => i.MessageId));

                // Tapping the second opens its screen, which asks for that one message and shows its text; the message is then read.
                player.Tap(items[1].gameObject);
                GameNewsScreen screen = null;
                player.Await(() => (screen = ProgressionGame.Shown<GameNewsScreen>()) != null && Game.Label("_title") == "news_tournament_content", "the message's text");
                Assert.Equal("viewed", UserPrefs.GetString("GN_m2", true));
                Assert.Equal("", UserPrefs.GetString("GN_m1", true) ?? "");
            }
        }
    }
}
