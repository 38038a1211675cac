/*
 * Model holding a player's buff groups at three scopes: user, alliance and commander, the last
 * keyed by an int id. All three collections start empty so readers never see null, and since the
 * setters are private, callers fill them in place. Reset leaves the collections as they are.
 */
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Buffs
{
    public class BuffDynamicModels : GSModel
    {
        public BuffDynamicModels ()
        {
            UserGroups = new List<BuffGroup> ();
            AllianceGroups = new List<BuffGroup> ();
            CommanderGroups = new Dictionary<int, List<BuffGroup>> ();
        }

        internal override ModelAction Action {
            get {
                return ModelAction.STORE_AND_NOTIFY;
            }
        }

        public List<BuffGroup> UserGroups { get; private set; }

        public List<BuffGroup> AllianceGroups { get; private set; }

        public Dictionary<int, List<BuffGroup>> CommanderGroups { get; private set; }

        internal override void Reset ()
        {
            
        }
    }
}
