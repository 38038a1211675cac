/*
 * Checks a Resources snapshot against six required amounts once, in the constructor. Later changes
 * to the resources do not update the flags.
 */
namespace Belvevik.Kotr.Model
{
    public class ResourceQuery
    {
        public ResourceQuery(Resources res, int requiredSilver, int requiredOre, int requiredFood, int requiredStone, int requiredTimber, int requiredWorkers)
        {
            // Each flag is true when the amount is at least the requirement, so 100 silver against
            // 120 required gives false.
            HasSilver = res.Silver >= requiredSilver;
            HasOre = res.Ore >= requiredOre;
            HasFood = res.Food >= requiredFood;
            HasStone = res.Stone >= requiredStone;
            HasTimber = res.Timber >= requiredTimber;
            // Workers are checked against AvailableWorkers, not against the private Population.
            HasWorkers = res.AvailableWorkers >= requiredWorkers;
        }

        public bool HasSilver { get; protected set; }

        public bool HasOre { get; protected set; }

        public bool HasFood { get; protected set; }

        public bool HasStone { get; protected set; }

        public bool HasTimber { get; protected set; }

        public bool HasWorkers { get; protected set; }

        public bool RequirementsMet
        {
            get
            {
                return HasSilver &&
                       HasOre &&
                       HasFood &&
                       HasStone &&
                       HasTimber &&
                       HasWorkers;
            }
        }
    }
}
