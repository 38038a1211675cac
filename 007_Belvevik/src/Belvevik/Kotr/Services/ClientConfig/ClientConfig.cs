/*
 * Holds the district and upgrade definitions, each keyed by its Name. FromJson builds them from
 * two JSON arrays by handing each element to DistrictConfig.FromJson or UpgradeConfig.FromJson.
 */
using System.Collections.Generic;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Services.ClientConfig
{
    #region Class: ClientConfig
    public class ClientConfig
    {
        #region Source Declarations
        protected Dictionary<string, DistrictConfig> _districts;
        protected Dictionary<string, UpgradeConfig> _upgrades;
        #endregion

        #region Source Code

        /// <summary>
        /// Keeps the caller's dictionaries by reference, and the properties expose those same
        /// mutable instances.
        /// </summary>
        public ClientConfig(Dictionary<string, DistrictConfig> district, Dictionary<string, UpgradeConfig> upgrades)
        {
            _districts = district;
            _upgrades = upgrades;
        }

        public Dictionary<string, DistrictConfig> Districts
        {
            get
            {
                return _districts;
            }
        }

        public Dictionary<string, UpgradeConfig> Upgrades
        {
            get
            {
                return _upgrades;
            }
        }


        public static ClientConfig FromJson(JsonNode json)
        {
            JsonNode clientConfigJsonNode = json.GetField("districts");
            // Both districts and upgrades are asserted to be arrays.
            Utilities.Assert(clientConfigJsonNode.type == JsonNode.Type.ARRAY);
            Dictionary<string, DistrictConfig> districts = new Dictionary<string, DistrictConfig>();
            for (int index = 0; index < clientConfigJsonNode.list.Count; index++)
            {
                DistrictConfig district = DistrictConfig.FromJson((JsonNode)clientConfigJsonNode.list[index]);
                // Dictionary.Add throws on a duplicate or null name, so two districts sharing a
                // name abort the whole parse. The same holds for upgrades.
                districts.Add(district.Name, district);
            }

            JsonNode upgradesJsonNode = json.GetField("upgrades");
            Utilities.Assert(upgradesJsonNode.type == JsonNode.Type.ARRAY);
            Dictionary<string, UpgradeConfig> upgrades = new Dictionary<string, UpgradeConfig>();
            for (int index = 0; index < upgradesJsonNode.list.Count; index++)
            {
                UpgradeConfig upgrade = UpgradeConfig.FromJson((JsonNode)upgradesJsonNode.list[index]);
                upgrades.Add(upgrade.Name, upgrade);
            }

            return new ClientConfig(districts, upgrades);
        }
        #endregion
    }
    #endregion
}
