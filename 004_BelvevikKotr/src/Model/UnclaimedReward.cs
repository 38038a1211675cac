using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// A reward waiting to be claimed, with the choices the player can pick from keyed by choice
    /// id.
    /// </summary>
    [Serializable]
    public class UnclaimedReward
    {
        public UnclaimedReward(string uuid, Dictionary<string, RewardChoice> choices)
        {
            UUID = uuid;
            Choices = choices;
        }

        public string UUID { get; private set; }

        public Dictionary<string, RewardChoice> Choices { get; private set; }
    }
}
