/*
 * Id-keyed tables of buff group specs and buff specs, created empty so lookups never hit null.
 * GetBuffSpecsFromGroupId uses the group table to find buff ids, then the buff table to turn them
 * into specs.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Buffs
{
    public class BuffStaticModels
    {
        public BuffStaticModels ()
        {
            BuffGroupSpecs = new Dictionary<int, BuffGroupSpec> ();
            BuffSpecs = new Dictionary<int, BuffSpec> ();
        }

        public Dictionary<int, BuffGroupSpec> BuffGroupSpecs { get; private set; }
        public Dictionary<int, BuffSpec> BuffSpecs { get; private set; }

        /// <summary>
        /// An unknown group gives an empty list, and buff ids without a spec are skipped, keeping
        /// the group's order: ids [3, 9] with only 3 known give [spec 3].
        /// </summary>
        public List<BuffSpec> GetBuffSpecsFromGroupId (int groupId)
        {
            List<BuffSpec> buffSpecsToReturn = new List<BuffSpec> ();
            BuffGroupSpec buffGroupSpec;
            if (BuffGroupSpecs.TryGetValue (groupId, out buffGroupSpec)) {
                foreach (int buffId in buffGroupSpec.BuffIds) {
                    BuffSpec buffSpec;
                    if (BuffSpecs.TryGetValue (buffId, out buffSpec)) {
                        buffSpecsToReturn.Add (buffSpec);
                    }
                }
            }
            return buffSpecsToReturn;
        }
    }
}
