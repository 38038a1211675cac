/*
 * Builds a text report of runtime diagnostics and sends a one-off low memory report to the error
 * server. The constructor subscribes to the static Mediator construct and destroy events, and
 * keeps a live count per mediator name. LogUsage builds one of two reports, picked by the Show
 * flags, and caches the result. In warning or error mode it lists the captured Unity log entries.
 * Otherwise it lists device info, per-type memory totals from the Profiler and mediator counts.
 * LogLowMemoryWarningToServer uses a separate size estimate for textures and sends at most once
 * per instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.View.Mediators;
using SharpRaven.Data;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using Object = UnityEngine.Object;



namespace Belvevik.Kotr.Services
{
	public class MemoryUsageTool
	{
		public MemoryUsageTool()
		{
			_hasLoggedLowMemoryToServerThisSession = false;
			ShowError = true;

			// Both subscriptions are to static events, so they collect counts from every mediator
			// built after this point, whichever object created it.
			Mediator.OnMediatorConstructedDelegate += HandleOnMediatorConstructed;
			Mediator.OnMediatorDestroyCalledDelegate += HandleOnMediatorDestroyCalled;
			
		}

		/// <summary>
		/// Decrements the count for this name. A destroy with no earlier construct seen adds the
		/// name at -1, so a later construct brings it back to 0.
		/// </summary>
		private void HandleOnMediatorDestroyCalled (string mediatorName)
		{
			if(_instantiatedMediators.ContainsKey(mediatorName) == true)
			{
				_instantiatedMediators[mediatorName]--;
				return;
			}
			_instantiatedMediators.Add(mediatorName, -1);
		}

		/// <summary>
		/// Mirror of the destroy handler: adds the name at 1 on first sight, otherwise increments.
		/// Counts can rise above 1 when several instances share a name.
		/// </summary>
		private void HandleOnMediatorConstructed (string mediatorName)
		{
			if(_instantiatedMediators.ContainsKey(mediatorName) == true)
			{
				_instantiatedMediators[mediatorName]++;
				return;
			}
			_instantiatedMediators.Add(mediatorName, 1);
		}

		~MemoryUsageTool()
		{
			Mediator.OnMediatorConstructedDelegate -= HandleOnMediatorConstructed;
			Mediator.OnMediatorDestroyCalledDelegate -= HandleOnMediatorDestroyCalled;
		}


		public bool LogEnabled
		{	get;
			set;
		}


		public bool ShowWarning
		{	get;
			set;
		}


		public bool ShowError
		{	get;
			set;
		}


		public bool ShowTexturesBreakdown
		{	get;
			set;
		}

		
		public bool ShowAudioClipsBreakdown
		{	get;
			set;
		}


		public bool ShowObjectsBreakdown
		{	get;
			set;
		}

		
		public bool ShowMediatorsBreakdown
		{	get;
			set;
		}

		
		/// <summary>
		/// When false, MediatorsBreakdown lists only names whose count is above zero. When true, it
		/// also lists names at zero or below.
		/// </summary>
		public bool ShowNotCurrentlyActiveMediators
		{	get;
			set;
		}
		

		private const float REFRESH_INTERVAL = 2f;
		/// <summary>
		/// Mediator name mapped to constructs minus destroys, fed by the two handlers above.
		/// </summary>
		private Dictionary<string, int> _instantiatedMediators = new Dictionary<string, int>();
		/// <summary>
		/// Guards LogLowMemoryWarningToServer so that this instance sends at most one report.
		/// </summary>
		private bool _hasLoggedLowMemoryToServerThisSession;
		/// <summary>
		/// The cached report text that LogUsage returns between refreshes.
		/// </summary>
		private string _output;
		/// <summary>
		/// Time.time of the last diagnostics rebuild. It is compared against REFRESH_INTERVAL so
		/// the Profiler scan does not run on every call.
		/// </summary>
		private float _lastRecalcTime;
		public string LogUsage()
		{
			if(Time.time - _lastRecalcTime > REFRESH_INTERVAL) // update this log every REFRESH_INTERVAL while allowing for flickering output
			{
				_output = string.Empty;
				// Either error flag switches the whole report to log entries. The device and
				// memory section is built only when both ShowWarning and ShowError are false.
				if(ShowWarning == true || ShowError == true)
				{
					_output += "Time since startup: " + Time.realtimeSinceStartup.ToString("F3");
					// Asserts, exceptions and errors pass under ShowError, and warnings pass under
					// ShowWarning. Each match adds its type, time, message and stack.
					foreach(var consoleData in ClientSingleton.Instance.UnityLogErrors)
					{
						if( (ShowError == true &&
							 (consoleData.type == LogType.Assert
								|| consoleData.type == LogType.Exception
								|| consoleData.type == LogType.Error)) ||
						    (ShowWarning == true && consoleData.type == LogType.Warning))
						{
							_output += "\n=======================\n" + consoleData.type.ToString() + " at " + consoleData.time.ToString("F3") + "\n=======================\n" + consoleData.name + "\n";
							_output += "==== Stacktrace ====\n" + consoleData.stack + "\n";
						}
					}
				}
				else
				{
					_output += "\nProcessorType: " + SystemInfo.processorType;
					_output += "\nProcessorCount: " + SystemInfo.processorCount;
					_output += "\nDevice-Uid: " + SystemInfo.deviceUniqueIdentifier;
					_output += "\nDevice-Model: " + SystemInfo.deviceModel;
					_output += "\nDevice-Name: " + SystemInfo.deviceName;
					_output += "\nOS: " + SystemInfo.operatingSystem;
					_output += "\nMemorySize: " + SystemInfo.systemMemorySize;
					_output += "\nGPU-Memory: " + SystemInfo.graphicsMemorySize;
					_output += "\nGPU-Name: " + SystemInfo.graphicsDeviceName;
					_output += "\nGPU-Vendor: " + SystemInfo.graphicsDeviceVendor;
					_output += "\nGPU-VendorID: " + SystemInfo.graphicsDeviceVendorID;
					_output += "\nGPU-id: " + SystemInfo.graphicsDeviceID;
					_output += "\nGPU-Version: " + SystemInfo.graphicsDeviceVersion;
					_output += "\nGPU-ShaderLevel: " + SystemInfo.graphicsShaderLevel;
					_output += "\nGPU-PixelFillrate: " + SystemInfo.graphicsPixelFillrate;
					_output += "\n======\n";
	
					// Textures
					Object[]	tex				= Resources.FindObjectsOfTypeAll(typeof(Texture));
					// The same variable holds the texture, audio clip and GameObject totals in
					// turn. Each total is printed before the next one overwrites it.
					int			texTotal		= 0;
					_output += "Texture Count: " + tex.Length + "\n";
					// Appends the per-item lines, when requested, directly into _output through
					// the ref parameter, and returns the byte sum.
					texTotal	= memoryForUnityObjectArray(tex, ref _output, ShowTexturesBreakdown);
					_output += "TOTAL texture Memory: " + Utilities.FormatMemoryUsage(texTotal) + "\n";
	
					// AudioClips
					Object[]	audioClips		= Resources.FindObjectsOfTypeAll(typeof(AudioClip));
					_output += "Audio Clip Count: " + audioClips.Length + "\n";
					texTotal	= memoryForUnityObjectArray(audioClips, ref _output, ShowAudioClipsBreakdown);
					_output += "TOTAL audioclip Memory: " + Utilities.FormatMemoryUsage(texTotal) + "\n";
	
					// GameObjects
					Object[]	objs			= Resources.FindObjectsOfTypeAll(typeof(GameObject)) as Object[];
					_output += "GameObject count: " + objs.Length + "\n";
					texTotal	= memoryForUnityObjectArray(objs, ref _output, ShowObjectsBreakdown);
					_output += "TOTAL gameobject Memory: " + Utilities.FormatMemoryUsage(texTotal) + "\n";
					// Only this branch stamps the time. The refresh gate therefore measures from
					// the last diagnostics rebuild.
					_lastRecalcTime = Time.time;

					//Mediators
					_output += "Mediator count: " + BaseMediator.BaseActiveCount + "\n";

					if(ShowMediatorsBreakdown == true)
					{
						_output += MediatorsBreakdown(ShowNotCurrentlyActiveMediators);
					}
				}
			}

			return _output;
		}

		/// <summary>
		/// Returns one "name: count" line per tracked mediator, in dictionary order. Names at zero
		/// or below appear only when the flag is set.
		/// </summary>
		private string MediatorsBreakdown(bool showMediatorsNotCurrentlyActive)
		{
			var str = string.Empty;
			foreach(var mediatorCount in _instantiatedMediators)
			{
				if(mediatorCount.Value > 0 || showMediatorsNotCurrentlyActive == true)
				{	str += mediatorCount.Key + ": " + mediatorCount.Value + "\n";
				}
			}
			return str;
		}

		/// <summary>
		/// Sums Profiler.GetRuntimeMemorySize over the objects and returns the sum. With
		/// showDetailedUsage set, it also appends one line per object, largest first. An empty
		/// array returns 0 and appends nothing.
		/// </summary>
		private int memoryForUnityObjectArray(Object[] objects, ref string output, bool showDetailedUsage)
		{
			// The Profiler is switched on for the measurement and switched off again before
			// returning.
			Profiler.enabled = true;
			int total		= 0;
			List<KeyValuePair<int,string>> list = new List<KeyValuePair<int, string>>();
			foreach(var obj in objects)
			{
				var mem  = Profiler.GetRuntimeMemorySize(obj);
				total		+= mem;
				if(showDetailedUsage == true)
				{
					list.Add(new KeyValuePair<int,string>(mem, obj.name + ": " + Utilities.FormatMemoryUsage(mem) + "\n"));
				}
			}
			if(showDetailedUsage == true)
			{
				// Sort by memory, largest first
				list.Sort(delegate(KeyValuePair<int,string> x, KeyValuePair<int,string> y)
				{
					// Sorts ascending by byte size, and Reverse then gives largest first. For
					// example, sizes 10, 300 and 50 sort to 10, 50, 300 and print as 300, 50, 10.
					return x.Key.CompareTo(y.Key);
				});
				list.Reverse();
				foreach(var item in list)
				{
					output += item.Value;
				}
			}
			Profiler.enabled = false;
			return total;
		}

		void Update()
		{
		}

		//estimated size in bytes from the bits per pixel of the texture format
		private float CalcTextureSizeRuntime(Texture2D texture)
		{
			// Estimates bytes as width × height × bits per pixel ÷ 8. For example, a 256×256
			// RGBA32 texture gives 65536 × 32 ÷ 8 = 262144 bytes. A format not listed keeps a
			// factor of 1, which gives width × height ÷ 8.
			float bpp = texture.width * texture.height;
			switch (texture.format) 
			{
				case TextureFormat.Alpha8:
					bpp *= 8;
					break;
				case TextureFormat.ARGB32:
					bpp *= 32;
					break;
				case TextureFormat.ARGB4444:
					bpp *= 16;
					break;
				case TextureFormat.BGRA32:
					bpp *= 32;
					break;
				case TextureFormat.DXT1:
					bpp *= 4;
					break;
				case TextureFormat.DXT5:
					bpp *= 8;
					break;
				case TextureFormat.ETC_RGB4:
					bpp *= 4;
					break;
				case TextureFormat.PVRTC_RGB2:
					bpp *= 2;
					break;
				case TextureFormat.PVRTC_RGB4:
					bpp *= 4;
					break;
				case TextureFormat.PVRTC_RGBA2:
					bpp *= 2;
					break;
				case TextureFormat.PVRTC_RGBA4:
					bpp *= 4;
					break;
				case TextureFormat.RGB24:
					bpp *= 24;
					break;
				case TextureFormat.RGB565:
					bpp *= 16;
					break;
				case TextureFormat.RGBA32:
					bpp *= 32;
					break;
				case TextureFormat.RGBA4444:
					bpp *= 16;
					break;
			}
			return (bpp / 8);
		}

		/// <summary>
		/// Builds the text attached to the low memory report. It holds total system memory, native
		/// and managed usage, the Texture2D count and estimated total, and the 30 largest textures.
		/// Other Texture subtypes count toward Tex# but are skipped in the totals.
		/// </summary>
		private string BuildServerMemoryUsageString(string nativeMsg)
		{
			var str = string.Empty;
			var totalUsage = 0;
			var maxMemoryEvents = 30;
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
			str += "\nTotalMemory: " + SystemInfo.systemMemorySize;
			
			long nativeNum = 0;
			// nativeMsg is expected to hold a byte count. When it parses, it is divided by
			// 1,000,000 (for example, "524288000" gives 524). When it does not, the raw text is
			// shown after "unknown: ".
			var couldConvert = Int64.TryParse(nativeMsg, out nativeNum);
			
			str += "\nUsedNativeMemory: " + (couldConvert ? (nativeNum/1000000).ToString() : "unknown: " + nativeMsg) ;
			// Managed heap size from GC.GetTotalMemory without forcing a collection, also divided
			// by 1,000,000.
			str += "\nUsedSysGCMemory: " + GC.GetTotalMemory(false)/1000000 ;
			
			//texture
			var textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
			str += "\nTex#: " + textures.Length + " (Top " + maxMemoryEvents + " follow)\n";

			totalUsage = 0;
			list.Clear();
			foreach(var obj in textures)
			{
				Texture2D texture				= obj as Texture2D;
				if (texture == null)
					continue;
				// Uses the format-based estimate rather than the Profiler, rounded to whole bytes.
				int		mem						= (int)Utilities.RoundFloatNormal(CalcTextureSizeRuntime(texture));
				totalUsage						+= mem;
				// Texture names are cut to their first 10 characters to keep the report short.
				// Shorter names are kept whole.
				list.Add(new KeyValuePair<int,string>(mem, texture.name.Substring(0, Mathf.Min(10, texture.name.Length)) + ": " + Utilities.FormatMemoryUsage(mem) + "\n"));
			}
			str += "TOTAL tex Memory: " + Utilities.FormatMemoryUsage(totalUsage) + "\n";
			// Sort by memory, largest first
			list.Sort(delegate(KeyValuePair<int,string> x, KeyValuePair<int,string> y){	return x.Key.CompareTo(y.Key);	});
			// With the ascending sort above, this puts the largest textures first, so the loop
			// below keeps the top maxMemoryEvents.
			list.Reverse();

			int i = 0;
			foreach(var item in list)
			{
				str += item.Value;
				i++;
				if (i >= maxMemoryEvents)
					break;
			}
			
			return str;
		}
		


		/// <summary>
		/// Sends one warning-level message with the memory breakdown as extra data. It returns
		/// early if a report was already sent by this instance, or if the system memory check
		/// fails.
		/// </summary>
		public void LogLowMemoryWarningToServer(string nativeMsg)
		{
			if(_hasLoggedLowMemoryToServerThisSession == true)
			{
				return;
			}
			if(SystemInfo.systemMemorySize < 124) // sentry limits the number of messages sent each (game)session; don't log machines that will almost certainly hit low mem warning
			{
				return;
			}
			var str = BuildServerMemoryUsageString(nativeMsg);

			var dict = new Dictionary<string, string>();
			// The tag key carries the game config version and its value is the device model, so
			// reports can be grouped by both.
			dict.Add("LowMemoryEvents " + ClientSingleton.Instance.GameConfig.Version, SystemInfo.deviceModel);
			// The extra data is set on the shared RavenClient just before the capture and cleared
			// right after it. Without the clear, later messages from the same client would carry
			// this breakdown too.
			ClientSingleton.Instance.RavenClient.AddExtraData("msg", str);
			ClientSingleton.Instance.RavenClient.CaptureMessage("Low memory warning!", ErrorLevel.warning, dict);
			ClientSingleton.Instance.RavenClient.AddExtraData("msg", string.Empty);

			// Set only after the capture call returns, so an exception during sending leaves the
			// instance free to try again.
			_hasLoggedLowMemoryToServerThisSession = true;
		}
	}

	
	
}
