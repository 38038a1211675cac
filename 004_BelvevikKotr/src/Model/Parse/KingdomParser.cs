/*
 * Builds the player's own Kingdom model from the "kingdom" JSON object. It reads scalar fields
 * first, then location, harvest time, unclaimed rewards and current objectives. Timestamps go
 * through the DateTimeFactory inherited from BaseModelParser. Rewards and objectives share
 * ParseRewardChoice, which maps one reward JSON object onto the seven amounts of a RewardChoice.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class KingdomParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "kingdom";
			}
		}

		public KingdomParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var kingdom = new Kingdom();
			kingdom.Name = inputJson.GetField("name").str;
			kingdom.UserId = inputJson["_id"].str;
			// PopulationCap is not read from the JSON and is set to 0 here.
			kingdom.PopulationCap = 0;
			kingdom._raceSpecId = inputJson["race_spec"].str;
			kingdom.ShieldExpiryServer = DateTimeFactory.Parse(inputJson.GetField("shield_expiry").str);
			kingdom.SigilConfig = inputJson.GetField("sigil").str;
			kingdom.LastMovedServer = DateTimeFactory.Parse(inputJson.GetField("last_moved").str);
			kingdom.LastAllianceJoinServer = DateTimeFactory.Parse(inputJson.GetField("last_alliance_join").str);
			kingdom.LongestKillStreak = inputJson["longest_kill_streak"].i;
			// A missing or null state counts as NoState.
			kingdom.State = (inputJson.HasFieldValue("state") ? ((KingdomState)inputJson["state"].i) : KingdomState.NoState);
			kingdom.Alliance = ((inputJson.GetField("alliance").type != JsonNode.Type.NULL) ? inputJson.GetField("alliance").str : null);
			// Unlike state, this checks only that the field exists, so a present field is read
			// through .i even when its value is null.
			kingdom.NameChangeCount = (inputJson.HasField("name_change_cnt") ? inputJson["name_change_cnt"].i : 0);
			kingdom.XP = inputJson["xp"].l;
			kingdom.Level = inputJson["level"].i;
			kingdom.LevelXPStart = inputJson["level_start_xp"].l;
			kingdom.LevelXPEnd = inputJson["level_end_xp"].l;
			kingdom.TutorialStage = inputJson["tutorial_stage"].i;
			kingdom.WatchtowerLevel = inputJson["watchtower_level"].i;
			kingdom.NumRecruiters = inputJson["num_recruiters"].i;
			kingdom.NumResearchers = inputJson["num_researchers"].i;
			kingdom.NumBuilders = inputJson["num_builders"].i;
			kingdom.BuildingRating = inputJson["build_rating"].i;
			kingdom.Protected = inputJson["protected"].b;
			try
			{
				// A FieldNotFoundException only logs an error and leaves Location as the Kingdom
				// constructor set it, while a NullReferenceException logs at debug level and
				// places the kingdom at (0, 0).
				kingdom.Location = MapParserUtils.ParseMapPoint(inputJson.GetField("location"));
			}
			catch (FieldNotFoundException)
			{
				LogUtils.LogError("Kingdom location not set.");
			}
			catch (NullReferenceException)
			{
				LogUtils.LogDebug("Kingdom location is null.");
				kingdom.Location = new MapPoint(0, 0);
			}
			if (inputJson.HasField("last_harvest_time"))
			{
				kingdom.LastHarvestTimeServer = DateTimeFactory.Parse(inputJson["last_harvest_time"].str);
			}
			foreach (string key in inputJson["unclaimed_rewards"].keys)
			{
				kingdom.UnclaimedRewards[key] = this.ParseUnclaimedReward(inputJson["unclaimed_rewards"][key]);
			}
			// Objectives are read only when current_objectives is a JSON object; otherwise
			// CurrentObjectives stays empty.
			if (inputJson["current_objectives"].type == JsonNode.Type.OBJECT)
			{
				foreach (string key2 in inputJson["current_objectives"]["objectives"].keys)
				{
					kingdom.CurrentObjectives[key2] = this.ParseObjective(inputJson["current_objectives"]["objectives"][key2]);
				}
			}
			return kingdom;
		}

		private Objective ParseObjective(JsonNode json)
		{
			// Entries that are not objects yield null, and that null is still stored under its key
			// in CurrentObjectives. reward_id is kept only when it is a JSON string.
			if (json.type == JsonNode.Type.OBJECT)
			{
				return new Objective(json["objective_id"].str, this.ParseRewardChoice(json["reward"]), (json["reward_id"].type == JsonNode.Type.STRING) ? json["reward_id"].str : null, json["qid"].i, json["character"].str);
			}
			return null;
		}

		private UnclaimedReward ParseUnclaimedReward(JsonNode json)
		{
			var choices = new Dictionary<string, RewardChoice>();
			// Each choice key maps to its own RewardChoice, and the reward's uuid is stored
			// alongside the choices.
			foreach (string key in json["choices"].keys)
			{
				choices[key] = this.ParseRewardChoice(json["choices"][key]);
			}
			return new UnclaimedReward(json["uuid"].str, choices);
		}

		private RewardChoice ParseRewardChoice(JsonNode json)
		{
			return new RewardChoice(json["premium_amount"].i, json["silver_amount"].i, json["food_amount"].i, json["wood_amount"].i, json["stone_amount"].i, json["ore_amount"].i, json["xp_amount"].i);
		}
	}
}
