/*
 * Sends metrics events and hardware stats to the accounts server as HTTP POSTs. Each POST runs as
 * a coroutine on the MonoBehaviour given to the constructor. SendFunnelEvent adds per-step
 * first-or-repeat tracking on top of SendMetricsEvent, and it sends only while the
 * first-time-experience flag in PlayerPrefs is still unset. The manager also subscribes to the
 * static Metrics request event and stores each reported request in a list of capacity 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using Screen = UnityEngine.Screen;

namespace Belvevik.Kotr.Services
{
	// ===============================================================================
	/// Metrics Manager sends metrics events and hardware stats to the accounts server
	public class MetricsManager
	{	
		/// <summary>
		/// The coroutineStarter must stay alive while requests run, because every POST is started
		/// on it. accountsURL is the base that the endpoint paths are added to.
		/// </summary>
		public MetricsManager(MonoBehaviour coroutineStarter, string accountsURL)
		{
			_coroutineStarter = coroutineStarter;
			_accountsURL = accountsURL;

			Metrics.OnAddRequestEvent += HandleOnAddRequestEvent;
		}
	
		~MetricsManager()
		{
			Metrics.OnAddRequestEvent -= HandleOnAddRequestEvent;
		}
		
		public void SendCounterMetricsEvent(string eventType)
		{
		}

		
		public void SendMetricsEvent(string eventType, params object[] args)
		{
			// Milliseconds since startup, rounded. For example, 12.3456 s becomes 12346. It is
			// sent as a string in the "value" field.
			long now		= Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f);
			JsonNode root	= new JsonNode();
			JsonNode data	= new JsonNode(JsonNode.Type.ARRAY);
			JsonNode node	= new JsonNode();
	
			node.AddField("name", eventType);
			node.AddField("key", "time");
			node.AddField("value", now.ToString());
			data.Add(node);
			
			// The body has the shape
			// {"instance_id":1,"data":[{"name":eventType,"key":"time","value":ms}]}. The args
			// parameter is not read.
			root.AddField("instance_id", 1);
			root.AddField("data", data);
			
			var encodedStr		= root.ToString();
			var encoding = new System.Text.UTF8Encoding();
			Hashtable headers	= new Hashtable();
			
			headers.Add("Content-Type", "application/json; charset=utf-8");
			// The POST is fire-and-forget. PostEvent only waits for completion, and the response
			// is not examined.
			_coroutineStarter.StartCoroutine(PostEvent(_accountsURL + "/v1/events", encoding.GetBytes(encodedStr), headers));
		}
		
		
		/// <summary>
		/// Posts device, graphics, screen and locale details as a form body to the hardware
		/// endpoint for masterID. The JSON goes in the content field, alongside session_id.
		/// </summary>
		public void SendHardwareStats(string masterID, string masterSessionID)
		{
			JsonNode node	= new JsonNode();
			node.AddField("deviceModel", SystemInfo.deviceModel);
			node.AddField("deviceName", Utilities.RemoveSpecialCharacters(SystemInfo.deviceName));
			node.AddField("deviceType", SystemInfo.deviceType.ToString());
			node.AddField("OS", SystemInfo.operatingSystem);
			node.AddField("unityUID", SystemInfo.deviceUniqueIdentifier);
		
			node.AddField("procType", SystemInfo.processorType);
			node.AddField("procCount", SystemInfo.processorCount.ToString());
			
			node.AddField("sysMemSize", SystemInfo.systemMemorySize.ToString());
			node.AddField("gfxMemSize", SystemInfo.graphicsMemorySize.ToString());
			node.AddField("gfxFillrate", SystemInfo.graphicsPixelFillrate.ToString());
			node.AddField("gfxMaxTexSize", SystemInfo.maxTextureSize.ToString());
			node.AddField("gfxNpotSupp", SystemInfo.npotSupport.ToString());
			node.AddField("gfxShaderLvl", SystemInfo.graphicsShaderLevel.ToString());
			node.AddField("gfxVendorName", SystemInfo.graphicsDeviceVendor);
			node.AddField("gfxVendorID", SystemInfo.graphicsDeviceVendorID.ToString());
			node.AddField("gfxDeviceID", SystemInfo.graphicsDeviceID.ToString());
			node.AddField("gfxDeviceName", SystemInfo.graphicsDeviceName);
			node.AddField("gfxDeviceVersion", SystemInfo.graphicsDeviceVersion);
			node.AddField("gfxSuppRTT", SystemInfo.supportsRenderTextures.ToString());
			node.AddField("gfxSuppImgFX", SystemInfo.supportsImageEffects.ToString());
			node.AddField("gfxSuppStencil", SystemInfo.supportsStencil.ToString());
			
			node.AddField("suppLocServ", SystemInfo.supportsLocationService.ToString());

			node.AddField("locale", Application.systemLanguage.ToString());
			
			node.AddField("screenWidth", Screen.currentResolution.width.ToString());
			node.AddField("screenHeight", Screen.currentResolution.height.ToString());
			node.AddField("screenDPI", Screen.dpi.ToString());

			// userLanguage is added only when a Localization instance exists, so early calls send
			// the stats without it.
			if(Localization.instance != null)
			{	
				node.AddField("userLanguage", Localization.instance.GetCurrentLanguage());
			}
			
			string postData		= "session_id=" + masterSessionID + "&content=" + node.print();
			// EscapeUriString leaves '&' and '=' as they are, so session_id and content stay
			// separate form fields while spaces and other characters in the JSON are
			// percent-encoded.
			postData			= Uri.EscapeUriString(postData);
			
			Hashtable headers	= new Hashtable();
			headers.Add("Content-Type", "application/x-www-form-urlencoded");

			var encoding = new System.Text.UTF8Encoding();
			_coroutineStarter.StartCoroutine(PostEvent(_accountsURL + "/v1/accounts/" + masterID + "/hardware", encoding.GetBytes(postData), headers));
		}

		/// <summary>
		/// Sends nothing once SetFTEComplete has run. The first send of a step records
		/// "&lt;step&gt;_sent" in UserPrefs, and any later send of that step is renamed with
		/// "_repeated". For example, funnelName "tutorial" and step "start" give
		/// "funnel.tutorial.start.&lt;deviceType&gt;.&lt;platform&gt;.&lt;device id&gt;", then
		/// "start_repeated" on the next call.
		/// </summary>
		public void SendFunnelEvent(string funnelName, string funnelStep)
		{
			if(IsFTE() == false)
			{
				return;
			}

			// The step flag lives in UserPrefs, while the FTE flag lives in PlayerPrefs. Clearing
			// one store does not reset the other.
			var userPref = UserPrefs.GetInt(funnelStep + "_sent", UNSENT, false);
			if(userPref == UNSENT) // hasnt sent this step
			{
				UserPrefs.SetInt(funnelStep + "_sent", 1, false);
			}
			else
			{
				funnelStep += "_repeated";
			}
			var eventStr = Uri.EscapeUriString(string.Format ("funnel.{0}.{1}.{2}.{3}.{4}", 
				                               	funnelName, 
				                               	funnelStep, 
				                               	SystemInfo.deviceType.ToString(),
				                               	Application.platform.ToString(),
			                               		SystemInfo.deviceUniqueIdentifier));

			SendMetricsEvent(eventStr);
		}

		/// <summary>
		/// True while the fte_metrics_sent PlayerPrefs key is missing or holds -1.
		/// </summary>
		public bool IsFTE()
		{
			if(PlayerPrefs.GetInt(PREF_FTE_METRICS_SENT, UNSENT) == UNSENT )
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Writes 1, which makes IsFTE false from then on and stops all funnel events.
		/// </summary>
		public void SetFTEComplete()
		{
			PlayerPrefs.SetInt(PREF_FTE_METRICS_SENT, 1);
		}
		
		
		// =============================================================================
		//  "end of" public methods
		// =============================================================================
		
		
		
		private IEnumerator PostEvent(string url, byte[] data, Hashtable headers)
		{
	        // Yielding the WWW suspends the coroutine until the request finishes. The using block
	        // disposes it after that.
	        using (WWW www = new WWW(url, data, headers)) {
				yield return www;
	        }
		}
		
		/// <summary>
		/// Default value for the prefs lookups, so a missing key reads as "not sent yet".
		/// </summary>
		private const int UNSENT = -1;
		private const string PREF_FTE_METRICS_SENT = "fte_metrics_sent";
		
		private MonoBehaviour _coroutineStarter;
		string _accountsURL;

		/// <summary>
		/// Immutable record of one reported request: its path, time and data size, as passed to
		/// Metrics.TriggerOnAddRequestEvent.
		/// </summary>
		private class RequestMeasurementData
		{
			public string Path
			{	get;
				protected set;
			}

			public ulong Time
			{	get;
				protected set;
			}

			public ulong Datasize
			{	get;
				protected set;
			}

			public RequestMeasurementData(string path, ulong time, ulong datasize)
			{
				Path = path;
				Time = time;
				Datasize = datasize;
			}

		}

		/// <summary>
		/// Holds the request records added by HandleOnAddRequestEvent, created with a capacity of
		/// 100.
		/// </summary>
		private FixedSizeList<RequestMeasurementData> _requestData = new FixedSizeList<RequestMeasurementData>(100);


		//
		//Event Handlers
		//
		private void HandleOnAddRequestEvent(string path, ulong time, ulong datasize)
		{
			// Called once for each Metrics.TriggerOnAddRequestEvent while this manager is
			// subscribed.
			var data = new RequestMeasurementData(path, time, datasize);
			_requestData.Add(data);
		}

		
	}
	
}
