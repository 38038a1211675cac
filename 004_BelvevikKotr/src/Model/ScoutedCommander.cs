/*
 * What scouting revealed about a commander. Only this assembly creates and fills it, and the kill
 * streak is readable only inside the class.
 */
namespace Belvevik.Kotr.Model
{
    public class ScoutedCommander
    {
        internal ScoutedCommander()
        {}

        public int Id { get; internal set; }

        public int Level { get; internal set; }

        public int ArmySize { get; internal set; }

        public ArmyBreakdown ArmyBreakdown { get; internal set; }

        public bool IsHealing { get; internal set; }

        internal int CurrentKillStreak { private get; set; }
    }
}
