// Stand-in for Google Play Games' DummyClient (not the real library): the client of platforms without Play Games; nobody is ever signed in.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback, bool silent)
        {
            OurUtils.Logger.d("Received method call on DummyClient - using stub implementation.");
            if (callback != null)
            {
                callback(false);
            }
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public bool DidUserCancelLastSigninAttempt()
        {
            return false;
        }

        public void SignOut()
        {
        }

        public string GetUserId()
        {
            return null;
        }

        public string GetUserDisplayName()
        {
            return null;
        }

        public AndroidJavaObject GetApiClient()
        {
            return null;
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
        }
    }
}
