/*
 * Maps the "craft_result" object into a CraftResult with XP gained, resource id, cost, success
 * flag and material lost. It implements GSParser directly instead of deriving from
 * BaseModelParser, so no date factory is involved.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
    public class CraftResultParser : GSParser<GSModel>
    {

        public string Key
        {
            get
            {
                return "craft_result";
            }
        }

        public GSModel Parse(JsonNode inputJson)
        {
            
            return new CraftResult
                {
                    XpGained = inputJson["xp_gained"].i, 
                    ResourceId = inputJson["resource_id"].str,
                    Cost = inputJson["cost"].i,    
                    CraftSuccessful = inputJson["craft_successful"].b, 
                    MaterialLost = inputJson["material_lost"].i
                };
        }
    }
}
