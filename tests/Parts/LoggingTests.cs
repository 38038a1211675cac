using System.Collections.Generic;
using Belvevik.Lumberjack;
using Xunit;

namespace Belvevik.Tests.Parts
{
    // Job 41: logging through 001's LogContext, as every part logs.
    public class LoggingTests
    {
        [Fact]
        public void HandlerForAContextReceivesItsMessagesAndVerboseAddsLevelContextAndCaller()
        {
            var context = LogContext.Instance;
            var got = new List<(string, LogLevel, LogContextType)>();
            context.LoggerFactory.GetLogger(LogContextType.CHAT).Register((m, l, c) => got.Add((m, l, c)));

            context.VerboseLogging = false;
            Logger.LogChat(LogLevel.WARN, "plain");
            Logger.LogCommand(LogLevel.ERROR, "dropped: no handler for COMMAND");
            context.VerboseLogging = true;
            Logger.LogChat(LogLevel.INFO, "verbose");

            Assert.Equal(2, got.Count);
            Assert.Equal(("plain", LogLevel.WARN, LogContextType.CHAT), got[0]);
            Assert.StartsWith("[INFO:CHAT] verbose [in ", got[1].Item1);
            Assert.Contains(nameof(HandlerForAContextReceivesItsMessagesAndVerboseAddsLevelContextAndCaller), got[1].Item1);
        }
    }
}
