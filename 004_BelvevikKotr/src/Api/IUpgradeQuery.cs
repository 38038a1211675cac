/*
 * Extends the cost query with an id, float modifiers keyed by string and a build time.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Api
{

    public interface IUpgradeQuery : ICostQuery
    {
        string Id { get; }
        Dictionary<string, float> Mods { get; }
        long BuildTime { get; }
    }
}
