using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Progression
{
    // Quests, progression, notifications, push opt-in and settings as a player plays them from the start, against the stand-in servers, in one shared game.
    [Collection("Progression")]
    public class ProgressionJobTests
    {
        readonly ProgressionGame _game;

        public ProgressionJobTests(ProgressionGame game) { _game = game; }

        int ServerRes(string name) { lock (_game.World.Lock) return _game.Player.Res(name); }

        [Fact]
        public void Job34_AQuestIsCompletedByBuildingWhatItNamesAndCollectClaimsItsReward()
        {
            // The quests screen shows the new kingdom's quest (build the keep) underway: nothing to collect yet.
            QuestsScreen screen = OpenQuests();
            Assert.False(screen._collectButton.gameObject.activeSelf);
            Assert.True(screen._underwayGroupGO.activeSelf);
            CloseQuests(screen);

            // The player builds the keep's wall: not what the quest names. Then the keep's next level: the server completes the quest.
            string Reward(string quest) { lock (_game.World.Lock) return (string)_game.Player.Kingdom["current_objectives"]["objectives"][quest]?["reward_id"]; }
            new ProgressionGame.Taps(_game.Game).BuildKeepsNextLevel("KEEP_WALL");
            Assert.Null(Reward("build_keep"));
            new ProgressionGame.Taps(_game.Game).BuildKeepsNextLevel();
            Assert.Equal("build_keep", Reward("build_keep"));

            // The quests screen offers its reward; collect claims it: the server pays it and offers the next quest (new_objectives),
            // building the keep's wall, which the player has done: the screen offers its reward at once.
            screen = OpenQuests();
            _game.Await(() => screen._collectButton.gameObject.activeInHierarchy, "the quest's collect button");
            Assert.Equal("build_keep", screen._collectButton.gameObject.name);
            int silver = ServerRes("silver");
            _game.Tap(screen._collectButton.gameObject);
            _game.Await(() => screen._collectButton.gameObject.name == "build_keep_wall" && screen._collectButton.gameObject.activeSelf, "the next quest offered");
            Assert.Equal(silver + 200, ServerRes("silver"));
            Assert.Equal("objectives_build_keep_wall_title", screen._currentQuestTitle.text);
            lock (_game.World.Lock) Assert.Contains(_game.Player.Notifications, n => (string)n["id"] == "new_objectives");
            CloseQuests(screen);
        }

        void CloseQuests(QuestsScreen screen)
        {
            _game.Tap(screen._closeButton);
            _game.Await(() => !screen.gameObject.activeInHierarchy, "the quests screen closed");
        }

        QuestsScreen OpenQuests()
        {
            _game.Tap("QuestsButton");
            QuestsScreen screen = null;
            _game.Await(() => (screen = ProgressionGame.Shown<QuestsScreen>()) != null && screen._currentQuestNumber.gameObject.activeSelf, "the quests screen on its quest");
            return screen;
        }
    
        int ServerNotifications() { lock (_game.World.Lock) return _game.Player.Notifications.Count; }

        [Fact]
        public void Job37_TheSyncsNotificationsArePoppedByTheSettlementsTreeAndAcknowledged()
        {
            // The new kingdom's welcome came with the start's player state: the settlement's notification tree took it and acknowledged it.
            _game.Await(() => ServerNotifications() == 0, "the welcome acknowledged");

            // A neighbour's attack leaves the player a battle notification; the next sync brings it and the tree shows its report,
            // acknowledged when the player closes it.
            _game.Attacked();
            _game.Sync();
            lock (_game.World.Lock) Assert.Contains(_game.Player.Notifications, n => ((string)n["id"]).StartsWith("battle_"));
            BattleReportUI report = null; // (the tree opens the battle's report: the player closes it)
            _game.Await(() => (report = ProgressionGame.Shown<BattleReportUI>()) != null, "the battle's report", 30);
            _game.Tap(Field(report, "_closeButton"));
            _game.Await(() => ServerNotifications() == 0, "the battle's notification acknowledged");
            Assert.Null(ProgressionGame.Service<NotificationService>().PeekNotification());
        }
    
        static GameObject Field(Component ui, string name) { return ProgressionGame.Field(ui, name); }

        OptionsPanel OpenOptions(string category) { return new ProgressionGame.Taps(_game.Game).OpenOptions(category); }

        void CloseOptions(OptionsPanel options)
        {
            _game.Tap(options.closeButton.gameObject);
            _game.Await(() => !options.gameObject.activeInHierarchy, "the options closed");
        }

        List<string> ServerTopics() { lock (_game.World.Lock) return _game.World.Accounts.Values.First(a => a.Id == _game.Player.Id).Topics.ToList(); }

        [Fact]
        public void Job39_ThePushNotificationsCheckboxUnsubscribesAndSubscribesTheDefaultTopic()
        {
            // The start subscribed the device to the default topic (the preference is on by default).
            _game.Await(() => ServerTopics().Count == 1, "the default topic subscribed");
            OptionsPanel options = OpenOptions("options_settings");
            RowCheckboxWidget row = new ProgressionGame.Taps(_game.Game).Row<RowCheckboxWidget>(options, "options_push_notifications");
            UIToggle box = Field(row, "_checkbox").GetComponent<UIToggle>();
            Assert.True(box.isChecked);

            box.isChecked = false;
            _game.Await(() => ServerTopics().Count == 0, "every topic unsubscribed");
            Assert.False(UserPrefs.GetBool(UserPrefs.KEY_PUSH_NOTIFICATIONS, true));
            box.isChecked = true;
            _game.Await(() => ServerTopics().Count == 1, "the default topic subscribed again");
            CloseOptions(options);
        }

        [Fact]
        public void Job40_ChangeNameInTheOptionsRenamesThePlayersKingdom()
        {
            OptionsPanel options = OpenOptions("options_account");
            InputAlert dialog = null;
            void OpenNameDialog()
            {
                RowButtonWidget change = new ProgressionGame.Taps(_game.Game).Row<RowButtonWidget>(options, "options_change_name");
                _game.Tap(Field(change, "_button"));
                _game.Await(() => (dialog = ProgressionGame.Shown<InputAlert>()) != null, "the name dialog");
            }

            // The player confirms an empty name: the platform refuses it, the code's error path tells the name is invalid, and
            // closing that alert closes the dialog.
            OpenNameDialog();
            _game.Tap(Field(dialog, "_confirmButton"));
            Alert alert = null;
            _game.Await(() => (alert = ProgressionGame.Shown<Alert>()) != null && alert.BodyText == L10NUtils.Localize("player_change_name_result_error_body_invalid"), "the invalid name alert");
            lock (_game.World.Lock) Assert.Equal(_game.Player.Name, (string)_game.Player.Kingdom["name"]);
            _game.Tap(Field(alert, "_confirmButtonCenter"));
            _game.Await(() => !dialog.gameObject.activeInHierarchy, "the name dialog closed");

            // The player types a new name and confirms; the platform renames the account and the kingdom.
            OpenNameDialog();
            Field(dialog, "_input").GetComponent<UIInput>().text = "Ironhold";
            _game.Tap(Field(dialog, "_confirmButton"));
            _game.Await(() => { lock (_game.World.Lock) return (string)_game.Player.Kingdom["name"] == "Ironhold"; }, "the kingdom renamed on the server");
            _game.Await(() => UserPrefs.GetBool(UserPrefs.KEY_SET_NAME, true), "the name recorded as set");
            ClientSingleton.Instance.UIStateManager.HideUI(ClientSingleton.Instance.UIStateManager.GetFromStack("Dialog"));
            CloseOptions(options);

            // The settings' language row: the player picks French and confirms; the game loads the files server's French file, and the
            // options, opened again, show in French.
            options = OpenOptions("options_settings");
            RowRadioOptionsWidget language = null;
            _game.Await(() => (language = options.GetComponentsInChildren<RowRadioOptionsWidget>().FirstOrDefault()) != null, "the language row");
            _game.Tap(Field(language, "_optionsHolder").transform.Find("French").gameObject);
            Alert confirm = null;
            _game.Await(() => (confirm = ProgressionGame.Shown<Alert>()) != null, "the language's confirm alert");
            _game.Tap(Field(confirm, "_confirmButton"));
            _game.Await(() => Localization.instance.GetCurrentLanguage() == "French", "French loaded");
            options = OpenOptions("options_settings");
            _game.Await(() => (language = options.GetComponentsInChildren<RowRadioOptionsWidget>().FirstOrDefault()) != null, "the language row");
            Assert.Equal("Langue (Français)", Field(language, "_label").GetComponent<UILabel>().text);
            CloseOptions(options);
        }
    }
}
