/*
 * Parses one reward segment of a tournament: its type, its name, its rewards and a value range
 * whose shape depends on the type.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using System.Collections.Generic;
	using Belvevik.Server.Core.Utils;
	using Belvevik.Kotr.Api;
	using Newtonsoft.Json.Linq;

	
	public class TournamentSegment {
		public TournamentSegment(TournamentSegmentType type, string name, List<Reward> rewards, int? startValue, int? endvalue) {
			Type = type;
			Name = name;
			Rewards = rewards;
			StartValue = startValue;
			EndValue = endvalue;
		}
		
		public TournamentSegmentType Type { get; protected set; }	
		public string Name { get; protected set; }	
		public List<Reward> Rewards { get; protected set; }	

		public int? StartValue { get; protected set; }
		public int? EndValue { get; protected set; }

		public static TournamentSegment FromJson(JsonNode json) {
			TournamentSegmentType type = (TournamentSegmentType)json["type"].i;
			string name = json["name"].str;
			var rewardsList = json["rewards"].list;
			var rewards = new List<Reward>(rewardsList.Count);
			if (rewardsList.Count > 0) {
                foreach(JsonNode jsonReward in rewardsList) {
					// Null reward entries are logged and skipped, so Rewards can be shorter than
					// the JSON array.
					if (jsonReward.type == JsonNode.Type.NULL) {
						LogUtils.LogDebug("reward is null");
					} else {
						rewards.Add(Reward.FromJson(jsonReward));
					}
                }
			}

			int? startValue = null;
			int? endValue = null;

			// A SINGLE segment takes one value from a values field that is not an array, parsed
			// from its string; if values is an array, both bounds stay null.
			if (type == TournamentSegmentType.SINGLE) {
				if (json["values"].type != JTokenType.Array) {
				    startValue = Int32.Parse(json["values"].str);
			    }
			}else {
				// Other types read a two-element array, and a JSON null at either index leaves
				// that bound null: [10, null] gives StartValue 10 and EndValue null.
				var startValueJson = json["values"][0];
				var endValueJson = json["values"][1];
				startValue = (startValueJson.type == JTokenType.Null) ? null : (int?)startValueJson.i;
				endValue = (endValueJson.type == JTokenType.Null) ? null : (int?)endValueJson.i;
			}

            return new TournamentSegment(type, name, rewards, startValue, endValue);
            
		}
	}
}
