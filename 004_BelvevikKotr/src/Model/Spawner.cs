using System.Collections;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// A district that trains units (the KEEP); it has no state beyond a plain district's.
    /// </summary>
    public class Spawner : District
    {
        public Spawner(string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades,
                       int numWorkers, int workerCap, int workerEfficiency)
            : base(specId, completedUpgrades, damagedUpgrades, numWorkers, workerCap, workerEfficiency, District.SPAWNER)
        {
        }
    }
}
