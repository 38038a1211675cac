using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Belvevik.Kotr.Service;
using StandIn.Servers;
using Xunit;
using Resources = Belvevik.Kotr.Model.Resources;

namespace Belvevik.Tests.Start
{
    // The start as the host runs it, against the stand-in servers: a new player through the login tree to the settlement
    // (Game), then a second start (a new program on the same device data) that logs in with the saved credentials.
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void NewPlayerReachesTheSettlementAndASecondStartLogsInWithTheSavedAccount()
        {
            using (Game game = new Game())
            {
                Player player = game.Player;
                Assert.False(string.IsNullOrEmpty(player.Name));
                SettlementService settlement = Game.Service<SettlementService>();
                Assert.Equal(player.Name, settlement.GetKingdomName());
                Assert.Equal(player.Name, Game.Label("_playerName"));
                Resources resources = settlement.GetCurrentResources();
                Assert.Equal((long)player.Res("premium_currency"), resources.PremiumCurrency);
                Assert.Equal((long)player.Res("silver"), resources.Silver);
                Assert.Equal((long)player.Res("food"), resources.Food);
                Assert.Equal((long)player.Res("timber"), resources.Timber);
                Assert.Equal((long)player.Res("stone"), resources.Stone);
                Assert.Equal((long)player.Res("ore"), resources.Ore);

                // The player starts the program again and taps "continue": no new account, a new session for the saved one.
                int masters = game.World.Masters.Count, sessions = game.World.InstanceSessions.Values.Count(a => a.Id == player.Id);
                Assert.Contains("[host] scene settlement", StartAgain(game, "--tap", "_mainInteractionButton"));
                Assert.Equal(masters, game.World.Masters.Count);
                Assert.True(game.World.InstanceSessions.Values.Count(a => a.Id == player.Id) > sessions, "no new session for the saved account");
            }
        }

        // Runs the host program on the game's device data until it shows the settlement (or a minute passes); answers what it printed.
        static string StartAgain(Game game, params string[] taps)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
            string host = Path.Combine(AppContext.BaseDirectory, "BelvevikHost.dll");
            foreach (string a in new[] { host, "--data", game.Data, "--resources", game.ResourcesRoot }.Concat(taps)) info.ArgumentList.Add(a);
            var output = new StringBuilder();
            using (Process p = Process.Start(info))
            {
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && !p.HasExited; Thread.Sleep(100))
                    lock (output) if (output.ToString().Contains("[host] scene settlement")) break;
                if (!p.HasExited) p.Kill();
                p.WaitForExit();
            }
            lock (output) return output.ToString();
        }
    }
}
