/*
 * Resource amounts seen by scouting, covering the five stockpile types without workers. Only this
 * assembly creates and fills it.
 */
namespace Belvevik.Kotr.Model
{
    public class ScoutedResources
    {
        internal ScoutedResources()
        {
        }

        public int Food { get; internal set; }

        public int Stone { get; internal set; }

        public int Timber { get; internal set; }

        public int Ore { get; internal set; }

        public int Silver { get; internal set; }
    }
}
