using System.IO;
using System.Linq;
using Belvevik.Kotr.Services;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.AccountJobs.Hands;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Tests.AccountJobs
{
    // A start refused for its version, then a start of a test build that shows the server choice, asks for new terms of
    // service, and follows the servers into maintenance and back.
    public class ServerTests
    {
        [Fact]
        public void ServerChoiceTermsMaintenanceAndForcedUpdate()
        {
            using (Game game = new Game())
            {
                InstanceAccount account = game.World.Masters.Single().Instances.Single();

                // An allowed-version list without this build's 1.4: the next start asks for an update.
                Admin(game, "/admin/versions?allowed=1.0,1.5");
                game.Restart();
                Assert.True(game.Run(() => Application.loadedLevelName == "pleaseupdate"));
                Admin(game, "/admin/versions?allowed=1.0,1.4");

                // A test build shows the servers of build-config; the preset's addresses start the login. The terms changed meanwhile.
                string config = Path.Combine(game.ResourcesRoot, "game-config.json");
                File.WriteAllText(config, File.ReadAllText(config).Replace("\"show-server-select\": false", "\"show-server-select\": true"));
                lock (game.World.Lock) account.TosAccepted = false;
                game.Restart();
                Assert.True(game.Run(() => Shown("_presets") && Object.FindObjectOfType<UIPopupList>().items.Count > 0));
                Assert.Equal(new[] { "stand-in" }, Object.FindObjectOfType<UIPopupList>().items);
                // The custom form's addresses follow the host typed in it (the event server's too); back to the presets.
                Press("_custom");
                Type("_baseUrlLabel", "devbox");
                Assert.Equal("devbox:8085", Game.Label("_eventUrlLabel"));
                Press("_backButton");
                Press("_presets");
                Press("_serverListSubmit");
                Assert.True(game.Run(() => Game.Label("_mainInteractionButtonLabel") == "register_continue_button".Localize()));
                Assert.Equal(game.World.BaseUrl + "/game", ClientSingleton.Instance.GameConfig.GameServerUrl);
                Assert.True(game.Tap("_mainInteractionButton", () => Shown("_confirmButton")));
                Assert.False(account.TosAccepted);
                Assert.True(game.Tap("_confirmButton", () => Application.loadedLevelName == "settlement" && Game.Label("_playerName") != ""));
                Assert.True(account.TosAccepted);

                // Maintenance sends the running game to its scene (the product status is polled every 20 s) and back to the login when it ends.
                Admin(game, "/admin/maintenance?on=true&message=Back+soon");
                Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "maintenance", 60));
                Admin(game, "/admin/maintenance?on=false&message=");
                Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "dynamicloading", 60));
                Assert.True(game.Run(() => Game.Label("_mainInteractionButtonLabel") == "register_continue_button".Localize()));
            }
        }
    }
}
