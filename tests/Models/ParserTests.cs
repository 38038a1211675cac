using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Newtonsoft.Json.Linq;
using StandIn.Servers;
using Xunit;
using Client = Belvevik.Tests.Requests.Client;

namespace Belvevik.Tests.Models
{
    // The parsers that KotrInitialiser registers, on the answers of the stand-in game server.
    public class ParserTests
    {
        [Fact]
        public void TheStaticModelAndThePlayerStateFillEveryModelTheyCarry()
        {
            using (StandIn game = new StandIn())
            {
                Assert.Equal(64, Client.Model<StaticModel>().MapDataConfig.RegionSize);
                Assert.Equal(5, Client.Model<StaticModel>().GetTrinitySpec().UnitSpecs.Count);
                Assert.Equal("Tester", Client.Model<Kingdom>().Name);
                Assert.Equal(new MapPoint(game.Me.X, game.Me.Y), Client.Model<Kingdom>().Location);
                Assert.Equal(game.Me.Res("silver"), Client.Model<Resources>().Silver);
                Assert.Equal(3, Client.Model<Resources>().ResourcePurchaseCosts[ResourceTypes.TIMBER].Count);
                Assert.IsType<Spawner>(Client.Model<Districts>().getDistrict("KEEP"));
                Assert.IsType<ContinuousProducer>(Client.Model<Districts>().getDistrict("FOOD_PRODUCTION"));
                Assert.Equal(50, Client.Model<Military>().TroopPool.Find(u => u.Id == 1).Count);
                Assert.Equal(20, Client.Model<Military>().getCommanderByID(1).Army.TroopSlots[0].Count);
                Assert.Empty(Client.Model<TaskQueue>().Upgrades);
                Assert.NotNull(Client.Model<PlayerInventory>());
                Assert.NotNull(Client.Model<BuffDynamicModels>());
                Assert.Equal(J.I(game.Me.Blacksmith["level"]), Client.Model<Blacksmith>().Level);
                Assert.NotNull(Client.Model<PendingBattles>());
                Assert.Equal(4, Client.Model<WorldState>().GetOpenRegionsForWorld(new MapPoint(0, 0)).Count);
            }
        }

        [Fact]
        public void AKingdomWithoutItsOptionalFieldsKeepsTheirDefaults()
        {
            using (StandIn game = new StandIn())
            {
                // Nonzero values are stored first so that, once the hook strips them, a default on
                // the client cannot be mistaken for a parsed value.
                game.Me.Kingdom["name_change_cnt"] = 1;
                game.Me.Kingdom["state"] = 1;
                // The hook sees every answer path; the cast gives null when an answer has no
                // kingdom object, and the null-conditional then leaves that answer untouched.
                game.Change = (path, answer) =>
                {
                    foreach (string field in new[] { "state", "name_change_cnt", "last_harvest_time" })
                        ((JObject)answer["kingdom"])?.Remove(field);
                    return answer;
                };
                game.Sync();

                Assert.Equal(KingdomState.NoState, Client.Model<Kingdom>().State);
                // The stored change count of 1 never reaches the client, so renaming is still
                // allowed.
                Assert.True(Client.Service<SettlementService>().AllowedToChangeName());
            }
        }

        [Fact]
        public void PendingTasksGoToTheQueueTheirKeyNamesAndRecruitsOfTheKeepAreMilitary()
        {
            using (StandIn game = new StandIn())
            {
                Client.Service<DistrictService>().UpgradeDistrict("KEEP", "KEEP_lvl_2");
                Client.Service<MilitaryService>().RecruitUnits(1, 2);
                Client.Service<MilitaryService>().ResearchEquipment(102);
                // Client.Run checks that the research task is in the queue before Sync reloads the
                // state.
                Assert.True(Client.Run(() => Client.Model<TaskQueue>().Research.Count == 1));
                game.Sync();

                TaskQueue tasks = Client.Model<TaskQueue>();
                // The upgrade target "KEEP_lvl_2" is parsed into district "KEEP" and item 2.
                Assert.Equal(("KEEP", 2), (tasks.Upgrades[0].DistrictId, tasks.Upgrades[0].ItemId));
                Assert.Equal(2, tasks.MilitaryRecruitment[0].ItemCount);
                // A recruit of the keep is the same object in both lists, not a copy.
                Assert.Same(tasks.Recruitment[0], tasks.MilitaryRecruitment[0]);
                Assert.Equal(102, tasks.Research[0].ItemId);
            }
        }

        [Fact]
        public void TheGridsGiveEachTileTheDataOfItsKind()
        {
            using (StandIn game = new StandIn())
            {
                RealmData realm = game.LoadRealm();

                // The tile at the player's own coordinates carries the tester's kingdom data.
                Assert.Equal("acc-tester", realm.GetTile(game.Me.X, game.Me.Y).KingdomTileData.UserId);
                // Grid slots can be null, so each predicate checks for null before it reads the
                // tile.
                Assert.Contains(realm.StaticTiles, t => t != null && t.IsEnvironment() && t.EnvironmentTileData != null);
                Assert.Contains(realm.DynamicTiles, t => t != null && t.IsConquerable() && t.ConquerableTileData.TileData.Count > 0);
            }
        }
    }
}
