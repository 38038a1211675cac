using System.Linq;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.AccountJobs.Hands;
using Belvevik.Shared.Utility.Locale;
using HostProgram = Belvevik.Host.Program;

namespace Belvevik.Tests.AccountJobs
{
    // Signing in on the loading screen, across starts of the game on one device: the player saves the game with an email (a sign-in
    // method linked), signs out (the device's sign-in method removed), starts a new game, then signs in to the saved one (another
    // account) with email and password; Google Play answers "not signed in" and the screen says so.
    public class SignInTests
    {
        const string Email = "ann@example.com", Password = "secret1";

        static bool AtSettlement() { return Application.loadedLevelName == "settlement" && Game.Label("_playerName") != ""; }

        [Fact]
        public void SaveWithAnEmailSignOutAndSignInToTheSavedGameFromANewOne()
        {
            using (Game game = new Game())
            {
                MasterAccount saved = game.World.Masters.Single();
                string[] Methods() { lock (game.World.Lock) return saved.Methods.Select(m => m.Source).ToArray(); }
                string name = game.Player.Name;

                // The next start offers "continue" as this kingdom, and "save": the passwords must match before anything is sent.
                game.Restart();
                Assert.True(game.Run(() => Game.Label("_accountButtonLabel") == "login_save_button".Localize() && Game.Label("_usernameLabel") == name));
                Assert.True(game.Tap("_accountButton", () => Shown("_confirmPasswordInput")));
                Type("_emailInput", Email); Type("_passwordInput", Password); Type("_confirmPasswordInput", "secret2");
                Assert.True(game.Tap("_submitButton", () => Game.Label("_errorDisplay") == "register_password_nomatch".Localize()));
                Assert.Equal(new[] { "android" }, Methods());
                Type("_confirmPasswordInput", "\b1");
                Assert.True(game.Tap("_submitButton", () => Game.Label("_emailLabel") == Email));
                Assert.False(game.Run(() => !Shown("_okButton"), 2)); // the popup stays while the screen under it closes
                lock (game.World.Lock) Assert.Contains(saved.Methods, m => m.Source == "login" && m.Username == Email && m.Password == Password);
                Assert.True(game.Tap("_okButton", AtSettlement));

                // The next start knows the game is saved and continues as this kingdom; the settings' "sign out" removes this device's
                // sign-in method and the loading screen offers a new game.
                game.Restart();
                Assert.True(game.Run(() => Game.Label("_accountButtonLabel") == "sign_out_button".Localize() && Game.Label("_usernameLabel") == name));
                Assert.True(game.Tap("_mainInteractionButton", AtSettlement));
                var player = new Belvevik.Tests.Progression.ProgressionGame.Taps(game);
                player.Tap(Belvevik.Tests.Progression.ProgressionGame.Field(player.Row<RowButtonWidget>(player.OpenOptions("options_account"), "options_sign_out"), "_button"));
                Assert.True(game.Run(() => Game.Label("_mainInteractionButtonLabel") == "adhoc_start_new_button".Localize()));
                Assert.Equal(new[] { "login" }, Methods());
                HostProgram.QueueTap("_mainInteractionButton");
                Assert.True(game.Tap("_confirmButton", AtSettlement));
                Assert.NotEqual(name, Game.Label("_playerName"));

                // The next start: "sign in" warns, then Google Play (not signed in), a wrong password, the right one.
                game.Restart();
                Assert.True(game.Run(() => Game.Label("_accountButtonLabel") == "login_save_button".Localize() && Shown("_signinButton")));
                Assert.True(game.Tap("_signinButton", () => Shown("_cancelButton")));
                Assert.True(game.Tap("_okButton", () => Shown("_googlePlusButton")));
                Assert.True(game.Tap("_googlePlusButton", () => Game.Label("_errorDisplay") == "google_auth_failed".Localize()));
                Type("_emailInput", Email); Type("_passwordInput", "secret2");
                Assert.True(game.Tap("_signinButton", () => Game.Label("_errorDisplay") == "PasswordIncorrect".Localize()));
                Type("_passwordInput", "\b1");
                Assert.True(game.Tap("_signinButton", () => Shown("_cancelButton")));
                Assert.False(game.Run(() => !Shown("_cancelButton"), 2));
                Assert.True(game.Tap("_okButton", AtSettlement));

                Assert.Equal(name, Game.Label("_playerName"));
                AccountsService accounts = (AccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
                Assert.Equal(saved.Id, accounts.GetUserAccount().MasterId);
                Assert.True(accounts.GetUserAccount().IsSecuredCrossPlatform);
                Assert.Equal(new[] { "login", "android" }, Methods());
            }
        }
    }
}
