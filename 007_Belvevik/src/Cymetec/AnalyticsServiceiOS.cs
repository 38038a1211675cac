/*
 * iOS analytics service that uses an iOS-specific batch repository. It resends the advertising and
 * vendor ids as device properties only when they differ from the value saved in PlayerPrefs. It
 * also adds both ids to the registration properties, together with platform and store tags.
 */
using System.Collections;
using System.Collections.Generic;
using Cymetec;
using UnityEngine;

namespace Cymetec
{
	public class AnalyticsServiceiOS : AnalyticsService
	{
		public AnalyticsServiceiOS()
			: base()
		{
		}
		
		protected override void CreateBatchRepository()
		{
			batchRepository = new iOSEventBatchRepository();
		}
		
		protected override void TrackStandardProperties()
		{
			base.TrackStandardProperties();
			
			// Fetch device properties that could have changed
			string adId = NativeInfo.GetAdId(false);
			// A missing key reads as an empty string, so the first run sends any non-empty id once
			// and later runs stay quiet until it changes.
			if (adId != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.advertising_id"))
			{
				SetDeviceProperty("sys.advertising_id", adId);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.advertising_id", adId);
			}
			
			string vendorId = NativeInfo.GetIdForVendor(false);
			if (vendorId != PlayerPrefs.GetString("Cymetec.Analytics." + "sys.vendor_id"))
			{
				SetDeviceProperty("sys.vendor_id", vendorId);
				PlayerPrefs.SetString("Cymetec.Analytics." + "sys.vendor_id", vendorId);
			}
		}
		
		protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
		{
			registrationProperties["sys.advertising_id"] = NativeInfo.GetAdId(false);
			registrationProperties["sys.vendor_id"] = NativeInfo.GetIdForVendor(false);

			registrationProperties["sys.platform"] = "ios";
			registrationProperties["sys.store"] = "Apple";

			yield break;
		}
	}
	
}
