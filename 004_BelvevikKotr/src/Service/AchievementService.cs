/*
 * Platform and environment enums, each numbered 0 and 1.
 */
using Belvevik.Server.System;

namespace Belvevik.Kotr.Service
{
    public enum AchievementPlatform
    {
        Android,
        Ios
    }

    public enum AchievementEnvironment
    {
        Dev,
        Live
    }
}
