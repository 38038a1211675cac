/*
 * Builds an InfoContainer of KingdomInfo from a JSON object, one entry per key, reusing a single
 * KingdomInfoParser; a null value under a key becomes the shared default KingdomInfo rather than a
 * parsed one.
 */
using Belvevik.Kotr.Model.Info;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class KingdomInfoListParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "kingdom_infos";
			}
		}

		public KingdomInfoListParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var infoContainer = new InfoContainer<KingdomInfo>();
			var kingdomInfoParser = new KingdomInfoParser();
			foreach (string key in inputJson.keys)
			{
				infoContainer.Data[key] = kingdomInfoParser.Parse(inputJson[key]);
			}
			return infoContainer;
		}
	}
}
