/*
 * Converts one kingdom summary JSON node into a KingdomInfo; the list and login-report parsers
 * call it directly. Fields checked with HasFieldValue fall back to null or false, while the rest
 * are read unconditionally. Shield expiry goes through the date factory of KotrContext.Instance,
 * so that context must be set up first.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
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
				// A JSON null returns the shared static default instance rather than a new object,
				// so a change made to it is seen by every holder of the default.
				return KingdomInfo._defaultKingdomInfo;
			}
			MapPoint position = null;
			if (jsonInput.HasFieldValue("position"))
			{
				int x = jsonInput["position"]["x"].i;
				int y = jsonInput["position"]["y"].i;
				position = new MapPoint(x, y);
			}
			var shrines = new List<string>();
			foreach (JsonNode shrineJson in jsonInput.GetField("shrines").list)
			{
				if (shrineJson.type == JsonNode.Type.STRING)
				{
					shrines.Add(shrineJson.str);
				}
			}
			var realmTowers = new List<MapPoint>();
			foreach (JsonNode towerJson in jsonInput.GetField("realm_towers").list)
			{
				// Towers arrive as "x:y" strings, so "12:-3" becomes MapPoint(12, -3); as with
				// shrines, entries that are not strings are skipped.
				if (towerJson.type == JsonNode.Type.STRING)
				{
					string[] coordinates = towerJson.str.Split(new char[]
					{
						':'
					});
					realmTowers.Add(new MapPoint(int.Parse(coordinates[0]), int.Parse(coordinates[1])));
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
				Shrines = shrines,
				RealmTowers = realmTowers,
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
