/*
 * Holds one worker's hire spec as read-only values: the internal constructor sets the id, name,
 * description, every cost and the build points once, and no member of the type changes them
 * afterwards.
 */
using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// What one worker costs to hire and how many build points that takes.
    /// </summary>
    [Serializable]
    public class WorkerSpec
    {
        /// <summary>
        /// The costs are taken as food, build points, silver, ore, timber; positional callers must
        /// follow this order, not the order of the properties.
        /// </summary>
        internal WorkerSpec(string id, string name, string description, int foodCost, int buildPoints, int silverCost, int oreCost, int timberCost)
        {
            Id = id;
            Name = name;
            Description = description;
            FoodCost = foodCost;
            BuildPoints = buildPoints;
            SilverCost = silverCost;
            OreCost = oreCost;
            TimberCost = timberCost;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int FoodCost { get; private set; }

        public int BuildPoints { get; private set; }

        public int SilverCost { get; private set; }

        public int OreCost { get; private set; }

        public int TimberCost { get; private set; }
    }
}
