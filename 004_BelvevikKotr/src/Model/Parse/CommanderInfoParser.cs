/*
 * Registers under "commander_info" and hands the whole node to CommanderInfoModel.FromJson, so all
 * field handling lives in that method.
 */
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class CommanderInfoParser : BaseModelParser
    {
        public CommanderInfoParser(IDateTimeFactory dtf)
            : base(dtf) { }

        public override string Key
        {
            get
            {
                return "commander_info";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            return CommanderInfoModel.FromJson(inputJson);
        }
    }
}
