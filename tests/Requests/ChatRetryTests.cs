/*
 * Drives KotrContext's chat reconnection counter through ChatConnectFailsafe on a freshly started
 * client. The first test counts failed attempts until the max-retries event fires, and checks that
 * a handler added after that fires at once. The second test reads ChatRetryInterval before each
 * attempt to trace how it grows.
 */
using Belvevik.Kotr.Context;
using Xunit;

namespace Belvevik.Tests.Requests
{
    // KotrContext's chat reconnection: how many attempts it makes and how long the client waits between them.
    public class ChatRetryTests
    {
        [Fact]
        public void EveryAttemptCountsAndAfterTenTheMaxRetriesHandlersFireUntilTheCountIsReset()
        {
            // Client.Start replaces the process-wide KotrContext and resets its attempt count, so
            // each test counts from zero.
            Client.Start("http://127.0.0.1:9/game");
            KotrContext kotr = KotrContext.Instance;
            int maxed = 0, late = 0;
            KotrContext.SimpleEvent onMax = () => maxed++, onLate = () => late++;
            KotrContext.OnMaxRetriesDelegate += onMax;

            // MAX_CHAT_RECONNECTIONS failures stay within the limit; only the next one fires
            // OnMaxRetriesDelegate.
            for (int i = 0; i < KotrContext.MAX_CHAT_RECONNECTIONS; i++) kotr.ChatConnectFailsafe();
            Assert.Equal(0, maxed);
            kotr.ChatConnectFailsafe();
            Assert.Equal(1, maxed);
            // Subscribing once the limit is reached fires the new handler straight away, so late
            // is 1 without another attempt.
            KotrContext.OnMaxRetriesDelegate += onLate;
            Assert.Equal(1, late);
            kotr.ResetConnectionAttempts();
            // After the reset this failure is under the limit again, so late stays at 1.
            kotr.ChatConnectFailsafe();

            KotrContext.OnMaxRetriesDelegate -= onMax;
            KotrContext.OnMaxRetriesDelegate -= onLate;
            Assert.Equal(1, late);
        }

        [Fact]
        public void TheWaitBeforeTheNextAttemptGrowsAsEToTheZeroPointFourTimesTheAttempts()
        {
            Client.Start("http://127.0.0.1:9/game");
            KotrContext kotr = KotrContext.Instance;
            int[] waits = new int[11];
            for (int i = 0; i <= 10; i++)
            {
                waits[i] = kotr.ChatRetryInterval;
                kotr.ChatConnectFailsafe();
            }

            // e^(0.4·0) = 1, e^(0.4·5) = e^2 ≈ 7.39 read as 7, and e^(0.4·10) = e^4 ≈ 54.6 read as
            // 54, so the fraction is dropped.
            Assert.Equal((1, 7, 54), (waits[0], waits[5], waits[10]));
        }
    }
}
