/*
 * Parses the "alliance_infos" payload, a JSON object keyed by alliance id, into an InfoContainer
 * that maps each id to an AllianceInfo. One AllianceInfoParser is reused for every entry.
 */
using Belvevik.Kotr.Model.Info;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class AllianceInfoListParser : BaseModelParser
    {
        public AllianceInfoListParser(IDateTimeFactory dtf)
            : base(dtf)
        {

        }
        
        public override string Key
        {
            get
            {
                return "alliance_infos";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            InfoContainer<AllianceInfo> allianceInfos = new InfoContainer<AllianceInfo>();

            AllianceInfoParser asiParser = new AllianceInfoParser();
            foreach (string allianceId in inputJson.keys)
            {
                // Assigns through the indexer, so an id that appears again overwrites the earlier
                // entry instead of throwing. A JSON null entry maps to the shared default info.
                allianceInfos.Data[allianceId] = asiParser.Parse(inputJson[allianceId]);
            }

            return allianceInfos;
        }
    }
}
