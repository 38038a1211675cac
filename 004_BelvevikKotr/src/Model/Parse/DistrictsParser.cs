/*
 * Builds a Districts model from the "districts" object, which is keyed by district id. For each
 * entry it reads the fields every district shares and then picks a subclass by substring match on
 * "_cls". Producers also get item count, item cap, production per millisecond and last-modified
 * time, parsed with the inherited date factory. Spawners and all other classes get only the shared
 * fields.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Parse
{
    public class DistrictsParser : BaseModelParser
    {
        public DistrictsParser(IDateTimeFactory dtf)
            : base(dtf)
        {

        }
        
        public override string Key
        {
            get
            {
                return "districts";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            Dictionary<string, District> districts = new Dictionary<string, District>();
            foreach(string key in inputJson.keys)
            {
                string id = key;
                JsonNode currJson = inputJson.GetField(key);
                string districtSpecId = currJson.GetField("district_spec").str;
                // Upgrade lists are passed on as raw ArrayLists of JSON nodes, not converted here.
                ArrayList completedUpgrades = currJson.GetField("completed_upgrades").list;
                ArrayList damagedUpgrades = currJson.GetField("damaged_upgrades").list;
                // Worker count and efficiency are read as numbers and cast to int, which
                // truncates, so 2.7 becomes 2.
                int numWorkersAssigned = (int)currJson.GetField("num_workers").n;
                // worker_cap defaults to 0 when absent, unlike the other fields, which are read
                // unconditionally.
                int workerCap = 0;
                if (currJson.HasField("worker_cap"))
                {
                    workerCap = currJson.GetField("worker_cap").i;
                }
                int workerEfficiency = (int)currJson.GetField("worker_efficiency").n;
                District newDistrict = null;
                // The Producer test runs first, so a class name containing both substrings becomes
                // a ContinuousProducer. Contains is case-sensitive.
                if (currJson.GetField("_cls").str.Contains("District.Producer"))
                {
                    double itemCount = currJson.GetField("item_count").d;
                    int itemCap = currJson.GetField("item_cap").i;
                    double productionMs = currJson.GetField("production_per_ms").d;
                    DateTime dateModified = DateTimeFactory.Parse(currJson.GetField("date_modified").str);
                    newDistrict = new ContinuousProducer(districtSpecId, completedUpgrades, damagedUpgrades, numWorkersAssigned, workerCap, workerEfficiency, itemCount, itemCap, productionMs, dateModified);
                }
                else if(currJson.GetField("_cls").str.Contains("District.Spawner"))
                {
                    newDistrict = new Spawner(districtSpecId, completedUpgrades, damagedUpgrades, numWorkersAssigned, workerCap, workerEfficiency);
                }
                else
                {
                    newDistrict = new District(districtSpecId, completedUpgrades, damagedUpgrades, numWorkersAssigned, workerCap, workerEfficiency);
                }
                // Add would throw if the same id appeared twice.
                districts.Add(id, newDistrict);
            }

            return new Districts(districts);
        }
    }
}
