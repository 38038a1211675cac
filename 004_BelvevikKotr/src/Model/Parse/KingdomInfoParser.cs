using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
	/// <summary>
	/// The empty Key means this parser is only used nested inside other parsers.
	/// </summary>
	public class KingdomInfoParser : GSParser<KingdomInfo>
	{
		public string Key
		{
			get
			{
				return "";
			}
		}

		public KingdomInfo Parse(JsonNode jsonInput)
		{
			if (jsonInput.type == JsonNode.Type.NULL)
			{
				// Null input returns the shared default instance, so callers must not change it.
				return KingdomInfo._defaultKingdomInfo;
			}
			MapPoint position = null;
			if (jsonInput.HasFieldValue("position"))
			{
				int num = jsonInput["position"]["x"].i;
				int num2 = jsonInput["position"]["y"].i;
				position = new MapPoint(num, num2);
			}
			var list = new List<string>();
			// Non-string entries in "shrines" and "realm_towers" are skipped.
			foreach (JsonNode jsonNode in jsonInput.GetField("shrines").list)
			{
				if (jsonNode.type == JsonNode.Type.STRING)
				{
					list.Add(jsonNode.str);
				}
			}
			var list2 = new List<MapPoint>();
			foreach (JsonNode jsonNode2 in jsonInput.GetField("realm_towers").list)
			{
				if (jsonNode2.type == JsonNode.Type.STRING)
				{
					// Tower positions arrive as "x:y" strings, e.g. "12:40" becomes MapPoint(12,
					// 40); a missing colon or non-number throws.
					string[] array = jsonNode2.str.Split(new char[]
					{
						':'
					});
					list2.Add(new MapPoint(int.Parse(array[0]), int.Parse(array[1])));
				}
			}
			return new KingdomInfo
			{
				Position = position,
				Name = jsonInput.GetNullableField("kingdom_name").str,
				BuildingRating = jsonInput["build_rating"].i,
				Sigil = (jsonInput.HasFieldValue("sigil") ? jsonInput["sigil"].str : null),
				ShieldExpiryServer = KotrContext.Instance.ServerContext.Internals.DateTimeFactory.Parse(jsonInput["shield_expiry"].str),
				Level = jsonInput["level"].i,
				Shrines = list,
				RealmTowers = list2,
				Alliance = (jsonInput.HasFieldValue("alliance") ? jsonInput["alliance"].str : null),
				fetchTime = DateTime.UtcNow,
				Protected = (jsonInput.HasFieldValue("protected") && jsonInput["protected"].b),
				_default = false,
				LongestKillStreak = jsonInput["longest_kill_streak"].i,
				BattleRating = jsonInput["battle_rating"].f
			};
		}
	}
}
