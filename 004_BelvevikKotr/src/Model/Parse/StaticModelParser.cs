/*
 * Turns the static_model JSON object into one StaticModel holding race, district, objective and
 * buff specs plus the market, worker, scouting, general, military, map, crafting and PvE breakdown
 * settings. Parse is the entry point: it reads the top-level sections in a fixed order and hands
 * each one to a private helper, which calls smaller helpers for nested objects and lists. Each
 * call builds fresh collections and the class keeps no fields of its own. At the top level only
 * market_config and objective_spec are checked for presence; every other section is read directly.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class StaticModelParser : BaseModelParser
    {
        /// <summary>
        /// The date-time factory is only passed on to the base constructor; nothing in this class
        /// uses it.
        /// </summary>
        public StaticModelParser(IDateTimeFactory dtf) : base(dtf) { }

        // API field key that should precisely match the incoming JSON field
        public override string Key { get { return "static_model"; } }

        /// <summary>
        /// Race, district and objective specs are stored in dictionaries keyed by the JSON object
        /// keys, not by any id field inside each entry. Because they are filled with indexer
        /// assignment, a key seen twice keeps its last value instead of throwing.
        /// </summary>
        public override GSModel Parse(JsonNode inputJson)
        {
            var staticModel = new StaticModel();

            // Parse Race Specs
            var racesSpec = new Dictionary<string, RaceSpec>();
            // race_specs and district_specs are read without a HasField check, unlike
            // market_config and objective_spec below.
            var race_specs = inputJson["race_specs"];
            foreach(string id in race_specs.keys)
            {
                racesSpec[id] = ParseRaceSpec(race_specs[id]);
            }

            // Parse District Specs
            var districtSpecs = new Dictionary<string, DistrictSpec>();
            var districtSpecsData = inputJson["district_specs"];
            foreach(string id in districtSpecsData.keys)
            {
                districtSpecs[id] = ParseDistrictSpec(districtSpecsData[id]);
            }

            // Parse Market Config
            MarketConfig marketConfig = null;
            // When market_config is missing, a default MarketConfig with no parsed rates is used
            // and a warning is logged, so later code still gets a non-null config.
            if (inputJson.HasField("market_config")){
                marketConfig = ParseMarketConfig(inputJson["market_config"]);
            }
            else
            {
                // empty config so tests don't fail
                marketConfig = new MarketConfig();
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, string.Format( "StaticModel.FromJson JSON does not contain market_config"));
            }

            // Parse Objective Specs
            var objectiveSpecs = new Dictionary<string, ObjectiveSpec>();
            // If objective_spec is absent the dictionary stays empty. Entries that are not JSON
            // objects are stored with a null value, because ParseObjectiveSpec returns null for
            // them.
            if (inputJson.HasField("objective_spec"))
            {
                var objectivesData = inputJson["objective_spec"];
                foreach(string id in objectivesData.keys)
                {
                    objectiveSpecs[id] = ParseObjectiveSpec(objectivesData[id]);
                }
            }

                // Parse worker spec
            staticModel.WorkerSpec = ParseWorkerSpec(inputJson["worker_spec"]);

                // Parse scouting config
            staticModel.ScoutConfig = ParseScoutConfig(inputJson["scout_config"]);

                // Parse general config
            staticModel.Config = ParseConfig(inputJson["config"]);

                // Parse military config
            staticModel.MilitaryConfig = ParseMilitaryConfig(inputJson["military_config"]);

                // Parse map data config
            staticModel.MapDataConfig = ParseMapDataConfig(inputJson["map_data"]);

            // The dictionaries and the market config are attached only after all sections above
            // have parsed.
            staticModel.RaceSpecs = racesSpec;
            staticModel.DistrictSpecs = districtSpecs;
            staticModel.MarketConfig = marketConfig;
            staticModel.ObjectiveSpecs = objectiveSpecs;

                // Parse pve breakdown
            List<ArmyBreakdown> pveBreakdown = new List<ArmyBreakdown>();

            // One ArmyBreakdownParser is created per Parse call and reused for every pve_breakdown
            // entry, so the list keeps the JSON array's order.
            var armyBreakdownParser = new ArmyBreakdownParser();

            foreach (JsonNode jUnit in inputJson.GetField("pve_breakdown").list)
            {
                pveBreakdown.Add(armyBreakdownParser.Parse(jUnit));
            }

            staticModel.PveBreakdown = pveBreakdown;
            staticModel.CraftingConfig = ParseCraftingConfig(inputJson["crafting_config"]);

            // The whole input object is passed because buff_group_specs and buff_specs are
            // top-level fields of static_model.
            staticModel.BuffStaticModels = ParseStaticBuffModel(inputJson);

            return staticModel;
        }

        // --- Model Parsing Methods ---

        private DistrictSpec ParseDistrictSpec( JsonNode json )
        {
          
            // dag maps each upgrade node id to the string stored under it, the prerequisite id.
            // Dictionary.Add throws ArgumentException on a repeated key in either dictionary.
            Dictionary<string, string> dag = new Dictionary<string, string>();
            Dictionary<string, UpgradeSpec> upgrades = new Dictionary<string, UpgradeSpec>();

            // PARSE DAG
            foreach(string currentNodeId in json.GetField("upgrade_dag").keys)
            {
                // upgrade_dag is looked up again for every key rather than cached.
                var prereqNode = json.GetField("upgrade_dag").GetField(currentNodeId);
                dag.Add(currentNodeId, prereqNode.str);
            }

            // PARSE UPGRADES
            foreach(string upgradeId in json.GetField("upgrades").keys)
            {
                var upgradeNode = json.GetField("upgrades").GetField(upgradeId);

                Dictionary<string, float> modifiers = new Dictionary<string, float>();

                // The mods array may contain JSON nulls, which are skipped. Each remaining entry
                // must be an object with mod_id and value.
                foreach(JsonNode modNode in upgradeNode.GetField("mods").list){

                    if (modNode.type != JsonNode.Type.NULL)
                    {
                        // The numeric value is narrowed to float. A repeated mod_id within one
                        // upgrade makes Add throw, so mod ids must be distinct per upgrade.
                        modifiers.Add( modNode.GetField("mod_id").str, (float)modNode.GetField("value").n);
                    }

                }

                List<string> abilities = new List<string>();
                // Only integer entries become abilities, each prefixed with UNIT_. For example,
                // [7, null, 12] yields UNIT_7 and UNIT_12.
                foreach (JsonNode abilityNode in upgradeNode.GetField("abilities").list)
                    if (abilityNode.type == JsonNode.Type.INTEGER)
                        abilities.Add("UNIT_" + abilityNode.i);

                // The dictionary key is the JSON key, while the spec's own id comes from the id
                // field. The two are not checked against each other.
                upgrades.Add(
                    upgradeId,
                    new UpgradeSpec(
                        upgradeNode.GetField("id").i,
                        upgradeNode.GetField("duration").i,
                        upgradeNode.GetField("wood_cost").i,
                        upgradeNode.GetField("ore_cost").i,
                        upgradeNode.GetField("stone_cost").i,
                        upgradeNode.GetField("silver_cost").i,
                        upgradeNode.GetField("description").str,
                        modifiers,
                        abilities
                    )
                );
            }

            
            // The district is built from its id, name, the dag and upgrades built above, and the
            // virtual_workers count.
            return new DistrictSpec( json.GetField("id").str, json.GetField("name").str, dag, upgrades, json.GetField("virtual_workers").i);
        }

        /// <summary>
        /// Units and equipment come from the nested military object, while commanders and commander
        /// levels sit directly on the race object. All lists keep JSON array order.
        /// </summary>
        private RaceSpec ParseRaceSpec(JsonNode json)
        {
            var units = new List<UnitSpec>();

            string id = json["id"].str;
            string name = json["name"].str;
            string description = json["description"].str;

            var military = json.GetField("military");
            var unit_specs = military.GetField("unit_specs").list;

            foreach (JsonNode unitSpecJson in unit_specs)
            {
                units.Add(ParseUnitSpec(unitSpecJson));
            }

            var equipments = new List<Equipment>();
            var equipmentJson = military.GetField("equipment");
            foreach(JsonNode eqSpecJson in equipmentJson.list)
            {
                equipments.Add(ParseEquipment(eqSpecJson));
            }

            // Parse commander specs
            var commanders = new List<CommanderSpec>();
            var commandersJson = json.GetField("commanders");
            foreach (JsonNode comJson in commandersJson.list)
            {
                commanders.Add( ParseCommanderSpec(comJson) );
            }

            // Parse Commander Levels
            var levels = ParseCommandeLevels(json.GetField("commander_levels"));

            return new RaceSpec(id, name, description, units, commanders, levels, equipments );
        }

        /// <summary>
        /// Each rate entry pairs a list of integer amounts with a float exchange value. Rates are
        /// appended in array order.
        /// </summary>
        private MarketConfig ParseMarketConfig(JsonNode jsonData)
        {
            MarketConfig marketconfig = new MarketConfig();
            var rates = jsonData["rates"].list;
            foreach(JsonNode rateJson in rates)
            {
                var amounts = new List<int>();
                foreach(JsonNode amountJson in rateJson["amounts"].list)
                {
                    amounts.Add(amountJson.i);
                }
                marketconfig.Rates.Add(new MarketRate(amounts, rateJson["exchange"].f));
            }
            return marketconfig;
        }

        /// <summary>
        /// Only a JSON object produces a spec; any other node type yields null. Inside it,
        /// achievements is optional and left null when missing.
        /// </summary>
        private ObjectiveSpec ParseObjectiveSpec( JsonNode json )
        {
            if(json.type == JsonNode.Type.OBJECT)
            {
                AchievementSpec achievementSpec = null;
                if(json.HasField("achievements"))
                {
                    achievementSpec = ParseAchievementSpec(json["achievements"]);
                }
                return new ObjectiveSpec(achievementSpec);
            }

            return null;
        }

        /// <summary>
        /// Numeric fields are read as numbers and cast to int, which truncates fractions toward
        /// zero. wood_cost is stored as the timber cost.
        /// </summary>
        private WorkerSpec ParseWorkerSpec ( JsonNode json ) 
        {

            string id = json["id"].str;
            string name = json["name"].str;
            string description = json["description"].str;
            int food_cost = (int)json["food_cost"].n;
            int silver_cost = (int)json["silver_cost"].n;
            int build_points = (int)json["build_points"].n;
            int timber_cost = (int)json["wood_cost"].n;
            int ore_cost = (int)json["ore_cost"].n;

            // The constructor takes the costs in a different order from how they were read: food,
            // build points, silver, ore, then timber.
            return new WorkerSpec(id, name, description, food_cost, build_points, silver_cost, ore_cost, timber_cost);
        }

        /// <summary>
        /// The tile rate, speedup cost, report history and both chances are read as floats. Only
        /// the base scout cost is an integer.
        /// </summary>
        private ScoutConfig ParseScoutConfig ( JsonNode json ){

            return new ScoutConfig{
                ScoutTilesPerSecond = json["scout_tiles_per_second"].f
                ,ScoutSpeedupCostPerSecond = json["scout_speedup_cost_per_second"].f
                ,ReportHistory = json["report_history"].f
                ,ScoutChance = json["scout_chance"].f
                ,DetectionChance = json["detection_chance"].f
                ,BaseScoutCost = json["base_scout_cost"].i
            };
        }

        /// <summary>
        /// Nested sections (speedup, alliance, PvP, shield and map) are parsed by their own helpers
        /// while the object initializer runs. Each must be present in the config object.
        /// </summary>
        private Config ParseConfig ( JsonNode json ){
            
            var gameConfig = new Config{
                MsPerBuildPoint = json["ms_per_build_point"].i
                ,ItemsPerHour = json["items_per_hour"].f
                ,TravelMetric = json["travel_metric"].f
                ,MaxTravelDistance = json["max_travel_distance"].i
                ,SpeedupConfig = ParseSpeedupConfig( json["speedup_config"] )
                ,MinTravelTime = json["min_travel_time"].i
                ,WatchTowerRadiusRatio0 = json["watchtower_radius_ratio_0"].f
                ,WatchTowerRadiusRatio1 = json["watchtower_radius_ratio_1"].f
                ,DistanceGoldCost = json["distance_gold_cost"].f
                ,PaymentTimeLimit = json["payment_time_limit"].i
                ,WallsAp = json["walls_ap"].i
                ,WallsAttack = json["walls_attack"].i
                ,WallsHp = json["walls_hp"].i
                ,VaultPct = json["vault_pct"].f
                ,AllianceConfig = ParseAllianceConfig( json["alliance_config"] )
                ,PvpConfig = ParsePvpConfig( json["pvp_config"] )
                ,MoveCooldownMinutes = json["move_cooldown"].i
                ,JoinAllianceCooldownMinutes = json["alliance_join_cooldown"].i
                ,RejoinAllianceCooldownMinutes = json["alliance_rejoin_cooldown"].i
                ,MoveKingdomCost = json["move_kingdom_cost"].i
                ,MaxBuilders = json["max_builders"].i
                ,MaxRecruiters = json["max_recruiters"].i
                ,MaxResearchers = json["max_researchers"].i
                ,CrossRealmAttackBonus = json["cross_realm_attack_bonus"].f
                ,ShieldConfig = ParseShieldConfig( json["shield_config"] )
                ,MapConfig = ParseMapConfig( json["map_config"] )
            };

            // Slot prices are appended to QueueSlotCosts in the JSON array's order after the
            // initializer has run.
            foreach (JsonNode slotCost in json["queue_slot_pricing"].list)
            {
                gameConfig.QueueSlotCosts.Add(slotCost.i);
            }

            return gameConfig;
        }

        /// <summary>
        /// The purchase threshold is read as a float and the insurance rate as an int. Kill streak
        /// thresholds follow in array order.
        /// </summary>
        private MilitaryConfig ParseMilitaryConfig ( JsonNode json ) 
        {

            var militaryConfig = new MilitaryConfig {
                ExpPurchaseThreshold = json["exp_purchase_threshold"].f
                ,KillStreakInsuranceRate = json["kill_streak_insurance_rate"].i
            };

            foreach (JsonNode streak in json["kill_streaks"].list)
            {
                // Entries that are not objects, including nulls, are skipped, so the list can be
                // shorter than the JSON array.
                if (streak.type == JsonNode.Type.OBJECT)
                {
                    // not checking the types here which means lists or maps will just give us 0
                    militaryConfig.KillStreaks.Add(streak["required_kills"].i);
                }
            }

            return militaryConfig;
        }

        /// <summary>
        /// The world, region, chunk and tile sizes are copied straight across as ints with no
        /// checks between them.
        /// </summary>
        private MapDataConfig ParseMapDataConfig ( JsonNode json ) {
            return new MapDataConfig {
                WorldSize = json["world_size"].i
                ,RegionSize = json["region_size"].i
                ,ChunkSize = json["chunk_size"].i
                ,TileSize = json["tile_size"].i
            };
        }
        /// <summary>
        /// The blacksmith section is parsed during initialization. The three lists after it skip
        /// JSON null entries and keep the order of the rest.
        /// </summary>
        private CraftingConfig ParseCraftingConfig( JsonNode json )
        {
            var craftingConfig = new CraftingConfig{
                MinPveLevel = json["min_pve_level"].i,
                MaterialsPerRefine = json["materials_per_refine"].i,
                BaseInventorySize = json["base_inventory_size"].i,
                BlacksmithConfig = ParseBlacksmithConfig(json["blacksmith"])
            };

            foreach(JsonNode jsonSlot in json["commander_loot_slots"].list)
            {
                // The type here is compared against JsonNode.Type, as in the other parsers.
                if(jsonSlot.type != JsonNode.Type.NULL)
                    craftingConfig.LootSlots.Add(ParseLootSlotConfig(jsonSlot));
            }

            foreach(JsonNode jsonExtension in json["inventory_extensions"].list)
            {
                if(jsonExtension.type != JsonNode.Type.NULL)
                    craftingConfig.InventoryExtensions.Add(ParseInventoryExtension(jsonExtension));
            }

            // Loot tiers are plain integers appended in array order.
            foreach (JsonNode jsonLootTier in json["loot_tiers"].list)
            {
                if(jsonLootTier.type != JsonNode.Type.NULL)
                    craftingConfig.LootTiers.Add(jsonLootTier.i);
            }

            return craftingConfig;
        }



        /// <summary>
        /// Group specs and buff specs are keyed by the JSON object key converted to int. int.Parse
        /// throws FormatException if a key is not a decimal integer string.
        /// </summary>
        private BuffStaticModels ParseStaticBuffModel( JsonNode json ) {
            var buffStaticModel = new BuffStaticModels();
            
            foreach( string idKey in json["buff_group_specs"].keys ){
                buffStaticModel.BuffGroupSpecs[int.Parse(idKey)] = ParseBuffGroupSpec( json["buff_group_specs"][idKey] );
            }

            foreach( string idKey in json["buff_specs"].keys ){
                buffStaticModel.BuffSpecs[int.Parse(idKey)] = ParseBuffSpec( json["buff_specs"][idKey] );
            }

            return buffStaticModel;
        }

        /// <summary>
        /// The value named weight holds the speed field. It is read as a float and truncated to int
        /// for RoundedTravelSpeed, so 12.7 becomes 12.
        /// </summary>
        private UnitSpec ParseUnitSpec(JsonNode json)
        {
            var weight = (float)json["speed"].n;
            var battleStats = new UnitStats();

            battleStats.Attack = (int)json["attack"].n;
            // Armour is filled from the hit_points field.
            battleStats.Armour = (int)json["hit_points"].n;
            battleStats.RoundedTravelSpeed = (int)weight;
            battleStats.Carry = json["carrying_capacity"].i;
            // army_points feeds both BattleStats.Size and ArmyPoints. WorkerCost and StoneCost are
            // fixed at 0 rather than read from JSON.
            battleStats.Size = json["army_points"].i;

            // Cost, build point and weighting fields are read as numbers and truncated to int. The
            // type integer is cast directly to UnitSpec.UnitType, so any out-of-range number is
            // still accepted.
            return new UnitSpec
            {
                Id = json["id"].i,
                _type = (UnitSpec.UnitType)json["type"].i,
                TimberCost = (int)json["wood_cost"].n,
                SilverCost = (int)json["silver_cost"].n,
                OreCost = (int)json["ore_cost"].n,
                FoodCost = (int)json["food_cost"].n,
                WorkerCost = 0,
                StoneCost = 0,
                BuildPoints = (int)json["build_points"].n,
                RangeWeighting = (int)json["range_weighting"].n,
                CavalryWeighting = (int)json["cavalry_weighting"].n,
                InfantryWeighting = (int)json["infantry_weighting"].n,
                MonsterWeighting = (int)json["monster_weighting"].n,
                MonsterHunterWeighting = (int)json["monster_hunter_weighting"].n,

                BattleStats = battleStats,
                ArmyPoints = json["army_points"].i,
                EquipmentPoints = json["equipment_points"].i,
                InfantryStrength = json["str_inf"].i,
                RangedStrength = json["str_ran"].i,
                CavalryStrength = json["str_cav"].i,
                MonsterStrength = json["str_mon"].i
            };
        }

        /// <summary>
        /// The type integer is cast straight to EquipmentType. unit_id and prereq_id are kept as
        /// raw integers, with no lookup against the parsed units or other equipment.
        /// </summary>
        private Equipment ParseEquipment(JsonNode json)
        {
            return new Equipment
            {
                Id = json.GetField("id").i,
                AttackMod = json.GetField("attack_mod").i,
                ArmourMod = json.GetField("hit_points_mod").i,
                SpeedMod = json.GetField("speed_mod").i,
                CarryMod = json.GetField("carry_mod").i,
                EquipmentPoints = json.GetField("equipment_points").i,
                SilverCost = json.GetField("silver_cost").i,
                ResearchTime = json.GetField("research_time").i,
                Type = (EquipmentType)json.GetField("type").i,
                UnitId = json.GetField("unit_id").i,
                PreReqId = json.GetField("prereq_id").i
            };
        }


        private CommanderSpec ParseCommanderSpec( JsonNode json )
        {
            var spec = new CommanderSpec();
            spec.Id = json.GetField("id").i;
            spec.Cost = json.GetField("cost").i;
            spec.InitialLevel = json.GetField("level").i;
            if(json.HasField("platform")){
                // Enum.Parse matches the platform string against CommanderSpec.Platform member
                // names case-sensitively and throws ArgumentException for an unknown name.
                spec.AvailablePlatform = (CommanderSpec.Platform)System.Enum.Parse(typeof(CommanderSpec.Platform), json.GetField("platform").str);
            }else{
                // Commanders without a platform field default to CROSS.
                spec.AvailablePlatform = CommanderSpec.Platform.CROSS;
            }
            
            // Each troop bonus becomes a unit id and multiplier pair, appended to
            // TroopAttackBonuses in array order.
            var bonuses = json.GetField("troop_bonuses").list;
            foreach (JsonNode bonusJson in bonuses)
            {
                spec.TroopAttackBonuses.Add( ParseTroopBonus( bonusJson ) );
            }

            return spec;
        }

        
        /// <summary>
        /// The commander_levels array may hold JSON nulls, which are dropped. The list position of
        /// a level is therefore not guaranteed to match its id.
        /// </summary>
        private CommanderLevels ParseCommandeLevels(JsonNode json)
        {
            var levels = new CommanderLevels();
            foreach(JsonNode levelJson in json.list)
            {
                if(levelJson.type!=JsonNode.Type.NULL){
                    levels.Levels.Add( ParseCommanderLevel( levelJson ) );
                }
            }

            return levels;
        }

        private CommanderLevel ParseCommanderLevel(JsonNode json)
        {
            var levels = new List<int>();

            // troop_restrictions is read as a list of ints in array order.
            var levelsJson = json.GetField("troop_restrictions").list;

            foreach (JsonNode levelJson in levelsJson)
            {
                levels.Add(levelJson.i);
            }


            // id, slots, army_points and required_xp are read as numbers and truncated to int.
            return new CommanderLevel((int)json.GetField("id").n,
                (int)json.GetField("slots").n,
                (int)json.GetField("army_points").n,
                (int)json.GetField("required_xp").n,
                levels);
        }



        private TroopBonus ParseTroopBonus( JsonNode json ) {

            return new TroopBonus{
                UnitId = json.GetField("unit_id").i
                ,Multiplier = json.GetField("multiplier").f
            };
        }

        /// <summary>
        /// The constructor is positional: the spawn, equipment and healing costs, then the
        /// per-minute healing silver cost as an int, then the four tier upgrade costs in order.
        /// </summary>
        private SpeedupConfig ParseSpeedupConfig( JsonNode json ) {

            return new SpeedupConfig(
                json["spawn_cost"].f, 
                json["equipment_cost"].f,
                json["healing_cost"].f,
                json["healing_silver_cost_per_min"].i,
                json["tier_1_upgrade_cost"].f,
                json["tier_2_upgrade_cost"].f,
                json["tier_3_upgrade_cost"].f,
                json["tier_4_upgrade_cost"].f
            );
        }

        private AllianceConfig ParseAllianceConfig( JsonNode json ) {

            return new AllianceConfig {
                AllianceLimit = json["alliance_limit"].i,
                AllianceNameLimit = json["alliance_name_limit"].i,
                AllianceLevelMin = json["alliance_level_min"].i,
            };
        }

        private PvpConfig ParsePvpConfig( JsonNode json ) {
            
            // The arguments are positional: level band, level band cap, then the minimum PvP
            // level.
            return new PvpConfig(
                json["level_band"].i,
                json["level_band_cap"].i,
                json["min_pvp_level"].i
            );
        }

        private MapConfig ParseMapConfig( JsonNode json ) {
            
            // WorldBands is created here so the loop below can append to it.
            var mapConfig = new MapConfig{
                WorldBands = new List<int[]>(),
                MapClosingWarningMinutes = json["closing_warning_minutes"].i
            };

            foreach (JsonNode worldBand in json["world_bands"].list )
            {
                // Each world band is an object whose keys 0000 and 0001 form a two-element int
                // array. For example, {"0000": 1, "0001": 5} becomes [1, 5].
                mapConfig.WorldBands.Add( new int[]{ worldBand["0000"].i, worldBand["0001"].i } );
            }

            return mapConfig;
        }

        private ShieldConfig ParseShieldConfig( JsonNode json ) {
            
            var shieldConfig = new ShieldConfig();

            // Shield levels are appended in array order, with no sorting by id.
            foreach( JsonNode shieldJson in json["levels"].list ){

                var level = ParseShieldLevel( shieldJson );
                shieldConfig.ShieldLevels.Add(level);
            }

            return shieldConfig;
        }

        private ShieldLevel ParseShieldLevel( JsonNode obj ) {

            var level = new ShieldLevel {
                ID = obj["id"].i,
                InitialDuration = obj["initial_duration"].i,
                ActiveDuration = obj["active_duration"].i,
                ResourcePct = obj["resource_pct"].f
            };

            return level;

        }

        /// <summary>
        /// A non-object node yields null. The dev and live entries are each optional and stay null
        /// when absent.
        /// </summary>
        private AchievementSpec ParseAchievementSpec( JsonNode json )
        {
            if(json.type == JsonNode.Type.OBJECT)
            {
                AchievementPlatformSpec dev = null;
                AchievementPlatformSpec live = null;
                if(json.HasField("dev"))
                {
                    dev = ParseAchievementPlatformSpec(json["dev"]);
                }

                if(json.HasField("live"))
                {
                    live = ParseAchievementPlatformSpec(json["live"]);
                }
                return new AchievementSpec(dev, live);
            }

            return null;
        }

        private AchievementPlatformSpec ParseAchievementPlatformSpec( JsonNode json )
        {
            // A non-object node yields null. The android and ios strings are taken only when their
            // keys exist and are otherwise null.
            if(json.type == JsonNode.Type.OBJECT)
            {
                string android = null;
                string ios = null;
                if(json.HasField("android"))
                {
                    android = json["android"].str;
                }

                if(json.HasField("ios"))
                {
                    ios = json["ios"].str;
                }
                return new AchievementPlatformSpec(android, ios);
            }

            return null;
        }

        private BlacksmithConfig ParseBlacksmithConfig(JsonNode json)
        {
            // Each blacksmith level is parsed in array order, so list position follows the JSON
            // order.
            var levels = new List<BlacksmithLevelConfig>();

            foreach (JsonNode levelJson in json["levels"].list)
            {
                levels.Add(ParseBlacksmithLevelConfig(levelJson));
            }

            return new BlacksmithConfig
            {
                Levels = levels
            };
        }

        private BlacksmithLevelConfig ParseBlacksmithLevelConfig(JsonNode json)
        {
            var itemSets = new List<int>();
          
            // item_sets is copied as a list of ints.
            foreach (JsonNode itemJson in json["item_sets"].list)
            {
                itemSets.Add(itemJson.i);
            }

            return new BlacksmithLevelConfig
            {
                RequiredXP = json["required_xp"].l,
                ItemSets = itemSets
            };
        }

        private LootSlotConfig ParseLootSlotConfig(JsonNode json)
        {
            // Each loot slot records a locked flag, two rental costs and a rental duration.
            return new LootSlotConfig
            {
                IsLocked = json["locked"].b,
                RentalCost = json["rental_cost"].i,
                ActiveRentalCost = json["active_rental_cost"].i,
                RentalDuration = json["rental_duration"].i
            };
        }

        private InventoryExtension ParseInventoryExtension(JsonNode json)
        {
            // Each extension pairs a cost with the number of extra inventory slots it grants.
            return new InventoryExtension
            {
                Cost = json["cost"].i,
                AdditionalSlots = json["additional_slots"].i
            };
        }

        private BuffGroupSpec ParseBuffGroupSpec(JsonNode json){
            var buffGroupSpec = new BuffGroupSpec();
            buffGroupSpec.Id = json["id"].i;
            // Only the first character of the type string is kept, converted to its UTF-16 code. A
            // type of "B" becomes 66. An empty string throws IndexOutOfRangeException.
            buffGroupSpec.Type = System.Convert.ToInt32(json["type"].str[0]);
            buffGroupSpec.Name = json["name"].str;
            buffGroupSpec.BuffIds = new List<int>();
            
            foreach(JsonNode jbuffId in json["buff_ids"].list){
                buffGroupSpec.BuffIds.Add( jbuffId.i );
            }
            
            return buffGroupSpec;
        }

        private BuffSpecValue ParseBuffSpecValue(JsonNode json){
            return new BuffSpecValue{
                Type = (BuffValueTypes)json["type"].i,
                Mod = json["mod"].f
            };
        }

        private BuffSpec ParseBuffSpec(JsonNode json){
            return new BuffSpec{
                Id = json["id"].i,
                Type = (BuffTypes)System.Convert.ToInt32( json["type"].str[0] ),
                AppliesType = (BuffAppliesTypes)System.Convert.ToInt32( json["applies_type"].str[0] ),
                Name = json["name"].str,
                Situation = (BuffSituations)json["situation"].i,
                Value = ParseBuffSpecValue( json["value"] ),
                BuffUnitType = (BuffUnitTypes)System.Convert.ToInt32(json["buff_unit_type"].str[0]),
                UnitRefId = json["unit_ref_id"].i,
                UnitRefType = json["unit_ref_type"].i
            };
        }

    }
}
