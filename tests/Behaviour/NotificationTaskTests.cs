/*
 * Runs four notification tasks directly, outside any graph, with one blackboard as both agent and
 * board. Actions go through ExecuteAction and conditions through CheckCondition. Board gives each
 * test a blank engine and a current UserPrefs account. The last test instead starts a game context
 * against a local game server, syncs until the kingdom needs its province-up acknowledged, then
 * ticks the level-progression monitor frame by frame and counts acknowledge_state requests.
 */
using System.Threading;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Kotr.Notifications.Tasks.Actions;
using Kotr.Notifications.Tasks.Conditions;
using NodeCanvas;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.Behaviour
{
    // The notification graph's NodeCanvas tasks (007 Kotr/Notifications/Tasks), bound to a blackboard as a graph owner binds them.
    public class NotificationTaskTests : System.IDisposable
    {
        /// <summary>
        /// Ends the context after every test, although only the monitor test starts one.
        /// </summary>
        public void Dispose() { Plumbing.EndContext(); }

        static Blackboard Board()
        {
            Plumbing.FreshEngine();
            // Gives UserPrefs a current account before any task reads or stores notification state
            // through it.
            UserPrefs.ChangeCurrentAccount("acc-1");
            return new GameObject("notifications").AddComponent<Blackboard>();
        }

        /// <summary>
        /// The blackboard serves both as the agent and as the board the task's parameters resolve
        /// against.
        /// </summary>
        static Status Run(ActionTask task, Blackboard bb) { return task.ExecuteAction(bb, bb); }

        [Fact]
        public void TheDebugActionSwitchesANotificationThatTheConditionThenReadsFromTheBlackboardsId()
        {
            Blackboard bb = Board();
            // Both tasks name their parameter "id", so both read this value from the blackboard.
            bb.SetValue("id", "ntfn_builder_queue_");
            var set = new DebugSetNotificationStateConditionTask { notificationId = new BBParameter<string> { name = "id" }, enabled = true };
            var check = new CheckNotificationStateConditionTask { notificationId = new BBParameter<string> { name = "id" } };

            Assert.Equal(Status.Success, Run(set, bb));
            Assert.True(check.CheckCondition(bb, bb));

            // The same task, switched to disabled, turns the same notification off again.
            set.enabled = false;
            Assert.Equal(Status.Success, Run(set, bb));
            Assert.False(check.CheckCondition(bb, bb));
        }

        [Fact]
        public void TheDebugActionFailsWithoutAnIdAndStoresNothing()
        {
            Blackboard bb = Board();
            // "id" is never set on this blackboard, so the parameter has no id to use.
            var set = new DebugSetNotificationStateConditionTask { notificationId = new BBParameter<string> { name = "id" }, enabled = true };

            Assert.Equal(Status.Failure, Run(set, bb));
            // Checks that no entry was written under the empty key.
            Assert.False(UserPrefs.HasKey(""));
        }

        [Fact]
        public void TheLoginReportsCountIsPutOnTheBlackboardForTheHudsUnreadCount()
        {
            Blackboard bb = Board();
            var report = new LoginReportData();
            // Three null reports; only their count matters to the action.
            report.Reports.AddRange(new BattleReport[3]);
            bb.SetValue("LoginReportData", report);

            Assert.Equal(Status.Success, Run(new SetBattleReportCountActionTask(), bb));
            // The count of the reports list is what is stored.
            Assert.Equal(3, bb.GetValue<int>("BattleReportInc"));
        }

        [Fact]
        public void WithoutALoginReportTheCountActionFailsAndLeavesTheBlackboard()
        {
            Blackboard bb = Board();
            // Set beforehand to show that the failing action leaves the value as it was.
            bb.SetValue("BattleReportInc", 2);

            Assert.Equal(Status.Failure, Run(new SetBattleReportCountActionTask(), bb));
            Assert.Equal(2, bb.GetValue<int>("BattleReportInc"));
        }

        // The player's kingdom as the game server sends it, waiting for its province-up to be acknowledged (state 1).
        const string Kingdom = "{\"kingdom\":{\"name\":\"k\",\"_id\":\"p1\",\"race_spec\":\"TRINITY\",\"shield_expiry\":\"2020-01-01 00:00:00.000\","
            + "\"sigil\":\"\",\"last_moved\":\"2020-01-01 00:00:00.000\",\"last_alliance_join\":\"2020-01-01 00:00:00.000\",\"longest_kill_streak\":0,"
            + "\"state\":1,\"alliance\":null,\"xp\":0,\"level\":5,\"level_start_xp\":0,\"level_end_xp\":9,\"tutorial_stage\":9,\"watchtower_level\":1,"
            + "\"num_recruiters\":1,\"num_researchers\":1,\"num_builders\":1,\"build_rating\":1,\"protected\":false,\"location\":{\"x\":1,\"y\":1},"
            + "\"unclaimed_rewards\":{},\"current_objectives\":null}}";

        [Fact]
        public void TheProvinceMonitorAsksForTheStateAgainAfterFifteenQuietSecondsAndSucceedsWhenItIsAcknowledged()
        {
            // Incremented with Interlocked because the server runs its handler on thread pool
            // threads.
            int acks = 0;
            using (var game = new LocalServer(r =>
            {
                // Every path except the acknowledgement gets the kingdom in state 1, including the
                // sync's requests.
                if (r.Path != "/acknowledge_state") return (200, Kingdom);
                Interlocked.Increment(ref acks);
                return (200, "{}");
            }))
            {
                // The platform URL is a loopback address with no server; only the game server is
                // used here.
                Plumbing.StartContext("http://127.0.0.1:9", game.Url);
                var services = KotrContext.Instance.ServerContext.Api.Services;
                // Both callbacks are ignored; the wait below checks the result through the
                // settlement service.
                services.GetService<GameService>().ForceSyncWithGameServer(new CallbackContainer<int>(i => { }, e => { }));
                Assert.True(EngineLoop.RunUntil(() => services.GetService<SettlementService>().GetKingdomState() == KingdomState.ProvinceUpRequired, 10));
                Blackboard bb = new GameObject("notifications").AddComponent<Blackboard>();
                var monitor = new MonitorLevelProgressionState();
                Status status = Run(monitor, bb);
                float start = Time.time;

                // Stops just short of fifteen seconds of game time, so the monitor must still be
                // running and nothing can have been acknowledged yet.
                Assert.True(EngineLoop.RunUntil(() => (status = Run(monitor, bb)) != Status.Running || Time.time > start + 14.9f, 20));
                Assert.Equal((Status.Running, 0), (status, acks));
                // Then frames at a device's pace, 30 a second, so that the reply comes within the game time it takes.
                Assert.True(EngineLoop.RunUntil(() => { Thread.Sleep(33); return (status = Run(monitor, bb)) != Status.Running; }, 20));
                // Past the quiet time the monitor ends with success after exactly one
                // acknowledge_state request.
                Assert.Equal((Status.Success, 1), (status, acks));
            }
        }
    }
}
