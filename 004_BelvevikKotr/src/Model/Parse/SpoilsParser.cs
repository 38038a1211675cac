/*
 * Maps one spoils object to a Spoils model: the amount taken of each resource and of workers, plus
 * each per-resource bonus, all read as integers through the indexer. The server's "wood" fields
 * feed Timber and TimberBonus, and Key is an empty string.
 */
using Belvevik.Kotr.Model.Battles;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class SpoilsParser : GSParser<Spoils>
    {
        public string Key
        {
            get { return ""; }
        }

        public Spoils Parse(JsonNode json)
        {
            return new Spoils()
            {
                Silver = json["silver_taken"].i,
                Food = json["food_taken"].i,
                Stone = json["stone_taken"].i,
                Timber = json["wood_taken"].i,
                Ore = json["ore_taken"].i,
                Workers = json["workers_taken"].i,

                SilverBonus = json["silver_bonus"].i,
				FoodBonus = json["food_bonus"].i,
				TimberBonus = json["wood_bonus"].i,
				OreBonus = json["ore_bonus"].i,
				StoneBonus = json["stone_bonus"].i
            };
        }
    }
}
