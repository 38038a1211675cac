/*
 * The "static_update" payload is a bare JSON string, not an object. Its text becomes the
 * ConfigHash of a new ConfigUpdate, and nothing else is set.
 */
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class ConfigUpdateParser : BaseModelParser
    {
        public ConfigUpdateParser(IDateTimeFactory dtf) : base(dtf){}

        public override string Key
        {
            get
            {
                return "static_update";
            }
        }

        public override GSModel Parse(JsonNode json)
        {
            return new ConfigUpdate()
            {
                ConfigHash = json.str
            };
        }
    }
}
