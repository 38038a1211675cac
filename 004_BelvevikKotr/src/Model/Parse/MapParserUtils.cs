/*
 * Static helpers that turn JSON into map geometry: a point from its x and y fields, and a travel
 * path from a points list.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Model.Parse
{
	public class MapParserUtils
	{
		public static MapPoint ParseMapPoint(JsonNode json)
		{
			int x = (int)json.GetField("x").n;
			int y = (int)json.GetField("y").n;
			return new MapPoint(x, y);
		}

		public static TravelPath ParsePath(JsonNode json)
		{
			var list = new List<MapPoint>();
			var list2 = json.GetField("points").list;
			foreach (JsonNode jsonNode in list2)
			{
				// Null points are skipped, so the path holds only parsed coordinates, in JSON
				// order.
				if (jsonNode.type != JsonNode.Type.NULL)
				{
					list.Add(MapParserUtils.ParseMapPoint(jsonNode));
				}
			}
			return new TravelPath(list);
		}
	}
}
