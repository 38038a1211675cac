/*
 * Reads the "harvested_resources" object, whose keys are resource names, and passes each key's
 * harvest_amount integer to HarvestData.AddHarvestAmount, once per key.
 */
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
    public class HarvestedResourcesParser : GSParser<GSModel>
    {

        public string Key
        {
            get
            {
                return "harvested_resources";
            }
        }

        public GSModel Parse(JsonNode json)
        {
            HarvestData hd = new HarvestData();

            foreach ( string key in json.keys ){

                hd.AddHarvestAmount( key, json[key].GetField( "harvest_amount" ).i );
            }

            return hd;
        }
    }
}
