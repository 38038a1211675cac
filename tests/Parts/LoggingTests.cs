using System;
using System.Linq;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.Social.Play;

namespace Belvevik.Tests.Parts
{
    // Logging through 001's LogContext, as every part logs, read where the game shows its log: the chat's console command.
    public class LoggingTests
    {
        [Fact]
        public void TheChatsConsoleCommandOpensTheLogWindowListingTheGamesLoggedWarnings()
        {
            using (Game game = new Game(true))
            {
                ChatScreen chat = game.Until(() => Shown<ChatScreen>());
                game.Run(() => false, 1);
                chat._input.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                chat._input.gameObject.SendMessage("OnInput", "//console\n", SendMessageOptions.DontRequireReceiver);
                LogWindow log = game.Until(() => Shown<LogWindow>());
                // The list starts with the first warning that a part logged (001 adds its level and context), in yellow.
                Assert.Contains(Texts(log), t => t.StartsWith("#0 [FFEB04][WARN:UI] "));
                // With a compressed DXT1 texture loaded, the memory view sizes it at 4 bits a pixel: 64 x 64 take 2 KB.
                Texture2D dxt1 = new Texture2D(64, 64, TextureFormat.DXT1, false) { name = "dxt1" };
                Assert.True(game.Tap(Child(log, "_memoryListener"), () => Texts(log).Any(t => t.Contains("\ndxt1: "))), "no texture memory");
                Assert.Contains(Texts(log), t => t.Contains("\ndxt1: " + Belvevik.Shared.Utility.Utilities.FormatMemoryUsage(2048) + "\n"));
                GC.KeepAlive(dxt1);
            }
        }
    }
}
