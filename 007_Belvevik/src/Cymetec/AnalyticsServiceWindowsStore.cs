/*
 * Windows Store analytics service that keeps event batches only in memory and flushes every 10
 * seconds. It registers with a client-generated id persisted in PlayerPrefs, so the id stays the
 * same across launches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	public class AnalyticsServiceWindowsStore : AnalyticsService
	{
		public AnalyticsServiceWindowsStore()
			: base()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Assigned after base.Awake, so this is the period in effect once Awake finishes.
			flushPeriodSeconds = 10;
		}
		
		protected override void CreateBatchRepository()
		{
			// Until we can use local storage win10 runtime APIs in KotR
			// we use volatile store instead of Com.Cymetec.IOSimulator.FilesSystemBatchRepository
			batchRepository = new VolatileMemoryBatchRepository();
		}
		
		protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
		{
			string clientId = null;
			string prefsKey = "Cymetec.Analytics.Wsa.ClientGeneratedKey";
			if (PlayerPrefs.HasKey(prefsKey))
			{
				clientId = PlayerPrefs.GetString(prefsKey);
			}
			else
			{
				// Format "N" gives 32 hex digits without hyphens.
				clientId = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(prefsKey, clientId);
			}
			registrationProperties["sys.platform"] = "WINDOWS_STORE";
			registrationProperties["sys.client_generated_id"] = clientId;
			
			yield break;
		}

	}
	
}
