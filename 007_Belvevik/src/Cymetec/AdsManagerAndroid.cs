/*
 * Bridges the game's ad calls to an Android Java class through Unity's Java wrapper, and turns
 * comma-separated tracking messages from that side into typed events. Init must run first: it
 * creates the Java class handle and sets the loaded flag, and until then every load, show, user-id
 * and keyword call is silently skipped. TrackAd parses five fields, maps their numeric codes to
 * enums and forwards them to the platform singleton.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Cymetec
{
	public class AdsManagerAndroid : IAdsManager 
	{
		/// <summary>
		/// Stays null until Init, so every use of it is guarded by the loaded flag.
		/// </summary>
		AndroidJavaClass adsJavaClass = null;

		// prevents re-init'ing sdk
		bool isAdsSdkLoaded = false;

		public AdsManagerAndroid(GameObject host) : base()
		{
		}

		public void TrackAdController(string msg)
		{
		}
		/// <summary>
		/// Later calls do nothing, so the Java-side init runs once per instance.
		/// </summary>
		public void Init() {
			if (!isAdsSdkLoaded) {
                adsJavaClass = new AndroidJavaClass ("com.cymetec.unity.ads.UnityAdsManager");
                adsJavaClass.CallStatic("init");
				isAdsSdkLoaded = true;
			}
		}
		public bool IsIncentivizedAvailable {
			get 
			{ 
                // The short-circuit skips the Java call before Init and reports false.
                return isAdsSdkLoaded && adsJavaClass.CallStatic<bool>("isIncentivizedAvailable");
			}
		}
		public void LoadInterstitial() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("loadInterstitial");
			}
		}
		public void ShowInterstitial() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("showInterstitial");
			}
		}
		public void LoadIncentivized() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("loadIncentivized");
			}
		}
		public void ShowIncentivized() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("showIncentivized");
			}
		}
		public void LoadOfferWall() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("loadOfferWall");
			}
		}
		public void ShowOfferWall() {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("showOfferWall");
			}
		}
		public void SetUserId(string userId) {
			if (isAdsSdkLoaded) {
                adsJavaClass.CallStatic("putAdsUserId", userId);
			}
		}
		public void TrackAd(string msg)
		{
			if (!string.IsNullOrEmpty (msg)) {
				// expected = "event, cachedZone, placementOrZoneId, networkShown, adType"
				string[] args = msg.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (args.Length == 5)
				{
					AdEvent evt = ToAdEvent(args[0]);
					// Only the exact text "1" counts as cached; any other value gives false.
					bool cachedZone = args[1] == "1";
					string placementOrZoneId = args[2];
					string networkShown = args[3];
					AdType adType = ToAdType(args[4]);

					CymetecPlatform.Instance.TrackAd(evt, cachedZone, placementOrZoneId, networkShown, adType);

				} else {
					Debug.LogWarning("Malformed input for tracking from Android Ads SDK. Received [" + msg + "]");
				}

			} else {
				Debug.LogWarning("Empty input for tracking from Android Ads SDK.");
			}
		}

		/// <summary>
		/// Codes match as exact strings, so unlisted codes such as "6" or "11", or a code with
		/// surrounding spaces, fall through to Click.
		/// </summary>
		AdEvent ToAdEvent(string val)
		{
			AdEvent evt = AdEvent.Click;
			if (val == "1")
				evt = AdEvent.NetworkConfigured;
			else if (val == "2")
				evt = AdEvent.NetworkConfigureFailure;
			else if (val == "3")
				evt = AdEvent.LoadRequest;
			else if (val == "4")
				evt = AdEvent.Loaded;
			else if (val == "5")
				evt = AdEvent.LoadFailure;
			else if (val == "7")
				evt = AdEvent.ShowRequest;
			else if (val == "8")
				evt = AdEvent.ShowFailure;
			else if (val == "9")
				evt = AdEvent.Shown;
			else if (val == "10")
				evt = AdEvent.Click;
			else if (val == "12")
				evt = AdEvent.Dismissed;

			return evt;
		}
		AdType ToAdType(string val) {
			// Any unlisted code, for example "5", stays None.
			AdType type = AdType.None;
			if (val == "1")
				type = AdType.Banner;
			else if (val == "2")
				type = AdType.Interstitial;
			else if (val == "3") {
				type = AdType.Incentivized;
			} else if (val == "4") {
				type = AdType.OfferWall;
			}

			return type;
		}

		public void SetInterstitialKeywords (Dictionary<string, string> keywords)
		{
			if (!isAdsSdkLoaded) {
				return;
			}
			// Each pair goes to Java as its own call, in the dictionary's enumeration order.
			foreach (var kvp in keywords) {
                adsJavaClass.CallStatic("putAdsKeyword", kvp.Key, kvp.Value);
			}
		}

	}
}
