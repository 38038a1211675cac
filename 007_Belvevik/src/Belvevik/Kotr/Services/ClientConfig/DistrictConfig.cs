/*
 * Builds a district description (name, flag position and flag building) from a JSON node: FromJson
 * reads the fields, asserting each one, and passes them to the constructor. Outside callers can
 * only read the result.
 */
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Services.ClientConfig
{
	public class DistrictConfig
	{
		protected string _name;

		public DistrictConfig(string name, Vector2 flagPosition, string flagBuilding)
		{
			_name = name;
			FlagPosition = flagPosition;
			FlagBuilding = flagBuilding;
		}

		public string Name { get { return _name; } }
		public Vector2 FlagPosition { get; protected set; }
		public string FlagBuilding { get; protected set; }

		/// <summary>
		/// Reads flag_x and flag_y as floats into one Vector2, so 12.5 and -3 give (12.5, -3). The
		/// presence of each field is asserted before it is read.
		/// </summary>
		public static DistrictConfig FromJson(JsonNode json)
		{
			var name = json.GetField("name").str;
			Utilities.Assert(name != null);

			Utilities.Assert(json.HasField("flag_x"));
			var flagX = json.GetField("flag_x").f;

			Utilities.Assert(json.HasField("flag_y"));
			var flagY = json.GetField("flag_y").f;

			var flagPosition = new Vector2(flagX, flagY);

			Utilities.Assert(json.HasField("flag_building"));
			var flagBuilding = json.GetField("flag_building").str;

			return new DistrictConfig(name, flagPosition, flagBuilding);
		}
	}
}
