/*
 * Each test starts a StandIn server with an optional function that rewrites a JSON answer by its
 * path before the client reads it, then asks the client's services what they derive and checks the
 * numbers. The StandIn constructor already loads the static model and syncs the player, so a
 * config change has to be passed at construction to take effect. Config builds such a function for
 * the static model's config, and the resource test writes its own for player stock.
 */
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Newtonsoft.Json.Linq;
using Xunit;
using Client = Belvevik.Tests.Requests.Client;

namespace Belvevik.Tests.Models
{
    // What the client works out for the settlement jobs (queues, timers, costs) from the server's models.
    public class SettlementRuleTests
    {
        // Changes the client's copy of the static model's config.
        static Func<string, JObject, JObject> Config(Action<JToken> change)
        {
            // Only the static model's answer is edited, in place, and every other path passes
            // through unchanged; the path check also keeps the indexers off answers that have no
            // static_model.
            return (path, answer) => { if (path == "/game/static_model") change(answer["static_model"]["config"]); return answer; };
        }

        [Fact]
        public void TheNextQueueSlotCostsThePriceAtTheNumberOwnedAndNoneIsSoldPastTheMaximum()
        {
            using (new StandIn(Config(c => c["max_builders"] = 2))) // slot prices 0, 100, 250, 500; one builder owned
            {
                SettlementService settlement = Client.Service<SettlementService>();
                // The price index is the number of builders owned: one owned gives index 1, so
                // 100.
                Assert.Equal(100, settlement.GetQueueData().GetNextBuilderCost());
                settlement.UnlockQueueSlot(QueueData.QueueType.BUILDER);
                // The purchase shows up in the Kingdom model later, so the test waits on it rather
                // than reading it at once.
                Assert.True(Client.Run(() => Client.Model<Kingdom>().NumBuilders == 2));

                Assert.False(settlement.GetQueueData().CanAddBuilders);
                // At the maximum the next price is not offered as 250; asking for it throws.
                Assert.Throws<InvalidOperationException>(() => settlement.GetQueueData().GetNextBuilderCost());
            }
        }

        [Fact]
        public void ATaskCountsDownOnTheServersClockAndItsSpeedupChargesOnlyTheTimePastTheFreeLimit()
        {
            using (StandIn game = new StandIn(Config(c => { c["payment_time_limit"] = 60; c["speedup_config"]["tier_1_upgrade_cost"] = 0.5; })))
            {
                // The server's clock is an hour ahead of the client's here, so a remaining time
                // measured on the client's own clock would fall outside the range checked below.
                game.Advance(3600);
                Client.Service<DistrictService>().UpgradeDistrict("KEEP", "KEEP_lvl_2"); // 120 s
                Assert.True(Client.Run(() => Client.Model<TaskQueue>().Upgrades.Count == 1));

                QueueItem task = Client.Service<SettlementService>().GetQueueData().BuilderQueue[0];
                Assert.Equal("KEEP_lvl_2", task.StringIdentifier);
                // Times are in milliseconds: 120 s is 120000, and the lower bound allows a few
                // seconds to pass before the read.
                Assert.InRange(task.TimeRemaining, 115000, 120000);
                // Only time past the free limit is charged: 120 s − 60 s = 60 s, at 0.5 that is 30
                // gold.
                Assert.Equal(30, task.GoldCompletionCost);
            }
        }

        [Fact]
        public void ACostIsCheckedAgainstTheStockOfEachResourceOnItsOwn()
        {
            using (new StandIn((path, answer) =>
            {
                // Every answer carrying a resources object gets the same stock, so the sync and
                // any later answer agree.
                if (answer["resources"] != null)
                    foreach (var (name, amount) in new[] { ("silver", 100), ("food", 200), ("stone", 300), ("wood", 400), ("ore", 500), ("available_workers", 6) })
                        answer["resources"][name] = amount;
                return answer;
            }))
            {
                // The bundle's fifth-to-last value is wood, set one above its 400 stock; every
                // other cost equals its stock exactly.
                ResourceQuery query = Client.Service<SettlementService>().QueryResources(new ResourceBundle(100, 200, 300, 401, 500, 6));

                // Equal to the stock passes, so only timber fails.
                Assert.Equal((true, true, true, false, true, true), (query.HasSilver, query.HasFood, query.HasStone, query.HasTimber, query.HasOre, query.HasWorkers));
                // One short resource is enough to fail the whole query.
                Assert.False(query.RequirementsMet);
            }
        }

        [Fact]
        public void TheUpgradeOfferedIsTheLowestUnbuiltLevelAtItsSpecsCostAndBuildTime()
        {
            using (new StandIn()) // only KEEP is built; its levels go up to KEEP_lvl_10
            {
                var next = Client.Service<DistrictService>().GetLatestUpgradableLevel("KEEP", "KEEP");

                Assert.Equal("KEEP_lvl_2", next.Id);
                // The build time is in milliseconds, the same 120 s the keep's level 2 takes in
                // the timer test.
                Assert.Equal((80, 400, 200, 320, 120000L), (next.SilverCost, next.TimberCost, next.OreCost, next.StoneCost, next.BuildTime));
            }
        }
    }
}
