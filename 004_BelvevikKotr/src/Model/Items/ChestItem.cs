/*
 * Builds a chest entry from one JSON node and accepts several field shapes. The id comes from
 * ref_id when present; otherwise it comes from id, given either as a number or as a numeric
 * string. The level accepts the same two forms.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Belvevik.Kotr.Model.Items
{
	public class ChestItem : ItemInfo
	{
		public ChestItem(int id, ItemType type, int level, int count, string chestTile, string chestColor, bool random)
			: base(id, type, level)
		{
			Count = count;
			ChestTitle = chestTile;
			ChestColor = chestColor;
			Random = random;
		}

		public int Count { get; private set; }
		public string ChestTitle { get; private set; }
		public string ChestColor { get; private set; }
		private bool Random { set; get; }

		public static ChestItem FromJson(JsonNode json)
		{
			int id = 0;
			if (json.HasField("ref_id"))
			{
				id = json["ref_id"].i;
			}
			else if (json.HasField("id"))
			{
				if (json["id"].type == JTokenType.Integer)
                {
					id = json["id"].i;
				}
				else if (json["id"].type == JTokenType.String)
				{
					int idAsInt;
					bool idValid = Int32.TryParse(json["id"].str, out idAsInt);
					// An id string that does not parse as an integer leaves the id at 0.
					if (idValid)
					{
						id = idAsInt;
					}
				}
			}

			int level = 0;
			if (json.HasField("level"))
			{
				if (json.GetField("level").type == JTokenType.Integer) 
				{
					level = json["level"].i;
				}
				else if (json["level"].type == JTokenType.String)
				{
					int levelAsInt;
					bool levelValid = Int32.TryParse(json["level"].str, out levelAsInt);
					if (levelValid)
					{
						level = levelAsInt;
					}
				}
			}

			// The first character of type is cast to ItemType, so type must be a non-empty string.
			// count falls back to quantity and then to 0; title falls back to null; color falls
			// back to bbbbbb.
			return new ChestItem(
				id,
				(ItemType)json["type"].str[0],
				level,
				json.HasField("count") ? json["count"].i : (json.HasField("quantity") ? json["quantity"].i : 0),
				json.HasField("title") ? json["title"].str : null,
				json.HasField("color") ? json["color"].str : "bbbbbb",
				json.HasField("random") ? json["random"].b : false
			);
		}
	}
}
