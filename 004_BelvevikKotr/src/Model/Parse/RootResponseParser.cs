/*
 * Reads the top-level fields of a server response into ResponseRootData. Each field is read only
 * when present: server_time is parsed with the DateTimeFactory, and static_update is taken as the
 * static model hash string.
 */
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class RootResponseParser : BaseModelParser
    {
        public RootResponseParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key
        {
            // This parser's Key is null.
            get { return null; }
        }

        public override GSModel Parse(JsonNode json)
        {
            ResponseRootData data = new ResponseRootData();

            if (json.HasField("server_time"))
            {
                data.ServerTime = DateTimeFactory.Parse(json["server_time"].str);
            }

            if (json.HasField("static_update"))
            {
                data.ServerStaticModelHash = json["static_update"].str;
            }
            return data;
        }
    }
}
