/*
 * Android analytics service that stores event batches in an Android-specific repository and sends
 * device identifiers as device properties only when they differ from the last value saved in
 * PlayerPrefs. Registration runs as a coroutine. It asks the Java side for the Google Play
 * advertising id, then polls each frame until HandleGooglePlayAdIdReceived stores it in
 * googlePlayAdId or ten seconds pass.
 */
using System.Collections;
using System.Collections.Generic;
using Cymetec;
using UnityEngine;

namespace Cymetec
{
	public class AnalyticsServiceAndroid : AnalyticsService
	{
		/// <summary>
		/// Null means no answer yet. It is never reset, so once an id arrives a later registration
		/// skips the wait.
		/// </summary>
		string googlePlayAdId = null;

		public AnalyticsServiceAndroid()
			: base()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void CreateBatchRepository()
		{
			batchRepository = new AndroidEventBatchRepository();
		}
		
		protected override void TrackStandardProperties()
		{
			base.TrackStandardProperties();
			
			// Fetch device properties that could have changed
			string imei = NativeInfo.GetIMEI(false);
			// PlayerPrefs.GetString returns an empty string for a missing key, so on first run any
			// non-empty identifier counts as changed and is sent once. The same compare-then-store
			// pattern repeats for each identifier below.
			if (imei != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.imei"))
			{
				SetDeviceProperty("sys.imei", imei);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.imei", imei);
			}
			
			string serial = NativeInfo.GetSerialNumber(false);
			if (serial != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.serial"))
			{
				SetDeviceProperty("sys.serial", serial);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.serial", serial);
			}
			
			string androidId = NativeInfo.GetAndroidID(false);
			if (androidId != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.android_id"))
			{
				SetDeviceProperty("sys.android_id", androidId);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.android_id", androidId);
			}
			
			string macAddress = NativeInfo.GetMacAddress(false);
			if (macAddress != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.mac_address"))
			{
				SetDeviceProperty("sys.mac_address", macAddress);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.mac_address", macAddress);
			}
			
			string appBuildNumber = NativeInfo.GetAppBuildNumber(false);
			if (appBuildNumber != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.android_version_code"))
			{
				SetDeviceProperty("sys.android_version_code", appBuildNumber);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.android_version_code", appBuildNumber);
			}
		}
		
		protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
		{

			registrationProperties["sys.imei"] = NativeInfo.GetIMEI(false);
			registrationProperties["sys.serial"] = NativeInfo.GetSerialNumber(false);
			registrationProperties["sys.android_id"] = NativeInfo.GetAndroidID(false);
			registrationProperties["sys.mac_address"] = NativeInfo.GetMacAddress(false);
			registrationProperties["sys.store"] = "Google";

			// Request Google Play Ad Id notification from Java
			using (AndroidJavaClass cls = new AndroidJavaClass ("com.cymetec.unity.UnitySupport")) {
				// The reply is not returned here; it arrives later through
				// HandleGooglePlayAdIdReceived, which the loop below waits on.
				cls.CallStatic("sendGooglePlayAdIdToUnity");
			}

			// Wait with a timeout for the Google Play Ad id to resolve (we may not get back an answer so don't hang)
			float startTime = Time.time;
			// The loop checks once per frame. The timeout is tested after each yield, so the wait
			// ends on the first frame more than 10 seconds of Time.time after the request.
			while (googlePlayAdId == null) 
			{
				yield return null;
				
				// Timeout after 10 seconds--we don't have a lot of time during init to worth waiting any longer
				if (Time.time - startTime > 10) 
				{
					UnityEngine.Debug.LogWarning("Timeout waiting for Google Play Ad Id");
					break;
				}
			}

			// An empty id or the literal "none" counts as no id, and the key is then left out
			// rather than sent empty.
			if (googlePlayAdId != null && googlePlayAdId.Length > 0 && googlePlayAdId != "none") {
				registrationProperties["sys.google_advertising_id"] = googlePlayAdId;
			}
			
			registrationProperties["sys.platform"] = "android";
			
			yield break;
		}

		public void HandleGooglePlayAdIdReceived(string adId)
		{
			this.googlePlayAdId = adId;
		}
	}
	
}
