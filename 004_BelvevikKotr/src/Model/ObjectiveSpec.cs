/*
 * Serializable wrapper around one AchievementSpec; only code in the same assembly can create it or
 * replace the spec.
 */
using System;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    [Serializable]
    public class ObjectiveSpec
    {
        internal ObjectiveSpec(AchievementSpec achievementSpec)
        {
            AchievementSpec = achievementSpec;
        }

        public AchievementSpec AchievementSpec { get; internal set; }
    }
}
