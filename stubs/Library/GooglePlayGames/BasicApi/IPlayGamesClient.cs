// Stand-in for Google Play Games' IPlayGamesClient (not the real library): the platform client that PlayGamesPlatform hands its calls to.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public interface IPlayGamesClient
    {
        /// <summary>
        /// Calls back with true once the player is signed in, false otherwise.
        /// </summary>
        void Authenticate(Action<bool> callback, bool silent);

        bool IsAuthenticated();

        bool DidUserCancelLastSigninAttempt();

        void SignOut();

        string GetUserId();

        string GetUserDisplayName();

        /// <summary>
        /// The Java GoogleApiClient of the signed-in player, or null.
        /// </summary>
        AndroidJavaObject GetApiClient();

        void UnlockAchievement(string achievementId, Action<bool> callback);

        void SubmitScore(string leaderboardId, long score, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI(string leaderboardId);
    }
}
