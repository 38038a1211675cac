using System.Linq;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Tests.Start;
using StandIn.Servers;
using UnityEngine;
using Xunit;
using HostProgram = Belvevik.Host.Program;

namespace Belvevik.Tests.Progression
{
    // The options' audio sliders and the rate dialog a level up brings, in the folder's shared game.
    [Collection("Progression")]
    public class SettingsTests
    {
        readonly ProgressionGame _game;
        readonly ProgressionGame.Taps _player;

        public SettingsTests(ProgressionGame game) { _game = game; _player = new ProgressionGame.Taps(game.Game); }

        [Fact]
        public void TheAudioSlidersSetTheMusicAndSoundEffectsVolumes()
        {
            OptionsPanel options = _player.OpenOptions("options_settings");
            AudioManager audio = ClientSingleton.Instance.AudioManager;
            // The player drags the music slider to 0.3 and the sound one to 0.9: the rows keep to their 10 steps (3/9, 8/9), the account's
            // preferences take the volumes and each channel's source plays at its own.
            _player.Row<RowSliderWidget>(options, "options_music_volume").GetComponentInChildren<UISlider>().sliderValue = 0.3f;
            _player.Row<RowSliderWidget>(options, "options_sfx_volume").GetComponentInChildren<UISlider>().sliderValue = 0.9f;
            Assert.Equal(3f / 9, audio.MusicSourceManager.Source.volume, 4);
            Assert.Equal(8f / 9, audio.SoundEffectsSourceManager.Source.volume, 4);
            Assert.Equal(3f / 9, audio.MusicSourceManager.Volume, 4);
            // The music that a scene's load starts plays at the music volume itself.
            audio.PlayMusic("music/music_01", true);
            Assert.Equal(3f / 9, audio.MusicSourceManager.Source.volume, 4);
            _player.Tap(options.closeButton.gameObject);
            _game.Await(() => !options.gameObject.activeInHierarchy, "the options closed");
        }

        [Fact]
        public void ALevelUpToARateLevelOffersTheRateDialogAndRatingRecordsTheVersion()
        {
            // The kingdom reaches the next of the game settings' rate levels on the server; the sync brings its level_up notification.
            int level = KotrContext.Instance.GameSettings.RateMePopupLevels.First(l => l > _game.Player.Level);
            lock (_game.World.Lock)
            {
                _game.Player.Kingdom["level"] = level - 1;
                _game.Player.AddXp((int)((long)_game.Player.Kingdom["level_end_xp"] - (long)_game.Player.Kingdom["xp"]));
            }
            _game.Sync();

            // The notification tree shows the level-up message; once the player collects, it offers the rate dialog.
            LevelUp message = null;
            _game.Await(() => (message = ProgressionGame.Shown<LevelUp>()) != null, "the level-up message");
            Assert.Equal(level.ToString(), ProgressionGame.Field(message, "_levelLabel").GetComponent<UILabel>().text);
            _player.Tap(message._collectPremium.gameObject);
            RateDialog rate = null;
            _game.Await(() => (rate = ProgressionGame.Shown<RateDialog>()) != null, "the rate dialog");
            Assert.Equal(level, _game.Player.Level);
            _player.Tap(ProgressionGame.Field(rate, "_okButton"));
            _game.Await(() => !rate.gameObject.activeInHierarchy, "the rate dialog closed");
            Assert.Equal(ClientSingleton.Instance.GameConfig.BundleVersion, UserPrefs.GetString("ratedVersion", true));
            lock (_game.World.Lock) Assert.DoesNotContain(_game.Player.Notifications, n => (string)n["id"] == "level_up");
        }
    }

    // The support and account categories' button rows, in a game of its own (the reset leaves its player).
    public class SettingsAccountTests
    {
        [Fact]
        public void TheCommunityRowOpensTheCommunityPageAndResetGameSignsTheDeviceOutToTheLoadingScreen()
        {
            using (Game game = new Game(true))
            {
                var player = new ProgressionGame.Taps(game);
                player.CloseWelcomeNews();
                OptionsPanel options = player.OpenOptions("options_support");
                player.Tap(ProgressionGame.Field(player.Row<RowButtonWidget>(options, "options_community"), "_button"));
                Assert.Equal(game.World.BaseUrl + "/files/community.html?sid=" + Account().MasterSessionId, Application.OpenedURLs.Last());

                player.Tap(options.closeButton.gameObject);
                player.Await(() => !options.gameObject.activeInHierarchy, "the options closed");
                options = player.OpenOptions("options_account");
                player.Tap(ProgressionGame.Field(player.Row<RowButtonWidget>(options, "options_reset_game"), "_button"));

                // The account is reset and the loading scene signs the device out: the server's account loses the device's sign-in, and
                // the loading screen offers a new game, which the player starts: the terms, then a new account's settlement.
                MasterAccount master;
                lock (game.World.Lock) master = game.World.Masters.Single();
                player.Await(() => { lock (game.World.Lock) return master.Methods.Count == 0; }, "the device signed out on the server", 60);
                player.Await(() => Game.Label("_mainInteractionButtonLabel") == L10NUtils.Localize("adhoc_start_new_button"), "the start new button");
                Assert.Equal("", Account().MasterId);
                HostProgram.QueueTap("_mainInteractionButton");
                Assert.True(game.Tap("_confirmButton", () => Application.loadedLevelName == "settlement" && Game.Label("_playerName") != "", 90));
                lock (game.World.Lock) Assert.NotEqual(game.Player.Id, game.World.Masters.Last().Instances.Single().Id);
            }
        }

        static Belvevik.Kotr.Model.Platform.UserAccount Account()
        {
            return ((Belvevik.Kotr.Api.IAccountsService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE)).GetUserAccount();
        }
    }
}
