using System;
using System.Text;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Holds the service keys for the platform layer; loaded as a bundled asset or filled from a
	/// base64 JSON app key via Init.
	/// </summary>
	[Serializable]
	public class CymetecPlatformConfig: ScriptableObject
	{
		[SerializeField]
		private bool _productonMode = true;

		[SerializeField]
		private string _appKey;

		[SerializeField]
		private string _titanKey;

		[SerializeField]
		private string _titanUrl;

		[SerializeField]
		private string _airshipDevKey;

		[SerializeField]
		private string _airshipDevSecret;

		[SerializeField]
		private string _airshipProdKey;

		[SerializeField]
		private string _airshipProdSecret;

		[SerializeField]
		private string _facebookId;

		[SerializeField]
		private string _nanigansId;

		[SerializeField]
		private string _airshipGcmSenderId;

		[SerializeField]
		private string _adjustAppTokeniOS;

		[SerializeField]
		private string _adjustAppTokenAndroid;

		[SerializeField]
		private string _adjustSetPropsTokeniOS;

		[SerializeField]
		private string _adjustSetUserIdTokeniOS;

		[SerializeField]
		private string _adjustGeneralRevenueTokeniOS;

		[SerializeField]
		private string _adjustLoginTokeniOS;

		[SerializeField]
		private string _adjustLevelUpTokeniOS;

		[SerializeField]
		private string _adjustSetPropsTokenAndroid;

		[SerializeField]
		private string _adjustSetUserIdTokenAndroid;

		[SerializeField]
		private string _adjustGeneralRevenueTokenAndroid;

		[SerializeField]
		private string _adjustLoginTokenAndroid;

		[SerializeField]
		private string _adjustLevelUpTokenAndroid;

		[SerializeField]
		private string _matAdvertiserId;

		[SerializeField]
		private string _matConversionKey;

		[SerializeField]
		private string _helpshiftApiKey;

		[SerializeField]
		private string _helpshiftDomain;

		[SerializeField]
		private string _helpshiftAppId;

		[SerializeField]
		private string _helpshiftiOSAppId;

		[SerializeField]
		private string _helpshiftAndroidAppId;

		[SerializeField]
		private string _leanplumAppId;

		[SerializeField]
		private string _leanplumDevKey;

		[SerializeField]
		private string _leanplumProdKey;

		[SerializeField]
		private string _leanplumGcmSenderId;

		[SerializeField]
		private string _hockeyAppIdiOS;

		[SerializeField]
		private string _hockeyAppIdAndroid;

		[SerializeField]
		private string _hockeyAppIdWindowsPhone;

		[SerializeField]
		private string _hockeyAppIdOther;

		[SerializeField]
		public string nonMobileBundleId;

		[SerializeField]
		public bool combinedMATUserIdDeviceToken;

		/// <summary>
		/// Decodes the app key as base64, then UTF-8 JSON, and copies each named field. Any failure
		/// in decoding or parsing is caught and only logged, so fields already copied before the
		/// failure keep their new values while the rest keep their old ones.
		/// </summary>
		public void Init(string appConfigKey)
		{
			try {
				byte[] data = Convert.FromBase64String(appConfigKey);
				string configJson = Encoding.UTF8.GetString(data, 0, data.Length);
				var config = BraroBex.JSON.Parse(configJson);
				_titanKey = config["TitanKey"];
				_titanUrl = config["TitanUrl"];
				_airshipDevKey = config["AirshipDevKey"];
				_airshipDevSecret = config["AirshipDevSecret"];
				_airshipProdKey = config["AirshipProdKey"];
				_airshipProdSecret = config["AirshipProdSecret"];
				_airshipGcmSenderId = config["AirshipGcmSenderId"];
				_facebookId = config["FacebookId"];
				_nanigansId = config["NanigansId"];

				_adjustAppTokenAndroid = config["AdjustAndroidAppToken"];
				_adjustSetPropsTokenAndroid = config["AdjustAndroidSetPropsToken"];
				_adjustSetUserIdTokenAndroid = config["AdjustAndroidSetUserIdToken"];
				_adjustGeneralRevenueTokenAndroid = config["AdjustAndroidGeneralRevenueToken"];
				_adjustLoginTokenAndroid = config["AdjustAndroidLoginToken"];
				_adjustLevelUpTokenAndroid = config["AdjustAndroidLevelUpToken"];

				_adjustAppTokeniOS = config["AdjustIosAppToken"];
				_adjustSetPropsTokeniOS = config["AdjustIosSetPropsToken"];
				_adjustSetUserIdTokeniOS = config["AdjustIosSetUserIdToken"];
				_adjustGeneralRevenueTokeniOS = config["AdjustIosGeneralRevenueToken"];
				_adjustLoginTokeniOS = config["AdjustIosLoginToken"];
				_adjustLevelUpTokeniOS = config["AdjustIosLevelUpToken"];

				_matAdvertiserId = config["MatAdvertiserId"];
				_matConversionKey = config["MatConversionKey"];

				_helpshiftApiKey = config["HelpshiftApiKey"];
				_helpshiftDomain = config["HelpshiftDomain"];
				_helpshiftAppId = config["HelpshiftAppId"];
				_helpshiftiOSAppId = config["HelpshiftiOSAppId"];
				_helpshiftAndroidAppId = config["HelpshiftAndroidAppId"];

				_leanplumAppId = config["LeanplumAppId"];
				_leanplumDevKey = config["LeanplumDevKey"];
				_leanplumProdKey = config["LeanplumProdKey"];
				_leanplumGcmSenderId = config ["LeanplumGcmSenderId"];

                _hockeyAppIdiOS            = config["HockeyAppIdiOS"];
                _hockeyAppIdAndroid        = config["HockeyAppIdAndroid"];
				_hockeyAppIdWindowsPhone   = config["HockeyAppIdWindowsPhone"];
				_hockeyAppIdOther          = config["HockeyAppIdOther"];

				// Stored last, so AppKey only changes when every step above succeeded.
				_appKey = appConfigKey;
			} catch {
				SPLogger.LogError ("Failed to parse the app key - please check that you've entered a valid app key into the Cymetec Configuration Window");
			}
		}

		public bool ProductionMode{
			get { return _productonMode; }
		}
		public string AppKey {
			get { return _appKey; }
		}
		public string TitanKey {
			get { return _titanKey; }
		}
		public string TitanUrl {
			get { return _titanUrl; }
		}
		public string AirshipDevKey {
			get { return _airshipDevKey; }
		}

		public string AirshipDevSecret {
			get { return _airshipDevSecret; }
		}

		public string AirshipProdKey {
			get { return _airshipProdKey; }
		}

		public string AirshipProdSecret {
			get { return _airshipProdSecret; }
		}

		public string NanigansId {
			get { return _nanigansId; }
		}

		public string FacebookId {
			get { return _facebookId; }
		}

		public string HelpshiftApiKey {
			get { return _helpshiftApiKey; }
		}

		public string HelpshiftDomain {
			get { return _helpshiftDomain; }
		}

		public string HelpshiftAppId {
			get { return _helpshiftAppId; }
		}

		public string HelpshiftiOSAppId {
			get { return _helpshiftiOSAppId; }
		}

		public string HelpshiftAndroidAppId {
			get { return _helpshiftAndroidAppId; }
		}

		public string LeanplumAppId {
			get { return _leanplumAppId; }
		}

		public string LeanplumDevKey {
			get { return _leanplumDevKey; }
		}

		public string LeanplumProdKey {
			get { return _leanplumProdKey; }
		}

		public string LeanplumGcmSenderId {
			get { return _leanplumGcmSenderId; }
		}

		public string HockeyAppIdiOS {
			get { return _hockeyAppIdiOS; }
		}

		public string HockeyAppIdAndroid {
			get { return _hockeyAppIdAndroid; }
		}

		public string HockeyAppIdWindowsPhone {
			get { return _hockeyAppIdWindowsPhone; }
		}

		public string HockeyAppIdOther {
			get { return _hockeyAppIdOther; }
		}

		public string AirshipGsmSenderId {
			get { return _airshipGcmSenderId; }
		}

		/// <summary>
		/// Built fresh on each read and carries the Adjust tokens for the build platform (iOS
		/// tokens on iOS builds, Android tokens otherwise) plus the two MAT values.
		/// </summary>
		public AttributionWrapper.Config AttributionConfig {
			get {
				bool ios = false;
#if UNITY_IOS || UNITY_IPHONE
				ios = true;
#endif
				return new AttributionWrapper.Config (
					ios ? _adjustAppTokeniOS : _adjustAppTokenAndroid,
					ios ? _adjustSetPropsTokeniOS : _adjustSetPropsTokenAndroid,
					ios ? _adjustSetUserIdTokeniOS : _adjustSetUserIdTokenAndroid,
					ios ? _adjustGeneralRevenueTokeniOS : _adjustGeneralRevenueTokenAndroid,
					ios ? _adjustLoginTokeniOS : _adjustLoginTokenAndroid,
					ios ? _adjustLevelUpTokeniOS : _adjustLevelUpTokenAndroid,
					_matAdvertiserId,
					_matConversionKey);
			}
		}

		/// <summary>
		/// Requires the Titan key, the app, set-props and set-user-id Adjust tokens for both
		/// platforms, and both MAT values. Revenue, login and level-up tokens are not checked.
		/// Reading this property logs the whole config on failure.
		/// </summary>
		public bool IsValid {
			get {
				if (string.IsNullOrEmpty(_titanKey) ||
					string.IsNullOrEmpty(_adjustAppTokeniOS) || string.IsNullOrEmpty(_adjustSetPropsTokeniOS) ||
					string.IsNullOrEmpty(_adjustSetUserIdTokeniOS) || string.IsNullOrEmpty(_adjustAppTokenAndroid) ||
					string.IsNullOrEmpty(_adjustSetPropsTokenAndroid) || string.IsNullOrEmpty(_adjustSetUserIdTokenAndroid) ||
					string.IsNullOrEmpty(_matAdvertiserId) || string.IsNullOrEmpty(_matConversionKey)) {
					// Goes through ToString, so the two Airship secrets appear masked and the
					// other keys appear as stored.
					SPLogger.LogError ("CymetecConfig invalid:" + this);
					return false;
				}
				return true;
			}
		}

		public void SetProductionMode (bool prodMode)
		{
			_productonMode = prodMode;
		}

		/// <summary>
		/// Null or empty is passed through unchanged so a missing secret still shows as missing;
		/// any other value becomes four asterisks.
		/// </summary>
		private static string MaskSecret (string secret)
		{
			return string.IsNullOrEmpty (secret) ? secret : "****";
		}

		/// <summary>
		/// Placeholders run from 0 to 20 and must stay in step with the argument list below. Only
		/// the two Airship secrets are masked.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("CymetecPlatformConfig:\n" +
				"ProductionMode={0}\n" +
				"TitanKey={1}\n" +
				"AirshipDevKey={2}\n" +
				"AirshipDevSecret={3}\n" +
				"AirshipProdKey={4}\n" +
				"AirshipProdSecret={5}\n" +
				"AirshipGsmSenderId={6}\n" +
				"NanigansId={7}\n" +
				"FacebookId={8}\n" +
				"_adjustAppTokeniOS={9}\n" +
				"_adjustSetPropsTokeniOS={10}\n" +
				"_adjustSetUserIdTokeniOS={11}\n" +
				"_adjustGeneralRevenueTokeniOS={12}\n" +
				"_adjustLoginTokeniOS={13}\n" +
				"_adjustLevelUpTokeniOS={14}\n" +
				"_adjustAppTokenAndroid={15}\n" +
				"_adjustSetPropsTokenAndroid={16}\n" +
				"_adjustSetUserIdTokenAndroid={17}\n" +
				"_adjustGeneralRevenueTokenAndroid={18}\n" +
				"_adjustLoginTokenAndroid={19}\n" +
				"_adjustLevelUpTokenAndroid={20}",
				ProductionMode,
				TitanKey,
				AirshipDevKey,
				MaskSecret (AirshipDevSecret),
				AirshipProdKey,
				MaskSecret (AirshipProdSecret),
				AirshipGsmSenderId,
				NanigansId,
				FacebookId,
				_adjustAppTokeniOS,
				_adjustSetPropsTokeniOS,
				_adjustSetUserIdTokeniOS,
				_adjustGeneralRevenueTokeniOS,
				_adjustLoginTokeniOS,
				_adjustLevelUpTokeniOS,
				_adjustAppTokenAndroid,
				_adjustSetPropsTokenAndroid,
				_adjustSetUserIdTokenAndroid,
				_adjustGeneralRevenueTokenAndroid,
				_adjustLoginTokenAndroid,
				_adjustLevelUpTokenAndroid);
		}

		public static CymetecPlatformConfig LoadFromResources()
		{
			// Needs an asset named CymetecPlatformConfig under a Resources folder; returns null
			// when none is found.
			return Resources.Load<CymetecPlatformConfig> ("CymetecPlatformConfig");
		}
	}
}
