/*
 * Wraps whatever PublicPath.FromJson reads from the input into a new PublicPathContainer. This
 * parser reads no fields of its own, and its Key is "paths".
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class PublicPathParser : BaseModelParser
    {
        public PublicPathParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key { get { return "paths"; } }

        public override GSModel Parse(JsonNode inputJson)
        {            
            PublicPathContainer container = new PublicPathContainer();
            container.Paths.AddRange(Belvevik.Kotr.Model.WorldMap.PublicPath.FromJson(inputJson));
            return container;
        }
    }
}
