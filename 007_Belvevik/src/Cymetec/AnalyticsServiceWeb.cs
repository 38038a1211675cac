using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Browser variant, with in-memory batches and a 10 second flush.
	/// </summary>
	public class AnalyticsServiceWeb : AnalyticsService
	{
		public AnalyticsServiceWeb()
			: base()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Overrides the base flush period and must stay after base.Awake.
			flushPeriodSeconds = 10;
		}
		
		protected override void CreateBatchRepository()
		{
			// Web plugin is using serialized PlayerPrefs and they are limited
			// in size to 1MB. Use in memory backing, so we don't blow up the
			// thing browser does.
			batchRepository = new VolatileMemoryBatchRepository();
		}
		
		protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
		{
			// Make this sticky for the duration of the game.
			string clientId = null;
			// This key differs from the Default and Wsa keys, so the variants never read each
			// other's id.
			string prefsKey = "Cymetec.Analytics.Web.ClientGeneratedKey";
			if (PlayerPrefs.HasKey(prefsKey))
			{
				clientId = PlayerPrefs.GetString(prefsKey);
			}
			else
			{
				clientId = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(prefsKey, clientId);
			}
			
			// Sent alongside a client id generated on first run, since no device identifier is
			// collected.
			registrationProperties["sys.platform"] = "web";

			registrationProperties["sys.client_generated_id"] = clientId;
			
			yield break;
		}
	}
	
}
