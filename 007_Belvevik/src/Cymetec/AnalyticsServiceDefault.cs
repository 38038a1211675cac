using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Fallback variant. Batches live only in memory and are flushed every 10 seconds.
	/// </summary>
	public class AnalyticsServiceDefault : AnalyticsService
	{
		public AnalyticsServiceDefault()
			: base()
		{
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Set after base.Awake so this value replaces whatever the base assigns.
			flushPeriodSeconds = 10;
		}
		
		protected override void CreateBatchRepository()
		{
			// We don't have a reliable persistent data store for mobile
			// in Unity Editor, using volatile repository instead.
			// The best option would be to use a dedicated repository
			// backed by the OS-specific local store and to implement
			// that for each platform. Another option is to may be to
			// host our own locally-running daemon for the editor.
			batchRepository = new VolatileMemoryBatchRepository();
		}
		
		protected override IEnumerator PopulateRegistrationProperties(Dictionary<string, object> registrationProperties)
		{
			// We don't have any meaningful way currently to get
			// DeviceToken from default editor, so simulate it
			// and make it sticky for the duration of the game.
			string clientId = null;
			string prefsKey = "Cymetec.Analytics.Default.ClientGeneratedKey";
			// Generated once and kept in PlayerPrefs, so the id stays the same across launches
			// until prefs are cleared. Format "N" gives 32 hex digits with no hyphens.
			if (PlayerPrefs.HasKey(prefsKey))
			{
				clientId = PlayerPrefs.GetString(prefsKey);
			}
			else
			{
				clientId = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(prefsKey, clientId);
			}
			
			// The platform depends only on whether this is the editor, not on the host OS.
			if (Application.isEditor)
			{
				registrationProperties["sys.platform"] = "WINDOWS";
			}
			else
			{
				registrationProperties["sys.platform"] = "LINUX";
			}
			registrationProperties["sys.client_generated_id"] = clientId;
			
			yield break;
		}

	}
	
}
