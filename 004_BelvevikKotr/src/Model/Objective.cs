/*
 * Holds a mission's id, reward choice, reward id, numeric QID and character string, all fixed by
 * the constructor. Title, Description and Requirements are not stored text but lookup keys built
 * from Id on each read.
 */
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Represents a mission available to the player groups users missions
    /// together. Each mission has an reward attached.
    /// </summary>
    public class Objective
    {
        /// <summary>
        /// The first slot takes Id and the second takes the suffix. For example, Id "7" gives
        /// "objectives_7_title", "objectives_7_desc" and "objectives_7_req".
        /// </summary>
        private const string objective_str = "objectives_{0}_{1}";
        public Objective(string id, RewardChoice rewardChoice, string rewardId, int qid, string character)
        {
            Id = id;
            RewardChoice = rewardChoice;
            RewardId = rewardId;
            QID = qid;
            Character = character;
        }
        public string Id { get; protected set; }
        public string Title
        {
            get { return string.Format(objective_str, Id, "title"); }
        }
        public string Description
        {
            get { return string.Format(objective_str, Id, "desc"); }
        }
        public string Requirements
        {
            get { return string.Format(objective_str, Id, "req"); }
        }
        public RewardChoice RewardChoice { get; protected set; }
        public string RewardId { get; protected set; }
        public int QID { get; protected set; }
        public string Character { get; protected set; }
    }
}
