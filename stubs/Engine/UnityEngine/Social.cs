// Stand-in for the Unity engine's Social API (not the real engine): the default platform's local user is not signed in and Authenticate reports false.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Imitates Unity's Social API. Social.Active defaults to a Local platform whose user has an
    /// empty name and id and is never authenticated. Its Authenticate, ReportProgress and
    /// ReportScore calls pass false to any callback given, and the show-UI calls do nothing.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    // The platform Social uses until another is made Active: nobody is ever signed in.
    public class Local : ISocialPlatform
    {
        readonly LocalUser _user;

        public Local() { _user = new LocalUser(this); }

        public ILocalUser localUser { get { return _user; } }

        public void Authenticate(ILocalUser user, Action<bool> callback) { if (callback != null) callback(false); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }

        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }

        public void ShowAchievementsUI() { }

        public void ShowLeaderboardUI() { }

        sealed class LocalUser : ILocalUser
        {
            readonly Local _platform;

            public LocalUser(Local platform) { _platform = platform; }

            public string userName { get { return ""; } }

            public string id { get { return ""; } }

            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback) { _platform.Authenticate(this, callback); }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_active;

        public static ISocialPlatform Active
        {
            get { return s_active ?? (s_active = new Local()); }
            set { s_active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
