/*
 * Sends attribution events through one shared instance to the Adjust SDK, and sets the user id for
 * MobileAppTracking. Initialize must come first: it stores the config that every Track and Set
 * method reads its event token from, and it starts Adjust with the app token in the production
 * environment. Each public method turns its arguments into key and value pairs and passes them
 * through Send or NewEvent. NewEvent drops the event when its token is null or empty, so nothing
 * reaches Adjust before Initialize. The device token stored by SetTitanDeviceToken is attached to
 * each event created after that call.
 */
using System;
using System.Globalization;
using com.adjust.sdk;

namespace Cymetec
{
    /// <summary>
    /// Sends the platform's attribution events to Adjust, tagged with the Titan device token, and
    /// the user id to MobileAppTracking. Events whose token the config leaves empty are not sent.
    /// </summary>
    public class AttributionWrapper
    {
        /// <summary>
        /// Adjust app and event tokens and the MobileAppTracker ids, as read from the platform config.
        /// </summary>
        public class Config
        {
            public Config(string adjustAppToken, string adjustSetPropsToken, string adjustSetUserIdToken, string adjustGeneralRevenueToken,
                string adjustLoginToken, string adjustLevelUpToken, string matAdvertiserId, string matConversionKey)
            {
                AdjustAppToken = adjustAppToken;
                AdjustSetPropsToken = adjustSetPropsToken;
                AdjustSetUserIdToken = adjustSetUserIdToken;
                AdjustGeneralRevenueToken = adjustGeneralRevenueToken;
                AdjustLoginToken = adjustLoginToken;
                AdjustLevelUpToken = adjustLevelUpToken;
                MatAdvertiserId = matAdvertiserId;
                MatConversionKey = matConversionKey;
            }

            public string AdjustAppToken { get; private set; }
            public string AdjustSetPropsToken { get; private set; }
            public string AdjustSetUserIdToken { get; private set; }
            public string AdjustGeneralRevenueToken { get; private set; }
            public string AdjustLoginToken { get; private set; }
            public string AdjustLevelUpToken { get; private set; }
            public string MatAdvertiserId { get; private set; }
            public string MatConversionKey { get; private set; }
        }

        /// <summary>
        /// Created when the type is first used. Instance hands out this object, so every caller
        /// shares one config and device token.
        /// </summary>
        private static readonly AttributionWrapper instance = new AttributionWrapper();

        private Config config;
        private MATUserIdUtil matUserIdUtil;
        private string titanDeviceToken;

        public static AttributionWrapper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// With combinedUserIdDeviceToken, MobileAppTracking gets the user id and the Titan device
        /// token joined by MATUserIdUtil instead of the user id alone.
        /// </summary>
        public void Initialize(Config config, bool combinedUserIdDeviceToken)
        {
            this.config = config;
            // Decides where SetUserId sends the user id: to MATUserIdUtil when true, or straight
            // to MATSDK.MATBinding when false.
            matUserIdUtil = combinedUserIdDeviceToken ? new MATUserIdUtil() : null;
            Adjust.start(new AdjustConfig(config.AdjustAppToken, AdjustEnvironment.Production));
        }

        public void SetTitanDeviceToken(string token)
        {
            // NewEvent reads this as each event is built, so events created before this call carry
            // no device token.
            titanDeviceToken = token;
            if (matUserIdUtil != null)
            {
                matUserIdUtil.DeviceToken = token;
            }
        }

        public void SetUserId(string id)
        {
            if (matUserIdUtil != null)
            {
                matUserIdUtil.UserId = id;
            }
            else
            {
                MATSDK.MATBinding.SetUserId(id);
            }
            // Before Initialize, config is null, so the user id still reaches MobileAppTracking
            // but no Adjust event is sent.
            Send(config == null ? null : config.AdjustSetUserIdToken, "user_id", id);
        }

        public void SetUserName(string userName)
        {
            SetProperty("user_name", userName);
        }

        public void SetUserEmail(string email)
        {
            SetProperty("email", email);
        }

        public void SetAge(int age)
        {
            // Invariant culture keeps the digits free of locale formatting, so 25 becomes "25".
            SetProperty("age", age.ToString(CultureInfo.InvariantCulture));
        }

        public void SetGender(CymetecPlatformEnums.Gender gender)
        {
            // Sends the enum member's name in lower case.
            SetProperty("gender", gender.ToString().ToLowerInvariant());
        }

        public void SetFacebookId(string id)
        {
            SetProperty("facebook_id", id);
        }

        public void SetAppVersion(string version)
        {
            SetProperty("app_version", version);
        }

        public void TrackLogin(string loginType)
        {
            Send(config == null ? null : config.AdjustLoginToken, "login_type", loginType);
        }

        public void TrackLevelUp(string oldLevel, string newLevel)
        {
            Send(config == null ? null : config.AdjustLevelUpToken, "old_level", oldLevel, "new_level", newLevel);
        }

        /// <summary>
        /// amountLocal is in cents of the local currency.
        /// </summary>
        public void TrackIap(string special, string storeSku, int amountLocal, string localCurrencyName)
        {
            AdjustEvent evt = NewEvent(config == null ? null : config.AdjustGeneralRevenueToken, "special", special, "sku", storeSku);
            if (evt != null)
            {
                // Turns cents into whole units with floating division, so 499 becomes 4.99 in
                // localCurrencyName.
                evt.setRevenue(amountLocal / 100.0, localCurrencyName);
                Adjust.trackEvent(evt);
            }
        }

        public void TrackNewAccountCreated()
        {
            // These one-off markers go under the same properties token as SetProperty and differ
            // only in their key and value.
            SetProperty("new_account", "1");
        }

        public void TrackTutorialComplete()
        {
            SetProperty("tutorial_complete", "1");
        }

        public void TrackSentFacebookInvite()
        {
            SetProperty("invite_sent", "facebook");
        }

        public void TrackSentSmsInvite()
        {
            SetProperty("invite_sent", "sms");
        }

        public void TrackLocation(double lat, double lng, double alt)
        {
            // Six decimals for latitude and longitude and one for altitude, e.g. 59.9, 10.75, 12
            // gives "59.900000,10.750000,12.0". The invariant culture keeps '.' as the decimal
            // mark, so the commas separate only the three values.
            SetProperty("location", string.Format(CultureInfo.InvariantCulture, "{0:F6},{1:F6},{2:F1}", lat, lng, alt));
        }

        private void SetProperty(string name, string value)
        {
            Send(config == null ? null : config.AdjustSetPropsToken, name, value);
        }

        private void Send(string eventToken, params string[] keysAndValues)
        {
            AdjustEvent evt = NewEvent(eventToken, keysAndValues);
            if (evt != null)
            {
                Adjust.trackEvent(evt);
            }
        }

        private AdjustEvent NewEvent(string eventToken, params string[] keysAndValues)
        {
            // A config that leaves a token empty turns that event off. Callers check for null and
            // send nothing.
            if (string.IsNullOrEmpty(eventToken))
            {
                return null;
            }
            AdjustEvent evt = new AdjustEvent(eventToken);
            if (!string.IsNullOrEmpty(titanDeviceToken))
            {
                evt.addCallbackParameter("titan_device_token", titanDeviceToken);
            }
            // Reads the arguments as key and value pairs. With an odd count, the trailing key is
            // ignored, so three strings give one parameter.
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                // A null value drops only its own pair. The event is still sent with the rest.
                if (keysAndValues[i + 1] != null)
                {
                    evt.addCallbackParameter(keysAndValues[i], keysAndValues[i + 1]);
                }
            }
            return evt;
        }
    }
}
