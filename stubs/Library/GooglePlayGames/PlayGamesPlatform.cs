// Stand-in for Google Play Games' PlayGamesPlatform (not the real library): Unity's social platform on top of the platform's IPlayGamesClient (here the DummyClient: never signed in).
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;

        private readonly IPlayGamesClient mClient;
        private readonly PlayGamesLocalUser mLocalUser;

        internal PlayGamesPlatform(IPlayGamesClient client)
        {
            mClient = client;
            mLocalUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient());
                }
                return sInstance;
            }
        }

        /// <summary>
        /// Makes Play Games the platform behind Unity's Social API.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return mLocalUser; }
        }

        public void Authenticate(ILocalUser unused, Action<bool> callback)
        {
            mClient.Authenticate(callback, false);
        }

        public bool IsAuthenticated()
        {
            return mClient.IsAuthenticated();
        }

        public bool DidUserCancelLastSigninAttempt()
        {
            return mClient.DidUserCancelLastSigninAttempt();
        }

        public void SignOut()
        {
            mClient.SignOut();
        }

        public AndroidJavaObject GetAPIClient()
        {
            return mClient.GetApiClient();
        }

        /// <summary>
        /// "0" until the player is signed in.
        /// </summary>
        public string GetUserId()
        {
            if (!IsAuthenticated())
            {
                OurUtils.Logger.e("GetUserId() can only be called after authentication.");
                return "0";
            }
            return mClient.GetUserId();
        }

        /// <summary>
        /// Empty until the player is signed in.
        /// </summary>
        public string GetUserDisplayName()
        {
            if (!IsAuthenticated())
            {
                OurUtils.Logger.e("GetUserDisplayName can only be called after authentication.");
                return string.Empty;
            }
            return mClient.GetUserDisplayName();
        }

        /// <summary>
        /// Only a completed achievement (progress of 100 or more) is recorded, by unlocking it;
        /// anything else, or any report while signed out, calls back false.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!IsAuthenticated() || progress < 100.0)
            {
                if (!IsAuthenticated())
                {
                    OurUtils.Logger.e("ReportProgress can only be called after authentication.");
                }
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }
            mClient.UnlockAchievement(achievementID, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!IsAuthenticated())
            {
                OurUtils.Logger.e("ReportScore can only be called after authentication.");
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }
            mClient.SubmitScore(board, score, callback);
        }

        public void ShowAchievementsUI()
        {
            if (!IsAuthenticated())
            {
                OurUtils.Logger.e("ShowAchievementsUI can only be called after authentication.");
                return;
            }
            mClient.ShowAchievementsUI();
        }

        public void ShowLeaderboardUI()
        {
            if (!IsAuthenticated())
            {
                OurUtils.Logger.e("ShowLeaderboardUI can only be called after authentication.");
                return;
            }
            mClient.ShowLeaderboardUI(null);
        }
    }

    /// <summary>
    /// The signed-in player as Unity's Social.localUser sees it.
    /// </summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform mPlatform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            mPlatform = platform;
        }

        public void Authenticate(Action<bool> callback)
        {
            mPlatform.Authenticate(this, callback);
        }

        public bool authenticated
        {
            get { return mPlatform.IsAuthenticated(); }
        }

        public string userName
        {
            get { return mPlatform.GetUserDisplayName(); }
        }

        public string id
        {
            get { return mPlatform.GetUserId(); }
        }
    }
}
