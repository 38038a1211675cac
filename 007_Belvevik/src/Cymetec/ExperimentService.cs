using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// Remote experiment variables and promo content (Leanplum's part of the platform). No
    /// experiments server is reachable from this build, so Init loads no remote values: the
    /// variables are the local defaults (none are configured) and are ready at once, and the
    /// tracking calls have no receiver.
    /// </summary>
    public class ExperimentService : MonoBehaviour
    {
        private readonly Dictionary<string, string> variables = new Dictionary<string, string>();
        private string titanToken;

        public event Action OnVariablesLoaded;
        public event Action OnContentDownloaded;
        public event Action OnPromoShown;

        public bool AreVariablesLoaded { get; private set; }

        public bool IsContentDownloaded { get; private set; }

        public void Init(CymetecPlatformConfig config, bool productionMode)
        {
            AreVariablesLoaded = true;
            IsContentDownloaded = true;
            if (OnVariablesLoaded != null)
            {
                OnVariablesLoaded();
            }
            if (OnContentDownloaded != null)
            {
                OnContentDownloaded();
            }
        }

        public void SetTitanToken(string token)
        {
            titanToken = token;
        }

        /// <summary>
        /// Null for a variable that has no value.
        /// </summary>
        public string GetVariableValue(string name)
        {
            string value;
            return variables.TryGetValue(name, out value) ? value : null;
        }

        public void TrackFteFlow(int step, bool fteComplete, bool skipped, int duration)
        {
        }

        public void TrackLogin(string loginType)
        {
        }

        public void TrackPayment(bool success, string error, int amountLocal, int amountUs, string localCurrencyName, string special, string specialId, string storeSku, string gameSku, string paymentId, string context)
        {
        }

        public void TrackLevelUp(string level)
        {
        }

        public void TrackRegistration(string email, string registrationType, string error, bool isNew)
        {
        }

        public void TrackAchievement(string achievementId, string name, string achievementSystem)
        {
        }

        public void TrackConnect(string connection, string firstName, string lastName, CymetecPlatformEnums.Gender gender, int birthYear, int birthMonth, int birthDay, string id, string email)
        {
        }

        public void SetProfileAge(int age)
        {
        }

        public void SetProfileGender(CymetecPlatformEnums.Gender gender)
        {
        }

        public void SetProfileUserId(string userId)
        {
        }
    }
}
