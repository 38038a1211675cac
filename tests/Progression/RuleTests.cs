using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // The rules that notifications and settings rest on, computed by the client, in the shared game (its word list and game settings).
    [Collection("Progression")]
    public class RuleTests
    {
        public RuleTests(ProgressionGame game) { }

        static Notification Client(string id) { return new Notification(id, string.Empty, new Dictionary<string, string>(), DateTime.UtcNow, string.Empty); }

        [Fact]
        public void TheNotificationQueueTakesItsNotificationsInOrderAndAPutOffOneGoesLast()
        {
            NotificationQueue queue = new NotificationQueue();
            queue.Push(Client("upgrade_complete"), true);
            queue.Push(Client("military_spawn"), true);
            queue.Push(Client("item_researched"), true);
            Assert.Equal("upgrade_complete", queue.Peek().Id);

            queue.MoveFrontToBack();
            Assert.Equal("military_spawn", queue.Peek().Id);
            queue.Pop();
            Assert.Equal("item_researched", queue.Peek().Id);
            queue.Pop();
            Assert.Equal("upgrade_complete", queue.Peek().Id);
            queue.Pop();
            Assert.Null(queue.Peek());
            queue.Pop();
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void TheSwearFilterFindsAndStarsListedWordsWholeAndInAnyCase()
        {
            // The game settings switch the filter on; "heck" is on the shipped word list.
            SwearFilter filter = ClientSingleton.Instance.SwearFilter;
            Assert.True(filter.ContaintsProfanity("what the HECK"));
            Assert.False(filter.ContaintsProfanity("checkmate"));
            Assert.Equal("what the ****, Heckford", filter.CensorText("what the heck, Heckford"));
            Assert.False(filter.ContaintsProfanity(""));
        }
    }
}
