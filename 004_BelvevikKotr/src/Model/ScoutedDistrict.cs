/*
 * Groups the resources, commander and wall level that a scouting report shows for one district.
 */
namespace Belvevik.Kotr.Model
{
    public class ScoutedDistrict
    {
        public ScoutedDistrict()
        {
        }

        public ScoutedResources Resources { get; internal set; }

        public ScoutedCommander Commander { get; internal set; }

        public int WallLevel { get; internal set; }
    }
}
